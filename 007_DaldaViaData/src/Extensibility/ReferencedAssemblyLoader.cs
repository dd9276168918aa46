using System.Reflection;
using DaldaVia.Common;

namespace DaldaVia.Data.Extensibility
{
    /// <summary>
    /// A type loader that handles types from externally configured Assemblies.
    /// </summary>
    public class ReferencedAssemblyLoader : IAssemblyLoader
    {
        /// <summary>
        /// Attempts to load the specified type.
        /// </summary>
        /// <param name="typeToLoad">The type to load.</param>
        /// <returns>The assembly that holds the type.</returns>
        public Assembly LoadAssembly(ExternalType typeToLoad)
        {
            // Loads by display name through the normal probing rules; a missing assembly surfaces
            // as the exception Assembly.Load throws.
            return Assembly.Load(typeToLoad.AssemblyName);
        }
    }
}
