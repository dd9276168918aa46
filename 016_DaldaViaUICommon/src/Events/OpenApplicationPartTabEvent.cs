/*
 * Carries an already constructed application part, together with an optional dock position, a
 * title and a target string, to whichever handler opens it as a tab. All four values are fixed at
 * construction and exposed read-only.
 */
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// Use this event to create and show the provided application part instance
    /// </summary>
    public class OpenApplicationPartTabEvent : CompositePresentationEvent<OpenApplicationPartTabEventArgs>
    {
    }

    public class OpenApplicationPartTabEventArgs
    {
        /// <summary>
        /// Instantiates a new instance of the <see cref="OpenApplicationPartTabEventArgs"/> class.
        /// </summary>
        /// <param name="part">The application part.</param>
        public OpenApplicationPartTabEventArgs(ApplicationPart part, DockPosition? dockPosition, string title, string target)
        {
            Part = part;
            DockPosition = dockPosition;
            Title = title;
            Target = target;
        }

        public ApplicationPart Part { get; private set; }

        /// <summary>
        /// Nullable, so a caller can pass no dock position at all.
        /// </summary>
        public DockPosition? DockPosition { get; private set; }

        public string Title { get; private set; }
        
        /// <summary>
        /// Stored as given; nothing here interprets the target string.
        /// </summary>
        public string Target { get; private set; }
        
    }
}
