/*
 * Holds one delete request for an event: the Guids to delete, the model entity name, the
 * connection, a silent flag and a Dispatcher. The constructor fixes all five values, and none can
 * change after that. Only OnCompleted and OnError can be set after construction, so a publisher
 * can attach callbacks before it sends the args and the handler can report the outcome through
 * them. The args never invoke the callbacks themselves.
 */
using System;
using System.Collections.Generic;
using DaldaVia.Data;
using System.Windows.Threading;

namespace DaldaVia.UI.Common.Events
{
    public class DeleteEntityObjectsEventArgs
    { 
        public DeleteEntityObjectsEventArgs(IEnumerable<Guid> entityObjectUuids, String modelEntityName, DataContextConnection dataContextConnection, Boolean silent, Dispatcher dispatcher)
        { 
            this.EntityObjectUuids = entityObjectUuids; 
            this.ModelEntityName = modelEntityName;
            this.DataContextConnection = dataContextConnection;
            this.Silent = silent;
            this.Dispatcher = dispatcher;
        } 

        public IEnumerable<Guid> EntityObjectUuids
        {
            get;
            private set;
        }

        public DataContextConnection DataContextConnection
        {
            get;
            private set;
        }

        public Boolean Silent
        {
            get;
            private set;
        }

        public String ModelEntityName
        {
            get;
            private set;
        }

        public Dispatcher Dispatcher
        {
            get;
            private set;
        }

        /// <summary>
        /// Both callbacks start null, so a handler must check for null before it invokes them.
        /// </summary>
        public Action OnCompleted { get; set; }
        public Action<Exception> OnError { get; set; }
    }
}
