/*
 * Declares an event that asks for an ApplicationPart to open in a tab, plus its args. The args
 * carry the part, an optional dock position, a title and a target string. All four are fixed at
 * construction. A null DockPosition means the caller named no position.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.UI.Common.Events
{
    public class OpenApplicationPartTabEvent : CompositePresentationEvent<OpenApplicationPartTabEventArgs>
    {
    }

    public class OpenApplicationPartTabEventArgs
    {
        public OpenApplicationPartTabEventArgs(ApplicationPart part, DockPosition? dockPosition, string title, string target)
        {
            this.Part = part;
            this.DockPosition = dockPosition;
            this.Title = title;
            this.Target = target;
        }

        public ApplicationPart Part
        {
            get;
            private set;
        }

        public DockPosition? DockPosition
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
        }

        public string Target
        {
            get;
            private set;
        }
    }
}
