/*
 * Exposes the export module's string resources to the UI through IResourceHolder, as one shared
 * MEF part whose Strings property returns a single static Resources instance.
 */
namespace DaldaVia.UI.Export
{
    #region Using Directives

    using System.ComponentModel.Composition;
    using DaldaVia.UI.Common;

    #endregion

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
