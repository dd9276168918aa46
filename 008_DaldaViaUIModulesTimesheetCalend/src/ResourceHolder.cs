using System.ComponentModel.Composition;
using System.Xaml;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// Represents a resource holder class
    /// </summary>
    [Export(typeof(IResourceHolder))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ResourceHolder : IResourceHolder
    {
        /// <summary>
        /// An instance to the resources
        /// </summary>
        static readonly Properties.Resources Resources = new Properties.Resources();

        /// <summary>
        /// Gets the strings.
        /// </summary>
        /// <value>The strings.</value>
        public object Strings
        {
            // Every call returns the same static instance, so all consumers of this shared export
            // bind to one resources object.
            get { return Resources; }
        }
    }
}
