/*
 * Progress payload naming one item and marking it as succeeded or failed, with an optional reason.
 * The constructor chosen alone decides the Failed flag.
 */
using System;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events.Upgrade
{
    /// <summary>
    /// Publish this event to update all registered upgrade views with the 
    /// information that an item was upgraded
    /// </summary>
    public class UpgradeProgressEvent : CompositePresentationEvent<UpgradeProgressEventArgs>
    {

    }

    public class UpgradeProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Success constructor: Failed is false and FailureReason is null.
        /// </summary>
        public UpgradeProgressEventArgs(String item)
        {
            Item = item;
            Failed = false;
            FailureReason = null;
        }

        /// <summary>
        /// Calling this overload always marks a failure, even when the reason passed is null or
        /// empty.
        /// </summary>
        public UpgradeProgressEventArgs(String item, String failureReason)
        {
            Item = item;
            Failed = true;
            FailureReason = failureReason;
        }

        public String Item { get; private set; }

        public bool Failed { get; private set; }

        public String FailureReason { get; private set; }
    }
}
