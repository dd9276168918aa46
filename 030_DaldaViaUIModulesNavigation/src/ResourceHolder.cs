/*
 * Exposes the navigation module's string resources through IResourceHolder as one shared MEF
 * export, backed by a single static Resources instance.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.Navigation
{
    [Export(typeof(IResourceHolder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ResourceHolder : IResourceHolder
    {
        static readonly Properties.Resources Resources = new Properties.Resources();

        public object Strings
        {
            get
            {
                return Resources;
            }
        }
    }
}
