/*
 * Declares an event that asks a handler to run a ModelAction, plus the args that carry the
 * request. The args name the connection, the action, the model entity and the input, and they hold
 * callbacks for a finished result or a cancel. They also hold a flag for fetching modifications
 * and a nullable confirm choice. The input comes either as entity objects or as Guids, chosen by
 * which constructor is used. The other input property stays null, so a handler must check both.
 * Every property has a private setter, so the args cannot change once the request is built.
 */
using System;
using System.Collections.Generic;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Events
{
    public class ExecuteActionEvent : CompositePresentationEvent<ExecuteActionEventArgs>
    {
    }

    public class ExecuteActionEventArgs
    {
        /// <summary>
        /// Sets InputSet from live entity objects and leaves InputSetUuids null.
        /// </summary>
        public ExecuteActionEventArgs(DataContextConnection dataContextConnection, ModelAction action, ModelEntityBase modelEntity, IEnumerable<EntityObject> inputSet, Action<ActionResult> finished, Action canceled, Boolean fetchModifications, Boolean? confirm)
        {
            this.DataContextConnection = dataContextConnection;
            this.Action = action;
            this.ModelEntity = modelEntity;
            this.InputSet = inputSet;
            this.Finished = finished;
            this.Canceled = canceled;
            this.FetchModifications = fetchModifications;
            this.Confirm = confirm;
        }

        /// <summary>
        /// Sets InputSetUuids from Guids and leaves InputSet null, so the handler must resolve the
        /// objects itself.
        /// </summary>
        public ExecuteActionEventArgs(DataContextConnection dataContextConnection, ModelAction action, ModelEntityBase modelEntity, IEnumerable<Guid> inputSetUuids, Action<ActionResult> finished, Action canceled, Boolean fetchModifications, Boolean? confirm)
        {
            this.DataContextConnection = dataContextConnection;
            this.Action = action;
            this.ModelEntity = modelEntity;
            this.InputSetUuids = inputSetUuids;
            this.Finished = finished;
            this.Canceled = canceled;
            this.FetchModifications = fetchModifications;
            this.Confirm = confirm;
        }

        public DataContextConnection DataContextConnection
        {
            get;
            private set; 
        }

        public ModelAction Action
        {
            get;
            private set; 
        }

        public ModelEntityBase ModelEntity
        {
            get;
            private set; 
        }

        public IEnumerable<EntityObject> InputSet
        {
            get;
            private set; 
        }

        public IEnumerable<Guid> InputSetUuids
        {
            get;
            private set;
        }

        /// <summary>
        /// Receives the ActionResult when the action completes. Like Canceled, it is stored as
        /// given and may be null.
        /// </summary>
        public Action<ActionResult> Finished
        {
            get;
            private set;
        }

        public Action Canceled
        {
            get;
            private set;
        }

        public Boolean FetchModifications
        {
            get;
            private set;
        }

        /// <summary>
        /// Nullable, so it can hold three states: true, false, or null for no explicit choice.
        /// </summary>
        public Boolean? Confirm
        {
            get;
            private set;
        }
    }
}
