/*
 * Parses the list's query text into a syntax tree, runs it against the data context with the
 * combined filter, external and hidden conditions, and holds the logic behind the list's new,
 * edit, copy and delete commands. UpdateQuery stores the parsed tree in AstStatement, which
 * CollectQueryAndParameters and Select read; Select does nothing and returns null while that tree
 * is null. Each command that opens a form calls AddJob first and then RemoveJob on its other
 * paths: directly when no form is shown or an error is caught, or through the form's opened
 * callback. A form is first offered to OnShowForm listeners and is published through ShowFormEvent
 * only when no listener marks it handled.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml.Serialization;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using DaldaVia.Data;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.DataModel.View;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.UI.Common.Events;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.UI.Common.Tracing;
    using DaldaVia.UI.Modules.Timesheet;
    using DaldaVia.UI.Modules.Timesheet.Events;
    using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
    using DaldaVia.Windows.Controls;
    using DaldaVia.Windows.Controls.Properties;

    using Common;
    using System.Threading;
    using System.Threading.Tasks;
    using DockPosition = DaldaVia.Data.DataModel.View.DockPosition;
    using System.Reactive.Subjects;
    using System.Reactive.Linq;

    /// <summary>
    /// Provides a application part to show a list of model entities
    /// </summary>
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        /// Reparses Query into AstStatement and, when no List is configured, builds a default list
        /// from the query and reloads the views. Syntax errors become a message with line and
        /// column; any other failure only sets ExecutionError.
        /// </summary>
        private void UpdateQuery()
        {
            // Items and the old tree are cleared before parsing, so a failed or empty query leaves
            // AstStatement null and Select returns null instead of running a stale statement.
            Items = null;
            this.AstStatement = null;
            try
            {
                if (!String.IsNullOrEmpty(Query))
                {
                    var stmt = new QueryLanguageStatement(Query);
                    stmt.Parse();
                    this.AstStatement = stmt.StatementSyntaxTree;
                    // A configured List keeps its own settings; only a list-less part derives its
                    // model entity and default list from the query text.
                    if (List == null)
                    {
                        this.UpdateModelEntityForQuery();
                        // BuildDefaultList receives the fresh tree and null for its last two
                        // arguments, and ReloadAllViews follows so the views pick up the new
                        // InternalList.
                        this.InternalList = BuildDefaultList(this.ModelEntity, this.DataContextConnection, this.AstStatement, null, null);

                        this.ReloadAllViews();
                    }
                }
            }
            catch (AbstractSyntaxException ex)
            {
                if (String.IsNullOrEmpty(ex.FriendlyMessge))
                {
                    this.ExecutionError = $"{ex.Message}\nLn {ex.LineNumber} Col {ex.LineIndex}";
                    this.OnErrorOccured($"{ex.Message}\nLn {ex.LineNumber} Col {ex.LineIndex}");
                }
                else
                {
                    this.ExecutionError = $"{ex.FriendlyMessge}\nLn {ex.LineNumber} Col {ex.LineIndex}";
                    this.OnErrorOccured($"{ex.FriendlyMessge}\nLn {ex.LineNumber} Col {ex.LineIndex}");
                }
            }
            catch (Exception ex)
            {
                // Unlike the syntax-error path and unlike Select, this path raises no
                // OnErrorOccured; the full exception text only goes to ExecutionError.
                this.ExecutionError = ex.ToString();
            }
        }

        /// <summary>
        /// Merges the parsed statement with the filter form, external, hidden and explicit
        /// conditions through ConditionBuilder, producing the final query text and its parameter
        /// list.
        /// </summary>
        private void CollectQueryAndParameters(out String query, out List<QueryParameter> queryParameters)
        {
            ModelEntityBase sourceEntity = null;
            if (this.AstStatement != null)
            {
                // The source entity is looked up by the name in the statement's FROM clause; with
                // no parsed tree it stays null and is passed on as such.
                sourceEntity = this.DataContextConnection.DataContext.Model.Entities[this.AstStatement.FromClause.SourceEntityName];
            }

            // Without a filter form, both FilterFormParameters and FilterCondition are null rather
            // than empty.
            var conditionBuilderParms
                   = new ConditionBuilderParams
                   {
                       FilterFormParameters = this.filterForm != null ? this.filterForm.QueryParameters.ToList() : null,
                       ExternalParameters = this.ExternalParameters,
                       HiddenConditions = this.HiddenConditions,
                       Condition = this.Condition,
                       FilterCondition = this.filterForm?.FilterCondition,
                   };

            ConditionBuilder.CollectQueryAndParameters(AstStatement, sourceEntity, conditionBuilderParms, out query, out queryParameters);
        }

        /// <summary>
        /// Builds a published, not yet connected sequence of the query's result rows, limited to
        /// MaximumNumberOfRows unless showAll is set, and optionally narrowed to the single object
        /// with the given guid. Returns null when there is no parsed statement or when building the
        /// query fails.
        /// </summary>
        private IConnectableObservable<EntityObject> Select(Boolean showAll, Guid? guid)
        {
            if (this.AstStatement != null)
            {
                this.ExecutionError = String.Empty;
                // The running query is cancelled before a new token source is stored, so each call
                // works with a fresh token.
                this.CancelQueryExecution();
                this.queryCancellationTokenSource = new CancellationTokenSource();

                try
                {
                    List<QueryParameter> queryParameters;
                    String queryAsString;
                    this.CollectQueryAndParameters(out queryAsString, out queryParameters);

                    var statement = new QueryLanguageStatement(queryAsString);
                    statement.Parse();
                    var ast = statement.StatementSyntaxTree;
                    // The recorded query text and parameters are taken before any guid condition
                    // is appended, so they describe the list query itself, not a single-row
                    // reload.
                    this.lastExecutedQuery = TcqlTreeTranslator.ConvertToString(ast);
                    this.lastQueryParameters = queryParameters;

                    if (guid != null)
                    {
                        ast = ast.AppendWhereCondition($"{ast.FromClause.Alias}.{ast.FromClause.SourceEntityName}Uuid = {{{guid.Value}}}");
                    }

                    IConnectableObservable<EntityObject> observable;
                    // The row limit applies only when showAll is false and a maximum other than
                    // Int32.MaxValue is set; every other case takes the unlimited branch below.
                    if (!showAll && this.MaximumNumberOfRows != null && this.MaximumNumberOfRows.Value != Int32.MaxValue)
                    {
                        // The limit and data context are read into locals on the calling thread,
                        // so the background lambda uses the values as of this call.
                        var maxRows = this.MaximumNumberOfRows.Value;
                        var context = this.DataContextConnection.DataContext;
                        var selectFunction =
                            Observable
                            .ToAsync<IObservable<EntityObject>>(
                                () =>
                                {

                                    var selectSettings = new SelectSettings
                                    {
                                        MaxRowCount = maxRows,
                                        Environment = context.Environment,
                                        AutoIncludeRelations = true,
                                    };

                                    // The tree, possibly extended with the guid condition, is
                                    // turned back into text for the request, together with the
                                    // collected parameters and the row limit.
                                    var queryRequest = QueryRequest.Create(TcqlTreeTranslator.ConvertToString(ast), queryParameters, selectSettings);
                                    // return multiple result set to support future
                                    // multiquery evaluation
                                    // to support this, the number of returned result sets 
                                    // must be the same as the number of statements send to the backend

                                    context.SelectMultipleAsync(
                                        new[] { queryRequest },
                                        queryCancellationTokenSource.Token);

                                    try
                                    {
                                        // Reading Result blocks the background thread until the
                                        // request's task finishes; a failed or cancelled task
                                        // surfaces here as an AggregateException.
                                        return queryRequest.QueryTask.Result.ToObservable();
                                    }
                                    catch (AggregateException aex)
                                    {
                                        // Cancellations are skipped so that a query replaced by a
                                        // newer one ends quietly; only the first other inner
                                        // exception is shown and stored.
                                        var exception =
                                            aex.InnerExceptions.FirstOrDefault(e => !(e is TaskCanceledException));
                                        if (exception != null)
                                        {
                                            ErrorDialog.ShowErrorMessage(exception);
                                            // The lambda runs on the scheduler that
                                            // Observable.ToAsync uses, so the Error property is
                                            // set through the Dispatcher.
                                            this.Dispatcher.Invoke((Action)(() => { this.Error = exception.ToString(); }));
                                        }
                                    }

                                    // After a handled failure the caller still gets a valid, empty
                                    // sequence rather than an error.
                                    return new List<EntityObject>().ToObservable();
                                });

                        // Defer postpones the request until subscription, SelectMany flattens the
                        // inner row sequence, and Publish shares one execution among all
                        // subscribers.
                        observable =
                             Observable.Defer(() => selectFunction().SelectMany((IObservable<EntityObject> t) => t))
                            .Publish();
                    }
                    else
                    {
                        var context = this.DataContextConnection.DataContext;
                        var selectFunction =
                            Observable
                            .ToAsync<IObservable<EntityObject>>(
                                () =>
                                {

                                    var selectSettings = new SelectSettings
                                    {
                                        Environment = context.Environment,
                                        AutoIncludeRelations = true,
                                    };

                                    var queryRequest = QueryRequest.Create(TcqlTreeTranslator.ConvertToString(ast), queryParameters, selectSettings);
                                    // return multiple result set to support future
                                    // multiquery evaluation
                                    // to support this, the number of returned result sets 
                                    // must be the same as the number of statements send to the backend

                                    context.SelectMultipleAsync(
                                        new[] { queryRequest },
                                        queryCancellationTokenSource.Token);

                                    try
                                    {
                                        return queryRequest.QueryTask.Result.ToObservable();
                                    }
                                    catch (AggregateException aex)
                                    {
                                        // As in the limited branch, task cancellations are skipped
                                        // so that a replaced query closes quietly.
                                        var exception =
                                            aex.InnerExceptions.FirstOrDefault(e => !(e is TaskCanceledException));
                                        if (exception != null)
                                        {
                                            ErrorDialog.ShowErrorMessage(exception);
                                            this.Dispatcher.Invoke((Action)(() => { this.Error = exception.ToString(); }));
                                        }

                                        return new List<EntityObject>().ToObservable();
                                    }
                                });

                        observable =
                             Observable.Defer(() => selectFunction().SelectMany((IObservable<EntityObject> t) => t))
                            .Publish();
                    }

                    // Count emits once the sequence completes; the total is written to Count on
                    // the UI thread.
                    observable
                        .Count()
                        .ObserveOnDispatcher()
                        .Subscribe(
                            (Int32 n) => { this.Count = n; },
                            (Exception ex) => { this.ExecutionError = ex.ToString(); });

                    // A single-row reload by guid must not change MoreRowsAvailable, since its
                    // count says nothing about the full list.
                    var updateMoreRowsAvailable = guid == null;
                    observable
                        .ObserveOnDispatcher()
                        .Subscribe(
                            (EntityObject entity) => { },
                            (Exception ex) =>
                            {
                                this.ExecutionError = ex.ToString();
                                this.OnErrorOccured(ex.ToString());
                            },
                            () =>
                            {
                                if (updateMoreRowsAvailable)
                                {
                                    // With a limit of 100 and showAll false, exactly 100 returned
                                    // rows sets MoreRowsAvailable to true, while 99 rows or a
                                    // showAll run set it to false.
                                    this.MoreRowsAvailable =
                                        !showAll
                                        && this.MaximumNumberOfRows != null
                                        && this.MaximumNumberOfRows.Value != Int32.MaxValue
                                        && Count == this.MaximumNumberOfRows.GetValueOrDefault();
                                }
                            });

                    // Both subscriptions above are attached before the sequence is returned;
                    // nothing executes until the caller calls Connect on it.
                    return observable;
                }
                catch (AbstractSyntaxException ex)
                {
                    if (String.IsNullOrEmpty(ex.FriendlyMessge))
                    {
                        this.ExecutionError = $"{ex.Message}\nLn {ex.LineNumber} Col {ex.LineIndex}";
                        this.OnErrorOccured($"{ex.Message}\nLn {ex.LineNumber} Col {ex.LineIndex}");
                    }
                    else
                    {
                        this.ExecutionError = $"{ex.FriendlyMessge}\nLn {ex.LineNumber} Col {ex.LineIndex}";
                        this.OnErrorOccured($"{ex.FriendlyMessge}\nLn {ex.LineNumber} Col {ex.LineIndex}");
                    }
                }
                catch (Exception ex)
                {
                    this.ExecutionError = ex.ToString();
                    this.OnErrorOccured(ex.ToString());
                }
            }

            // Reached when no statement is parsed or when one of the catches above has recorded
            // the error.
            return null;
        }

        /// <summary>
        /// Creates a new object of the edit model entity, prefills it from the filter form and the
        /// hidden conditions, and opens it in a form.
        /// </summary>
        private void OnNewCommand()
        {
            this.AddJob();
            try
            {
                var args
                    = new ShowFormEventArgs(
                        this.DataContextConnection.DataContext.Model.Entities[this.EditModelEntity.Name].CreateEntityObject<EntityObject>(this.DataContextConnection.DataContext.Environment),
                        this.DataContextConnection,
                        this.EditModelEntity.Name,
                        this.List?.EditFormName,
                        null,
                        null,
                        this);
                if (filterForm != null)
                {
                    // Values entered in the filter form are copied into the new object, so it
                    // matches the list's current filter.
                    this.filterForm.UpdateEntityObject(args.EntityObject);
                }
                if (this.HiddenConditions.Count > 0)
                {
                    foreach (var hiddenCondition in this.HiddenConditions)
                    {
                        // Only hidden-condition keys that name a property or relation of the
                        // entity are applied; for example a key ProjectUuid is set on the new
                        // object only if the entity defines it, and other keys are skipped.
                        if (args.EntityObject.Entity.Properties.Contains(hiddenCondition.Key) || args.EntityObject.Entity.Relations.Contains(hiddenCondition.Key))
                        {
                            args.EntityObject.SetMember(hiddenCondition.Key, hiddenCondition.Value);
                        }
                    }
                }

                // Listeners may show the new object inside the list; if one sets Handled, no
                // global form is opened.
                var e = new ShowFormInListEventArgs(args.EntityObject, null, args.EntityObject.ModelEntityName);
                this.OnShowForm(e);
                if (!e.Handled)
                {
                    // The job is released on the UI thread once the form reports that it has
                    // opened.
                    args.FormOpenedCallback
                        = () =>
                        this.Dispatcher.BeginInvoke(
                            (Action)(() =>
                            {
                                this.RemoveJob();
                            }));
                    EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(args);
                }
                else
                {
                    this.RemoveJob();
                }
            }
            catch (Exception ex)
            {
                // The job is released before the error is shown and logged, so a failure does not
                // leave the part marked as busy.
                this.RemoveJob();
                ErrorDialog.ShowErrorMessage(ex);
                Logger.Write(LogLevel.Error, "NamedList.OnNewCommand: could not create entity object. message {0}\nstack{1}", ex.Message, ex.StackTrace);
            }
        }

        /// <summary>
        /// Edit is allowed for exactly one selected row of a non-system entity in a list that
        /// permits editing; when the list names an edit model entity, the row must also carry a
        /// usable guid in the edit property.
        /// </summary>
        private Boolean CanEdit()
        {
            EntityObject selectedEntityObject = null;
            if (this.listDataGrid != null)
            {
                selectedEntityObject = this.listDataGrid.SelectedItem as EntityObject;
                if (selectedEntityObject == null)
                {
                    // Rows may be wrapped in DependencyEntityObject; the wrapped EntityObject is
                    // then used for the edit property check.
                    var dependencyEntityObject = this.listDataGrid.SelectedItem as DependencyEntityObject;
                    if (dependencyEntityObject != null)
                    {
                        selectedEntityObject = dependencyEntityObject.EntityObject;
                    }
                }
            }

            // If the selection is neither type, selectedEntityObject stays null; with an edit
            // property set, GetEditPropertyValue then fails inside its try, logs, and returns
            // null, so editing is refused.
            return this.EditModelEntity != null
                   && ((Ownership)this.EditModelEntity.Ownership) != Ownership.System
                   && this.listDataGrid != null
                   && this.listDataGrid.ItemsSource != null
                   && this.listDataGrid.SelectedItem != null
                   && this.listDataGrid.SelectedItems.Count == 1
                   && this.InternalList != null
                   && this.InternalList.AllowEdit
                   && (String.IsNullOrEmpty(this.InternalList?.EditModelEntityName)
                   || this.GetEditPropertyValue(selectedEntityObject, this.InternalList.EditProperty).HasValue);
        }

        /// <summary>
        /// Returns the edit property's value as a guid, or null when no property is named, the
        /// value is null or Guid.Empty, the value is not a guid, or reading it throws; the last two
        /// cases are logged.
        /// </summary>
        private Guid? GetEditPropertyValue(EntityObject current, String editPropertyName)
        {
            // no edit property specified
            if (String.IsNullOrEmpty(editPropertyName))
            {
                return null;
            }

            try
            {
                var value = current.GetMember(editPropertyName);
                if (value == null)
                {
                    return null;
                }

                // A boxed Guid converts to a Guid? here; any other type gives null and falls
                // through to the error log below.
                var uuid = value as Guid?;
                if (uuid == Guid.Empty)
                {
                    return null;
                }

                if (uuid != null)
                {
                    return uuid;
                }

                // A value such as a string or number is logged as a configuration error for this
                // list and treated like a missing value.
                var msg = $"EditProperty '{editPropertyName}' in List '{(this.ListName ?? "unknown")}' is not a uuid.";
                Logger.Write(LogLevel.Error, msg);
                return null;
            }
            catch (MissingMemberException ex)
            {
                Logger.Write(LogLevel.Error, ex.Message);
                return null;
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Opens the selected row's target object in its edit form, passing dockPosition on to the
        /// form request.
        /// </summary>
        private void OnEditCommand(DockPosition? dockPosition = null)
        {
            if (this.CanEdit())
            {
                this.AddJob();
                try
                {
                    var current = this.GetSelectedItem();
                    if (current != null)
                    {
                        Guid objectGuid = Guid.Empty;
                        // Without both an edit property and an edit model entity name, the row's
                        // own ObjectUuid is edited; otherwise the guid stored in the edit property
                        // is used.
                        if (String.IsNullOrEmpty(this.InternalList.EditProperty) || (String.IsNullOrEmpty(this.InternalList.EditModelEntityName)))
                        {
                            objectGuid = current.ObjectUuid;
                        }
                        else
                        {
                            // CanEdit has already required this value to be present for the
                            // selection it checked.
                            objectGuid = this.GetEditPropertyValue(current, this.InternalList.EditProperty).Value;
                        }

                        // An empty guid opens no form; the job is released and nothing else
                        // happens.
                        if (objectGuid != Guid.Empty)
                        {
                            var eventArgs = new ShowFormInListEventArgs(null, objectGuid, this.EditModelEntity.Name);
                            this.OnShowForm(eventArgs);

                            if (!eventArgs.Handled)
                            {
                                var args
                                    = new ShowFormEventArgs(
                                        objectGuid,
                                        this.DataContextConnection,
                                        this.EditModelEntity.Name,
                                        this.List?.EditFormName,
                                        null,
                                        null,
                                        this,
                                        dockPosition);

                                args.FormOpenedCallback
                                    =
                                    () =>
                                    this.Dispatcher.BeginInvoke(
                                        (Action)(() =>
                                        {
                                            this.RemoveJob();
                                        }));

                                EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(args);
                            }
                            else
                            {
                                this.RemoveJob();
                            }
                        }
                        else
                        {
                            this.RemoveJob();
                        }
                    }
                    else
                    {
                        this.RemoveJob();
                    }
                }
                catch (Exception ex)
                {
                    this.RemoveJob();
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// Copy needs the same single-row, non-system conditions as edit, plus insert permission
        /// and a copy setting. AllowCopy null falls back to AllowEdit; AllowCopy true allows
        /// copying even when AllowEdit is false; AllowCopy false always refuses.
        /// </summary>
        private Boolean CanCopy()
        {
            var current = this.GetSelectedItem();

            return this.EditModelEntity != null
                   && ((Ownership)this.EditModelEntity.Ownership) != Ownership.System
                   && this.listDataGrid != null
                   && this.listDataGrid.ItemsSource != null
                   && this.listDataGrid.SelectedItem != null
                   && this.listDataGrid.SelectedItems.Count == 1
                   && this.InternalList != null
                   && (this.InternalList.AllowCopy != null || this.InternalList.AllowEdit)
                   && this.hasInsertPermission
                   && ((this.InternalList.AllowCopy == null || this.InternalList.AllowCopy.Value))
                   && (String.IsNullOrEmpty(this.InternalList?.EditModelEntityName)
                       || (current != null && this.GetEditPropertyValue(current, this.InternalList.EditProperty).HasValue));
        }

        /// <summary>
        /// Loads the selected object with the relations its edit form needs, clones it, and opens
        /// the clone in a form titled as a copy.
        /// </summary>
        private void OnCopyCommand()
        {
            if (this.CanCopy())
            {
                this.AddJob();
                try
                {
                    var current = this.GetSelectedItem();
                    if (current != null)
                    {
                        Guid objectGuid = Guid.Empty;
                        if (String.IsNullOrEmpty(this.InternalList.EditProperty) || (String.IsNullOrEmpty(this.InternalList.EditModelEntityName)))
                        {
                            objectGuid = current.ObjectUuid;
                        }
                        else
                        {
                            objectGuid = this.GetEditPropertyValue(current, this.InternalList.EditProperty).Value;
                        }

                        if (objectGuid != Guid.Empty)
                        {
                            // The include clause comes from the edit form named by the List, or
                            // else from the entity's default form, when the model has that form
                            // view.
                            var includeClause = String.Empty;
                            var formName = this.List?.EditFormName;
                            if (String.IsNullOrEmpty(formName))
                            {
                                formName = this.EditModelEntity.DefaultFormName;
                            }

                            if (!String.IsNullOrEmpty(formName) && this.DataContextConnection.DataContext.Model.EntityViews.Contains(formName))
                            {
                                includeClause = ((Form)this.DataContextConnection.DataContext.Model.EntityViews[formName].Configuration).IncludeClause;
                            }

                            if (String.IsNullOrEmpty(includeClause))
                            {
                                // Without a form-specific clause, all relations are included so
                                // that the clone carries them too.
                                includeClause = ".Include(*)";
                            }

                            // For entity Customer and the default clause the query reads "From I
                            // In Customer.Include(*) Where I.CustomerUuid = {…} Select I".
                            var dataContext = this.DataContextConnection.DataContext;
                            // The load is asynchronous, so the try/catch does not cover errors
                            // raised inside the subscription. The subscription's error handler
                            // releases the job when the load fails.
                            dataContext.SelectSingleAsync(
                                String.Format(
                                    "From I In {0}{2} Where I.{0}Uuid = {{{1}}} Select I",
                                    this.EditModelEntity.Name,
                                    objectGuid.ToString(),
                                    includeClause))
                                .ObserveOnDispatcher()
                                .Subscribe(
                                    (EntityObject eo) =>
                                    {
                                        // The clone, not the loaded object, is handed on, so the
                                        // form edits a new object.
                                        var copy = eo.Clone();

                                        var eventArgs = new ShowFormInListEventArgs(copy, null, copy.ModelEntityName);
                                        this.OnShowForm(eventArgs);

                                        if (!eventArgs.Handled)
                                        {
                                            var title =
                                                String.Format(
                                                    Properties.Resources.NamedList_CopyOfWindowTitle,
                                                    copy.ToString());

                                            // The model entity name is passed as null here, unlike
                                            // the new and edit commands.
                                            var args
                                                = new ShowFormEventArgs(
                                                    copy,
                                                    this.DataContextConnection,
                                                    null,
                                                    this.List?.EditFormName,
                                                    title,
                                                    null,
                                                    this);

                                            args.FormOpenedCallback
                                                =
                                                () =>
                                                this.Dispatcher.BeginInvoke(
                                                    (Action)(() =>
                                                    {
                                                        this.RemoveJob();
                                                    }));
                                            EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(args);
                                        }
                                        else
                                        {
                                            this.RemoveJob();
                                        }
                                    },
                                    (Exception ex) =>
                                    {
                                        // The load runs asynchronously, so this handler, not the
                                        // surrounding catch, releases the job on failure.
                                        this.RemoveJob();
                                        Logger.Write(LogLevel.Error, ex);
                                        ErrorDialog.ShowErrorMessage(ex);
                                    });
                        }
                        else
                        {
                            this.RemoveJob();
                        }
                    }
                    else
                    {
                        this.RemoveJob();
                    }
                }
                catch (Exception ex)
                {
                    this.RemoveJob();
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }

        /// <summary>
        /// Delete accepts one or more selected rows, but only when none is read-only, delete
        /// permission is granted and, if the list names an edit model entity, every selected row
        /// has a usable guid in the edit property.
        /// </summary>
        private Boolean CanDeleteCommand()
        {
            return this.InternalList != null // ist eine gültige liste zugeordnet
                   && this.EditModelEntity != null
                   && ((Ownership)this.EditModelEntity.Ownership) != Ownership.System
                   && this.listDataGrid != null
                   && this.listDataGrid.ItemsSource != null
                   && this.listDataGrid.SelectedItem != null
                   && this.listDataGrid.SelectedItems.Count >= 1
                   && this.InternalList.AllowDelete
                   && (this.GetSelectedItems()
                            .All(s => !s.IsReadOnly)
                       && this.hasDeletePermission
                       && (String.IsNullOrEmpty(this.InternalList?.EditModelEntityName)
                           || this.GetSelectedItems()
                                  .All(s => this.GetEditPropertyValue(s, this.InternalList.EditProperty).HasValue)));
        }
    }
}
