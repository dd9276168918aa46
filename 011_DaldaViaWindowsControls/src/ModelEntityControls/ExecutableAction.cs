/*
 * Wraps a model action as a bindable command. ExecuteCommand asks CanExecute, which checks the
 * Execute permission for the action and then asks the action for its status against the current
 * input set. Execute does not run the action itself. It calls the start callback, gathers the
 * input set and publishes an ExecuteActionEvent through EventAggregator.Instance. It passes along
 * callbacks that route the result or a cancellation back to the finish and cancel delegates given
 * at construction. Both methods call the input-set fetcher afresh each time, so each sees whatever
 * the fetcher returns at that moment.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Events;
using DaldaVia.Common;
using System.Globalization;
using System.Linq;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class ExecutableAction : INotifyPropertyChanged
    {
        private Data.DataModel.Actions.ModelAction action;
        private DataContextConnection dataContextConnection;
        /// <summary>
        /// Supplies the entities the action runs on; if it returns null or an empty array, no model
        /// entity is passed on.
        /// </summary>
        private Func<EntityObject[]> inputSetFetcher;
        /// <summary>
        /// Lifecycle callbacks; unlike the action, connection and fetcher, the constructor does not
        /// check them for null.
        /// </summary>
        private Action<ExecutableAction> executeStart;
        private Action<ExecutableAction, ActionResult> executeFinish;
        private Action<ExecutableAction> executeCancel;

        public ExecutableAction(Data.DataModel.Actions.ModelAction action, DataContextConnection dataContextConnection, Func<EntityObject[]> inputSetFetcher, Action<ExecutableAction> executeStart, Action<ExecutableAction, ActionResult> executeFinish, Action<ExecutableAction> executeCancel, bool fetchModifications)
        {
            // Only the connection, action and fetcher are required; a missing one throws
            // ArgumentException carrying its name.
            if (dataContextConnection == null)
            {
                throw new ArgumentException("dataContextConnection");
            }

            if (action == null)
            {
                throw new ArgumentException("action");
            }

            if (inputSetFetcher == null)
            {
                throw new ArgumentException("inputSetFetcher");
            }

            this.action = action;
            this.dataContextConnection = dataContextConnection;
            this.inputSetFetcher = inputSetFetcher;
            this.executeStart = executeStart;
            this.executeFinish = executeFinish;
            this.executeCancel = executeCancel;
            // The command forwards both its enabled check and its execution to this instance's
            // CanExecute and Execute.
            this.ExecuteCommand = new DelegateCommand<object>(this.CanExecute, this.Execute);
            this.FetchModifications = fetchModifications;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        
        #region Public members
        public Data.DataModel.Actions.ModelAction Action
        {
            get
            {
                return this.action;
            }
        }

        /// <summary>
        /// Looked up on each read using the current UI culture, so it follows culture changes.
        /// </summary>
        public string LocalizedFriendlyName
        {
            get
            {
                return this.dataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(this.Action, CultureInfo.CurrentUICulture);
            }
        }

        public ICommand ExecuteCommand { get; private set; }

        public bool FetchModifications { get; private set; }

        public bool ShowInForms
        {
            get
            {
                return this.action.ShowInForms(this.dataContextConnection.DataContext);
            }
        }


        public void Execute(object param)
        {
            try
            {
                this.executeStart(this);
                var entityObjects = this.inputSetFetcher();
                // The first entity's Entity serves as the model entity; a null or empty input set
                // gives null.
                Data.DataModel.ModelEntityBase modelEntity = (entityObjects != null && entityObjects.Length > 0) ? entityObjects[0].Entity : null;
                // Finish and cancel are wrapped in lambdas that supply this instance, so
                // subscribers only hand back a result or signal cancellation; the last argument is
                // passed as null.
                EventAggregator.Instance.GetEvent<ExecuteActionEvent>().Publish(new ExecuteActionEventArgs(this.dataContextConnection, this.action, modelEntity, entityObjects, (actionResult) => this.executeFinish(this, actionResult), () => this.executeCancel(this), this.FetchModifications, null));
            }
            catch (Exception exception)
            {
                // If anything up to and including publishing throws, the error is logged and
                // shown, and the cancel callback runs so the caller sees the run end after
                // executeStart.
                Logger.Write(Common.LogLevel.Error, exception);
                ErrorDialog.ShowErrorMessage(exception);
                this.executeCancel(this);
            }
        }

        public bool CanExecute(object param)
        {
            // Permission is checked first, so the fetcher is only called when the Execute
            // permission for this action is granted.
            if (Data.Security.PermissionEvaluator.HasPermissionForGivenPermissionTarget(this.action.Permissions.ToArray(), Data.Security.PermissionTarget.ModelAction, this.dataContextConnection.DataContext.Environment, Data.Security.PermissionType.Execute))
            {
                Data.DataModel.Actions.ExecutionContext executionContext = new ExecutionContext();
                var entityObjects = this.inputSetFetcher();
                Data.DataModel.ModelEntityBase modelEntity = (entityObjects != null && entityObjects.Length > 0) ? entityObjects[0].Entity : null;
                executionContext.IDataContext = this.dataContextConnection.DataContext;
                executionContext.ModelEntity = modelEntity;
                executionContext.InputSet = entityObjects;
                // Only Status.Executable enables the command; any other status falls through to
                // false.
                if (this.action.GetStatus(executionContext) == Data.DataModel.Actions.Status.Executable)
                {
                    return true;
                }
            }

            return false;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
