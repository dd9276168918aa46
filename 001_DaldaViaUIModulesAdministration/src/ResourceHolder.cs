/*
 * Exposes the module's string resources as one static instance that every Strings read returns. It
 * is exported as a shared IResourceHolder.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.Administration
{
    [Export(typeof(IResourceHolder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ResourceHolder : IResourceHolder
    {
        private static readonly Properties.Resources Resources = new Properties.Resources();

        public object Strings
        {
            get { return Resources; }
        }
    }
}
