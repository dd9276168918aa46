/*
 * Exports this module's strongly typed resource strings through MEF as one shared IResourceHolder,
 * whose Strings returns one static Resources instance.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.SignalTracker
{
    [Export(typeof(IResourceHolder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ResourceHolder : IResourceHolder
    {
        /// <summary>
        /// Resources has an internal constructor and only static members, so this assembly creates
        /// the single instance that Strings returns.
        /// </summary>
        private static readonly Properties.Resources Resources = new Properties.Resources();

        public object Strings
        {
            get { return Resources; }
        }
    }
}
