/*
 * Event whose payload holds two independent boolean flags, both of which any holder of the args
 * can change after construction.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class TriggerSyncEvent : CompositePresentationEvent<TriggerSyncEventArgs>
    {
        public TriggerSyncEvent()
        {
        }
    }

    public class TriggerSyncEventArgs
    {
        /// <summary>
        /// The parameterless constructor leaves both flags false, the bool default.
        /// </summary>
        public TriggerSyncEventArgs()
        {
        }

        public TriggerSyncEventArgs(bool triggerSync, bool showSyncDialog)
        {
            TriggerSync = triggerSync;
            ShowSyncDialog = showSyncDialog;
        }

        public bool TriggerSync { get; set; }

        public bool ShowSyncDialog { get; set; }
    }
}
