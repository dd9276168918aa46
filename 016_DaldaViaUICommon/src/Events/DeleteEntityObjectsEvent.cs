/*
 * Carries a request to delete entity objects, identified by their UUIDs and a model entity name,
 * over a given data connection. The identifying values are fixed at construction. OnCompleted and
 * OnError stay settable, so the requester can attach callbacks after creating the args.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    public class DeleteEntityObjectsEvent : CompositePresentationEvent<DeleteEntityObjectsEventArgs>
    {
    }

    public class DeleteEntityObjectsEventArgs
    {
        public DeleteEntityObjectsEventArgs(
            IEnumerable<Guid> entityObjectUuids,
            string modelEntityName,
            DataContextConnection dataContextConnection,
            bool silent,
            Dispatcher dispatcher)
        {
            // The UUID sequence is stored as given, so a lazy enumerable is evaluated only when
            // someone reads it.
            EntityObjectUuids = entityObjectUuids;
            ModelEntityName = modelEntityName;
            DataContextConnection = dataContextConnection;
            Silent = silent;
            Dispatcher = dispatcher;
        }

        public IEnumerable<Guid> EntityObjectUuids { get; private set; }

        public DataContextConnection DataContextConnection { get; private set; }

        public bool Silent { get; private set; }

        public string ModelEntityName { get; private set; }

        public Dispatcher Dispatcher { get; private set; }

        /// <summary>
        /// Both callbacks stay null unless assigned after construction, because no constructor sets
        /// them.
        /// </summary>
        public Action OnCompleted { get; set; }

        public Action<Exception> OnError { get; set; }
    }
}
