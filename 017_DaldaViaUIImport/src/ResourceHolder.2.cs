/*
 * Publishes the assembly's Resources object through IResourceHolder.Strings as a shared MEF
 * export; the static field means every instance returns that same object.
 */
namespace DaldaVia.UI.Import
{
    using System.ComponentModel.Composition;
    using DaldaVia.UI.Import.Properties;
    using DaldaVia.UI.Common;

    [Export(typeof(IResourceHolder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ResourceHolder : IResourceHolder
    {
        private static readonly Resources Resources = new Resources();

        public object Strings
        {
            get { return Resources; }
        }
    }
}
