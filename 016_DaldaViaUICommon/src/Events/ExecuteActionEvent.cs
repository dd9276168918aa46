/*
 * Packages what a handler needs to run a model action over a set of entities on a data connection,
 * plus callbacks for completion and cancellation. The input set is given either as loaded entity
 * objects or as bare UUIDs. The constructor chosen decides which of the two properties is filled
 * and which stays null.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using System;
using System.Collections.Generic;

namespace DaldaVia.UI.Common.Events
{
    public class ExecuteActionEvent : CompositePresentationEvent<ExecuteActionEventArgs>
    {
    }

    public class ExecuteActionEventArgs
    {
        /// <summary>
        /// Fills InputSet and leaves InputSetUuids null.
        /// </summary>
        public ExecuteActionEventArgs(
            DataContextConnection dataContextConnection,
            ModelAction action,
            ModelEntityBase modelEntity,
            IEnumerable<EntityObject> inputSet,
            Action<ActionResult> finished,
            Action canceled,
            bool fetchModifications,
            bool? confirm)
        {
            DataContextConnection = dataContextConnection;
            this.Action = action;
            this.ModelEntity = modelEntity;
            this.InputSet = inputSet;
            this.Finished = finished;
            this.Canceled = canceled;
            this.FetchModifications = fetchModifications;
            this.Confirm = confirm;
        }

        /// <summary>
        /// Fills InputSetUuids and leaves InputSet null, so a handler has to check which of the two
        /// is set.
        /// </summary>
        public ExecuteActionEventArgs(
            DataContextConnection dataContextConnection,
            ModelAction action,
            ModelEntityBase modelEntity,
            IEnumerable<Guid> inputSetUuids,
            Action<ActionResult> finished,
            Action canceled,
            bool fetchModifications,
            bool? confirm)
        {
            DataContextConnection = dataContextConnection;
            this.Action = action;
            this.ModelEntity = modelEntity;
            this.InputSetUuids = inputSetUuids;
            this.Finished = finished;
            this.Canceled = canceled;
            this.FetchModifications = fetchModifications;
            this.Confirm = confirm;
        }

        /// <summary>
        /// Runs the action without fetching modifications; whether to confirm is left to the
        /// action (its ExecuteWithoutPrompt).
        /// </summary>
        public ExecuteActionEventArgs(
            DataContextConnection dataContextConnection,
            ModelAction action,
            ModelEntityBase modelEntity,
            IEnumerable<EntityObject> inputSet,
            Action<ActionResult> finished,
            Action canceled)
            : this(dataContextConnection, action, modelEntity, inputSet, finished, canceled, false, null)
        {
        }

        public DataContextConnection DataContextConnection { get; private set; }

        public ModelAction Action { get; private set; }

        public ModelEntityBase ModelEntity { get; private set; }

        public IEnumerable<EntityObject> InputSet { get; private set; }

        public IEnumerable<Guid> InputSetUuids { get; private set; }

        /// <summary>
        /// Callbacks are fixed at construction and stored exactly as passed, so either can be null
        /// if the caller passed null.
        /// </summary>
        public Action<ActionResult> Finished { get; private set; }

        public Action Canceled { get; private set; }

        public bool FetchModifications { get; private set; }

        /// <summary>
        /// Three-state value (true, false or null), passed through unchanged from the caller.
        /// </summary>
        public bool? Confirm { get; private set; }
    }
}
