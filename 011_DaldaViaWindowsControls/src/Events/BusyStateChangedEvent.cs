using System;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.Windows.Controls.Events
{
    /// <summary>
    /// Event which is raised when child views are notified about busy state changes.
    /// </summary>
    public class BusyStateChangedEvent : CompositePresentationEvent<BusyStateChangedEventArgs>
    {
    }

    /// <summary>
    /// Event arguments for busy state changed events
    /// </summary>
    public class BusyStateChangedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BusyStateChangedEventArgs"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="jobAdded">if set to <c>true</c> [job added].</param>
        public BusyStateChangedEventArgs(string name, Boolean jobAdded)
        {
            // Only one flag is stored, so an event is always either an add or a removal, never
            // both.
            this.JobAdded = jobAdded;
            this.Name = name;
        }
        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Gets a value indicating whether [job added].
        /// </summary>
        public Boolean JobAdded { get; private set; }
        /// <summary>
        /// Gets a value indicating whether [job removed].
        /// </summary>
        public Boolean JobRemoved { get { return !JobAdded; } }
    }
}
