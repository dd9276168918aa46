/*
 * Builds one version text for the entry assembly, or for this library's assembly when there is no
 * entry assembly, once per process through the static Default instance.
 */
using System.Linq;
using System.Reflection;

namespace DaldaVia.Common
{
    /// <summary>
    /// The versions of the running program.
    /// </summary>
    public class AssemblyVersionInformation
    {
        private AssemblyVersionInformation(Assembly assembly)
        {
            var fileVersion = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
            var informationalVersion = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            this.CombinedVersionInformation = string.Join(" / ", new[] { assembly.GetName().Version.ToString(), fileVersion?.Version, informationalVersion?.InformationalVersion }
                .Where(v => !string.IsNullOrEmpty(v)).Distinct());
        }

        public static AssemblyVersionInformation Default { get; } = new AssemblyVersionInformation(Assembly.GetEntryAssembly() ?? typeof(AssemblyVersionInformation).Assembly);

        /// <summary>
        /// Assembly, file and product version, each once.
        /// </summary>
        public string CombinedVersionInformation { get; private set; }
    }
}
