/*
 * Declares event types, each a CompositePresentationEvent tied to its payload type, along with the
 * StatusMessage payload class. Subscribers to a given event class receive only that payload type.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryableObject;
using DaldaVia.Data.Services.Data;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// Events typed on object carry no typed payload, so handlers must not rely on the argument's
    /// content.
    /// </summary>
    public class ClearSelectedSignalDetailsEvent : CompositePresentationEvent<object>
    { }
    public class ProcessingClientChangedEvent : CompositePresentationEvent<object>
    { }
    public class ModulesChangedEvent : CompositePresentationEvent<object>
    { }
    public class StatusMessageEvent : CompositePresentationEvent<StatusMessage>
    { }
    public class DaysChangedEvent : CompositePresentationEvent<IEnumerable<System.DateTime>>
    { }
    /// <summary>
    /// Unlike the other argument classes, its properties have public setters, so a handler can
    /// change a message it receives.
    /// </summary>
    public class StatusMessage
    {
        public StatusMessage(string message, StatusMessageType messageType)
        {
            Message = message;
            MessageType = messageType;
        }
        public string Message { get; set; }

        public StatusMessageType MessageType { get; set; }
    }
    public class DurationSelectedEvent : CompositePresentationEvent<IEnumerable<IDuration>>
    { }
    /// <summary>
    /// Event for deleting an entity object
    /// </summary>
    public class DeleteEntityObjectsEvent : CompositePresentationEvent<DeleteEntityObjectsEventArgs>
    {
    }
    public class ModelEntityDataUpdatedEvent : CompositePresentationEvent<ModelEntityDataUpdatedEventArgs>
    {
    }
    public class ShowFormEvent : CompositePresentationEvent<ShowFormEventArgs>
    {
    }
}
