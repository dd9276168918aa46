/*
 * Event whose payload pairs a status text with a StatusMessageType; both properties have public
 * setters, so the payload stays mutable after construction.
 */
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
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

    public class StatusMessageEvent : CompositePresentationEvent<StatusMessage>
    {
    }
}
