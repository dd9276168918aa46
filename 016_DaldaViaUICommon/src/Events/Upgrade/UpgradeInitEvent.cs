/*
 * Event whose payload wraps a sequence of strings in a DataEventArgs.
 */
using System;
using System.Collections.Generic;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events.Upgrade
{
    public class UpgradeInitEvent : CompositePresentationEvent<DataEventArgs<IEnumerable<String>> >
    {

    }
}
