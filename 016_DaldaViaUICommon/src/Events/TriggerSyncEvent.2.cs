/*
 * Declares a sync request event with two public flags, one to start a sync and one to show the
 * sync dialog. The parameterless constructor leaves both flags false, and both can be changed
 * after construction.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Common.Events
{
    public class TriggerSyncEvent : CompositePresentationEvent<TriggerSyncEventArgs>
    {
    }

    public class TriggerSyncEventArgs
    {
        public TriggerSyncEventArgs()
        {
        }

        public TriggerSyncEventArgs(bool triggerSync, bool showSyncDialog)
        {
            this.TriggerSync = triggerSync;
            this.ShowSyncDialog = showSyncDialog;
        }

        public bool TriggerSync { get; set; }

        public bool ShowSyncDialog { get; set; }
    }
}
