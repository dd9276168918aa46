/*
 * Exposes a single shared instance of the import module's generated resources through Strings, so
 * XAML can bind to the localized texts.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Import
{
    /// <summary>
    /// Basic resource holder class for XAML bindings
    /// </summary>
    [Export(typeof(IResourceHolder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ResourceHolder : IResourceHolder
    {
        static readonly DaldaVia.UI.Import.Properties.Resources Resources = new DaldaVia.UI.Import.Properties.Resources();
        public object Strings { get { return Resources; } }
    }
}
