using Telerik.Windows.Controls;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.Windows.Controls.Events
{
    /// <summary>
    /// Represents the OpenApplicationPart event
    /// </summary>
    public class OpenApplicationPartEvent : CompositePresentationEvent<OpenApplicationPartEventArgs>
    {
    }

    /// <summary>
    /// Stores event information to be passed to <see cref="OpenApplicationPartEvent"/> subscribers.
    /// </summary>
    public class OpenApplicationPartEventArgs
    {
        /// <summary>
        /// Gets the container whose DocumentPanel will show the view
        /// </summary>
        public IApplicationPartContainer Container { get; private set; }

        /// <summary>
        /// Gets the application part
        /// </summary>
        public ApplicationPart Part { get; private set; }

        /// <summary>
        /// Gets the docking position of the <see cref="RadPane"/>
        /// </summary>
        public DockPosition? DockPosition { get; private set; }

        /// <summary>
        /// Gets the title of the panel
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the target of the panel
        /// </summary>
        public string Target { get; private set; }

        /// <summary>
        /// Gets the source of the panel, which will be closed after the target is shown
        /// </summary>
        public RadPane SourcePane { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenApplicationPartEventArgs"/> class.
        /// </summary>
        /// <param name="container">The container whose DocumentPanel will show the view</param>
        /// <param name="part">The application part</param>
        /// <param name="dockPosition">The docking position of the panel</param>
        /// <param name="title">The title of the panel</param>
        /// <param name="target">The target to center the new panel on</param>
        /// <param name="sourcePane">The source of the new panel</param>
        public OpenApplicationPartEventArgs(IApplicationPartContainer container, ApplicationPart part, DockPosition? dockPosition, string title, string target, RadPane sourcePane)
        {
            this.Container = container;
            this.Part = part;
            this.DockPosition = dockPosition;
            this.Title = title;
            this.Target = target;
            // The source pane is closed only after the target is shown, so the user never sees an
            // empty area between them.
            this.SourcePane = sourcePane;
        }
    }
}
