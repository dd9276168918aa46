/*
 * Declares an event type with an Object payload and no members of its own.
 */
using System;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class NewerVersionAvailableEvent : CompositePresentationEvent<Object>
    {
    }
}
