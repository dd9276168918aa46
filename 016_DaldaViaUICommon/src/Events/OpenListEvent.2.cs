/*
 * Defines a request and reply pair for picking one entity object from a named list.
 * OpenListEventArgs names the list and the model entity, and carries a condition string, the
 * connection and a Response callback. The handler reports the outcome by calling Response with an
 * OpenListClosedEventArgs. The constructor chosen decides that outcome: the parameterless
 * constructor builds a cancelled result with no item, and the one-argument constructor builds a
 * non-cancelled result holding the selected object.
 */
using System;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Events
{
    public class OpenListClosedEventArgs
    {
        /// <summary>
        /// Represents a cancelled pick: Cancelled is true and SelectedItem is null.
        /// </summary>
        public OpenListClosedEventArgs()
        {
            this.Cancelled = true;
            this.SelectedItem = null;
        }

        /// <summary>
        /// Represents a completed pick. Cancelled is false even when selectedItem is passed as
        /// null.
        /// </summary>
        public OpenListClosedEventArgs(EntityObject selectedItem)
        {
            this.SelectedItem = selectedItem;
            this.Cancelled = false;
        }

        public bool Cancelled
        {
            get;
            private set;
        }

        public EntityObject SelectedItem
        {
            get;
            private set;
        }
    }

    public class OpenListEventArgs
    {
        public OpenListEventArgs(String listName, String modelEntityName, String condition, DataContextConnection dataContextConnection, Action<OpenListClosedEventArgs> response)
        {
            ListName = listName;
            ModelEntityName = modelEntityName;
            Condition = condition;
            DataContextConnection = dataContextConnection;
            Response = response;
        }

        public String ListName
        {
            get;
            private set;
        }

        public String ModelEntityName
        {
            get;
            private set;
        }

        public DataContextConnection DataContextConnection
        {
            get;
            private set;
        }

        /// <summary>
        /// The callback the handler invokes with the outcome. It is stored as given and may be
        /// null.
        /// </summary>
        public Action<OpenListClosedEventArgs> Response
        {
            get;
            private set;
        }

        public String Condition
        {
            get;
            private set;
        }
    }

    public class OpenListEvent : CompositePresentationEvent<OpenListEventArgs>
    {
    }
}
