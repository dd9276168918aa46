/*
 * Event type and its arguments, reporting progress or failure for one item.
 */
using System;
using DaldaVia.UI.Modules.Timesheet;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events.Upgrade
{
    public class UpgradeProgressEvent : CompositePresentationEvent<UpgradeProgressEventArgs>
    { }

    public class UpgradeProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Success form: Failed is false and FailureReason is null.
        /// </summary>
        public UpgradeProgressEventArgs(string item)
        {
            Item = item;
            Failed = false;
            FailureReason = null;
        }

        /// <summary>
        /// Failure form: Failed is true even when failureReason is null.
        /// </summary>
        public UpgradeProgressEventArgs(string item, string failureReason)
        {
            Item = item;
            Failed = true;
            FailureReason = failureReason;
        }

        public string Item { get; private set; }

        public bool Failed { get; private set; }

        public string FailureReason { get; private set; }
    }
}
