/*
 * Request and response pair that lets another module open a list and report back either a selected
 * item or a cancellation. The requester supplies the list and entity names, an optional condition,
 * the connection and a Response callback. The opener answers by invoking that callback with an
 * OpenListClosedEventArgs.
 */
using DaldaVia.Data;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using System;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This event will be raised in case that a you want some other part of the application to open a list for you 
    /// (e.g. you need a list to select some item that doesn't exist yet.)
    /// </summary>
    public class OpenListEvent : CompositePresentationEvent<OpenListEventArgs>
    {
    }

    /// <summary>
    /// Arg passed with the OpenListEvent
    /// </summary>
    public class OpenListEventArgs
    {
        public OpenListEventArgs(string listName, string modelEntityName, string condition, DataContextConnection dataContextConnection, Action<OpenListClosedEventArgs> response)
        {
            ListName = listName;
            ModelEntityName = modelEntityName;
            Condition = condition;
            DataContextConnection = dataContextConnection;
            Response = response;
        }

        public string ListName { get; private set; }

        public string ModelEntityName { get; private set; }

        public DataContextConnection DataContextConnection { get; private set; }

        public Action<OpenListClosedEventArgs> Response { get; private set; }

        /// <summary>
        /// Stored as given and may be null; nothing here parses it.
        /// </summary>
        public string Condition { get; private set; }

    }

    /// <summary>
    /// Arg that the OpenListEvent response is carrying
    /// </summary>
    public class OpenListClosedEventArgs
    {

        /// <summary>
        /// Parameterless construction means cancellation: no item, and Cancelled is true.
        /// </summary>
        public OpenListClosedEventArgs()
        {
            Cancelled = true;
            SelectedItem = null;
        }

        /// <summary>
        /// Passing an item marks the result as not cancelled, and a null item is also reported as
        /// not cancelled.
        /// </summary>
        public OpenListClosedEventArgs(EntityObject selectedItem)
        {
            SelectedItem = selectedItem;
            Cancelled = false;
        }

        public bool Cancelled { get; private set; }

        public EntityObject SelectedItem { get; private set; }
    }
}
