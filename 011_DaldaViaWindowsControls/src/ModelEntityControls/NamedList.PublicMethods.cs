/*
 * Implements the public and protected lifecycle, reload, event-raising, action and report members
 * of a list control that shows model entities in a grid, with an optional filter form and extra
 * result views. Template application wires the filter form so that applying a filter runs Execute.
 * Data-update events from the event aggregator either reload the list or remove a deleted row in
 * place. Reloads ask before discarding pending edits unless the ignoreChanges flag is set. Report
 * views are refreshed from the grid's current items whenever the items change. Closing
 * unsubscribes handlers and drops the grid reference, which turns later update events into no-ops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Reactive.Linq;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Tracing;
using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;
using DaldaVia.Windows.Controls.Properties;
using DaldaVia.Windows.Controls.Reporting;
using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Represents a control for viewing lists of model entities.
    /// </summary>
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        /// Gets the size of the default window.
        /// </summary>
        /// <returns>Size.</returns>
        public override Size GetDefaultWindowSize()
        {
            // The size comes from the DefaultWidth and DefaultHeight members, not from any loaded
            // configuration.
            return new Size(DefaultWidth, DefaultHeight);
        }

        /// <summary>
        /// Executed when the window is closing.
        /// </summary>
        /// <returns>True to close the window. False to cancel the closing operation.</returns>
        public override bool OnClosing()
        {
            // The prompt is shown only when at least one result view is a report loaded from a
            // file; with none, closing goes straight to the base check.
            if (
                ResultViews.Count(v => v is ReportingServicesViewFromFile) > 0)
            {
                // close starts as true and only the dialog callback can clear it, so the base
                // check runs unless the callback has reported a cancel.
                bool close = true;
                RadWindow.Confirm(Properties.Resources.NamedList_CloseDespiteUnsavedReports,
                    delegate (object sender, WindowClosedEventArgs eventArgs)
                    {
                        // A missing dialog result is treated the same as an explicit No, so only a
                        // clear Yes keeps the window closing.
                        if (!eventArgs.DialogResult.HasValue || !eventArgs.DialogResult.Value)
                        {
                            close = false;
                        }
                    });
                // Returning false here cancels the close without asking the base class.
                if (!close)
                    return false;
            }
            return base.OnClosing();
        }

        /// <summary>
        /// Executed when the window has been closed.
        /// </summary>
        public override void OnClosed()
        {
            // The base class is closed first, then this control releases its own handlers, filter
            // form and embedded PDF viewers.
            base.OnClosed();
            UnsubscribeEvents();
            if (filterForm != null)
            {
                filterForm.OnClosed();
            }
            // Only views whose content is a PdfReportViewer hold handlers here; other view kinds
            // are left as they are.
            foreach (ResultViewBase view in this.ResultViews)
            {
                PdfReportViewer reportViewer = view.Content as PdfReportViewer;
                if (reportViewer != null)
                {
                    reportViewer.UnsubscribeEvents();
                    reportViewer.OnClosed();
                }
            }
            CommandBindings.Clear();
            // Clearing the grid reference makes ModelEntityDataUpdated return at once if an update
            // event still arrives after closing.
            listDataGrid = null;
        }

        /// <summary>
        /// Unsubscribes the events.
        /// </summary>
        public override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();
            // Removes the handler for entity data updates so that a closed list no longer reloads
            // or edits its rows.
            EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Unsubscribe(ModelEntityDataUpdated);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template can be applied more than once; a container that is already set means
            // the one-time wiring below has run, so it is not repeated.
            if (listContainer == null)
            {
                // The data context is loaded before the template parts are read, so the filter
                // form and the Parameters it receives see the current data context.
                LoadDataContextFromParent();
                listContainer = GetTemplateChild("PART_ListContainer") as ContentControl;
                filterForm = GetTemplateChild("PART_FilterForm") as FilterForm;
                // IsInForm records whether this list sits anywhere inside a NamedForm in the
                // visual tree.
                IsInForm = this.FindAncestor(typeof(NamedForm)) != null;
                if (filterForm != null)
                {
                    // The filter form receives the same Parameter objects this list holds; the
                    // collection is added to, not replaced.
                    foreach (var parameter in Parameters)
                    {
                        filterForm.Parameters.Add(parameter);
                    }
                    // One-way binding: changes to this list's AstStatement flow to the filter
                    // form, but the filter form never writes back.
                    filterForm.SetBinding(FilterForm.AstStatementProperty,
                        new Binding("AstStatement") { Source = this, Mode = BindingMode.OneWay });
                    filterForm.FormLoaded += delegate (object sender, EventArgs e)
                    {
                        // On load, the filter is checked only when the list is set to run on open
                        // and the filter's entity object is present and valid; otherwise the user
                        // must apply it.
                        if (InternalList.ExecuteOnOpen &&
                            filterForm.DependencyEntityObject != null &&
                            filterForm.DependencyEntityObject.IsValid)
                        {
                            filterForm.CheckFilter();
                        }
                    };
                    filterForm.FilterApplied += delegate (object sender, FilterAppliedEventArgs e)
                    {
                        // A filter the user applies always runs the query; one applied
                        // automatically on load runs it only when the list exists and is set to
                        // execute on open.
                        if (!e.AutomaticallyAppliedOnLoad ||
                            ((InternalList != null) && InternalList.ExecuteOnOpen))
                        {
                            // ignoreChanges is reset so that later reloads ask about pending edits
                            // again.
                            ignoreChanges = false;
                            Execute(showAllRows);
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public override void LoadConfiguration(ConfigurationViewModel configuration)
        {
            base.LoadConfiguration(configuration);
            NamedListConfiguration config = configuration as NamedListConfiguration;
            if (config != null)
            {
                // Empty or null values leave the current Condition untouched rather than clearing
                // it.
                if (!string.IsNullOrEmpty(config.Condition))
                {
                    this.Condition = config.Condition;
                }
                // ListName takes priority: ModelEntityName is applied only when no list name is
                // configured.
                if (!string.IsNullOrEmpty(config.ListName))
                {
                    this.ListName = config.ListName;
                }
                else if (!string.IsNullOrEmpty(config.ModelEntityName))
                {
                    this.ModelEntityName = config.ModelEntityName;
                }
                // Parameters are always cleared, so a configuration with a null parameter list
                // leaves the control with no parameters at all.
                this.Parameters.Clear();
                if (config.Parameters != null)
                {
                    foreach (var parameter in config.Parameters)
                    {
                        // New Parameter objects are created, so later edits to the list's
                        // parameters do not alter the configuration objects.
                        this.Parameters.Add(new Parameter { Name = parameter.Name, Value = parameter.Value });
                    }
                }
                // The expanded state is copied even when false, so it always follows the
                // configuration.
                IsFilterExpanded = config.IsFilterExpanded;
            }
        }

        /// <summary>
        /// Reloads the data.
        /// </summary>
        /// <param name="showAll">if set to <c>true</c> [show all].</param>
        public void ReloadData(bool showAll)
        {
            // Passing no changed entity makes Execute reload without pointing at a specific
            // object.
            ReloadData(showAll, null);
        }

        /// <summary>
        /// Reloads the data.
        /// </summary>
        /// <param name="showAll">if set to <c>true</c> [show all].</param>
        /// <param name="changedEntityObject">The changed entity object.</param>
        public void ReloadData(bool showAll, EntityObject changedEntityObject)
        {
            // The reload is wrapped in a delegate so the same call can run at once or later from
            // the confirmation callback.
            Action reload = delegate ()
            {
                Execute(showAll, changedEntityObject);
            };
            // Pending edits cause a confirmation first, unless ignoreChanges was set, for example
            // by ForceReloadData.
            if (HasPendingChanges && !ignoreChanges)
            {
                RadWindow.Confirm(this.ConfirmDiscardPendingChanges,
                    delegate (object sender, WindowClosedEventArgs eventArgs)
                    {
                        // Only an explicit Yes reloads; No or closing the dialog keeps the pending
                        // edits and skips the reload.
                        if (eventArgs.DialogResult.HasValue && eventArgs.DialogResult.Value)
                        {
                            reload();
                        }
                    });
            }
            else
            {
                // The ignore flag is used once: it is cleared before reloading, so the next reload
                // asks again.
                ignoreChanges = false;
                reload();
            }
        }

        /// <summary>
        /// Gets the query.
        /// </summary>
        public string GetQuery()
        {
            // CollectQueryAndParameters builds the condition text and the parameter list; only the
            // condition is used here.
            string condition;
            List<QueryParameter> parameters;
            this.CollectQueryAndParameters(out condition, out parameters);
            // The condition is parsed into a syntax tree and turned back into text by
            // TcqlTreeTranslator, so the result is the translator's rendering of the condition
            // rather than the raw collected text.
            QueryLanguageStatement statementObject = new QueryLanguageStatement(condition);
            statementObject.Parse();
            return TcqlTreeTranslator.ConvertToString(statementObject.StatementSyntaxTree);
        }

        /// <summary>
        /// Gets the query parameters.
        /// </summary>
        public List<QueryParameter> GetQueryParameters()
        {
            string condition;
            List<QueryParameter> parameters;
            // The condition is collected alongside the parameters but is discarded here.
            this.CollectQueryAndParameters(out condition, out parameters);
            return parameters;
        }

        /// <summary>
        /// Reloads with the current showAllRows setting and skips the discard-changes prompt by
        /// setting ignoreChanges, which ReloadData then clears.
        /// </summary>
        internal void ForceReloadData()
        {
            ignoreChanges = true;
            ReloadData(showAllRows);
        }

        /// <summary>
        /// Model entity data has been updated.
        /// </summary>
        /// <param name="eventArgs">The event arguments.</param>
        public void ModelEntityDataUpdated(ModelEntityDataUpdatedEventArgs eventArgs)
        {
            // Updates are ignored until the grid exists and has been bound to data, and after
            // OnClosed has cleared the grid.
            if ((listDataGrid != null) && (listDataGrid.ItemsSource != null))
            {
                // An event is relevant when its entity name matches either the listed model entity
                // or the model entity used for editing.
                if (((this.ModelEntity != null) &&
                     (eventArgs.ModelEntity.Name == this.ModelEntity.Name)) ||
                    ((this.EditModelEntity != null) && (eventArgs.ModelEntity.Name == this.EditModelEntity.Name)))
                {
                    // With no entity object, the whole list reloads; showAll is true only when a
                    // real row limit is set and the list already holds more rows than that limit,
                    // for example limit 100 with 150 items.
                    if (eventArgs.EntityObject == null)
                    {
                        ReloadData((this.Items != null) &&
                                   (this.MaximumNumberOfRows != null) &&
                                   (this.MaximumNumberOfRows != int.MaxValue) &&
                                   (this.Items.Count() > this.MaximumNumberOfRows));
                    }
                    // Item deleted, remove it from list
                    else if (eventArgs.IsDeleted)
                    {
                        // Items are matched by UUID, so the removed row is found even if the event
                        // carries a different object instance.
                        var item = Items.FirstOrDefault(i => GetItemUuid(i) == eventArgs.EntityObject.ObjectUuid);
                        if ((item != null) && (listDataGrid != null) && (Items != null))
                        {
                            // The selected row's position is captured before the list is rebuilt
                            // so that a nearby row can be selected afterwards.
                            int currentItemIndex = listDataGrid.Items.IndexOf(listDataGrid.SelectedItem);
                            // Grid state is saved before Items is replaced and the grouping is
                            // restored after it, so removing one row keeps the user's groups and
                            // expansion.
                            SaveGridState();
                            List<EntityObject> items = Items.ToList();
                            items.Remove(item);
                            Items = items;
                            LoadGroupDescriptorsFromSavedState();
                            ExpandGroupsAccordingToGroupState();
                            // The index is clamped to the new last row: with 10 rows and row 9
                            // selected, removal leaves 9 rows, 9 is not below 9, so row 8 is
                            // selected.
                            if (Items.Count() <= currentItemIndex)
                            {
                                currentItemIndex = Items.Count() - 1;
                            }
                            // An index of -1, reached when the last remaining row was removed or
                            // nothing was selected, leaves the selection empty.
                            if (currentItemIndex >= 0)
                            {
                                listDataGrid.SelectedItem = Items.ToList()[currentItemIndex];
                                ScrollToSavedScrollPosition();
                                // In some cases the control is no longer fully loaded, so scrolling may fail
                                if (listDataGrid.SelectedItem != null)
                                {
                                    try
                                    {
                                        // Scrolling can throw when the control is only partly
                                        // loaded; the error is swallowed because the row removal
                                        // has already succeeded.
                                        listDataGrid.ScrollIntoView(listDataGrid.SelectedItem);
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                    }
                    else
                    {
                        // For a changed or added object, the list reloads with the same showAll
                        // rule and passes the object on to Execute.
                        ReloadData((this.Items != null) &&
                                   (this.MaximumNumberOfRows != null) &&
                                   (this.MaximumNumberOfRows != int.MaxValue) &&
                                   (this.Items.Count() > this.MaximumNumberOfRows),
                            eventArgs.EntityObject);
                    }
                }
            }
        }

        /// <summary>
        /// Called when item has been seleceted.
        /// </summary>
        protected virtual void OnItemSelected()
        {
            // The ItemSelected handlers get a chance to mark the event handled; if none do, or
            // none are attached, the item is opened for editing.
            var selectedItem = GetSelectedItem();
            ListItemSelectedEventArgs eventArgs = new ListItemSelectedEventArgs { SelectedItem = selectedItem };
            if ((ItemSelected != null) && (selectedItem != null) && (selectedItem != null))
                ItemSelected(this, eventArgs);
            if (!eventArgs.Handled)
            {
                // A null parameter is passed to the edit command, which then works from the
                // current selection.
                OnEditCommand(null);
            }
        }

        /// <summary>
        /// Called when requery has been suggested.
        /// </summary>
        protected virtual void OnRequerySuggested()
        {
            // Raises RequerySuggested with empty event arguments when any handler is attached.
            if (RequerySuggested != null)
                RequerySuggested(this, new EventArgs());
        }

        /// <summary>
        /// Called when error has been occured.
        /// </summary>
        protected virtual void OnErrorOccured(string error)
        {
            // The error text is wrapped in ErrorEventArgs and raised only when a handler is
            // attached.
            if (ErrorOccured != null)
                ErrorOccured(this, new ErrorEventArgs(error));
        }

        /// <summary>
        /// Called when item has been changed.
        /// </summary>
        protected virtual void OnItemsChanged()
        {
            // Subscribers are told first, then every report view that already has content is
            // refreshed with the new items.
            if (ItemsChanged != null)
                ItemsChanged(this, new EventArgs());
            // Only views of type ReportingServicesView whose content is set are refreshed; views
            // not yet shown keep their content unset.
            foreach (var view in this.ResultViews.Where(v => v is ReportingServicesView && v.Content != null))
            {
                var reportViewer = view.Content as PdfReportViewer;
                if (reportViewer != null)
                {
                    // The viewer's configuration is reloaded before each refresh, so settings
                    // taken from the view are current.
                    reportViewer.LoadConfiguration(GetReportViewerConfiguration(view));
                    // Results and filters are handed over only when the grid and its items exist;
                    // otherwise the viewer refreshes with what it already holds.
                    if ((listDataGrid != null) && (listDataGrid.Items != null))
                    {
                        reportViewer.ResultModelEntity = this.ModelEntity;
                        reportViewer.FullTextSearchValue = this.FullTextFilterValue;
                        reportViewer.AdvancedFilterValue = this.AdvancedFilterValue;
                        // In ListItemOnly mode the grid rows are DependencyEntityObject wrappers,
                        // so the wrapped entity objects are unwrapped for the report.
                        if (List.EditMode == EditMode.ListItemOnly)
                        {
                            reportViewer.ResultItems = listDataGrid.Items.Cast<DependencyEntityObject>().Select(d => d.EntityObject).ToArray();
                        }
                        else
                        {
                            reportViewer.ResultItems = listDataGrid.Items.Cast<EntityObject>().ToArray();
                        }
                    }
                    ((ICommand)reportViewer.RefreshReportCommand).Execute(null);
                }
            }
        }

        /// <summary>
        /// Called when form should be viewed.
        /// </summary>
        /// <param name="e">The <see cref="ShowFormInListEventArgs"/> instance containing the event data.</param>
        protected virtual void OnShowForm(ShowFormInListEventArgs e)
        {
            // Raises ShowForm with the given arguments when any handler is attached.
            if (ShowForm != null)
                ShowForm(this, e);
        }

        /// <summary>
        /// Is called when a <see cref="T:System.Windows.DependencyProperty"/> is changed on a particular <see cref="T:System.Windows.FrameworkElement"/>.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.DependencyPropertyChangedEventArgs"/> that contains data about the change to a dependency property.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // Any dependency property change reloads the data context from the parent, so a new
            // parent or a changed property is picked up at once.
            base.OnPropertyChanged(e);
            LoadDataContextFromParent();
        }

        /// <summary>
        /// Executes the given view action on the items of the list.
        /// </summary>
        /// <param name="action">The action.</param>
        internal void ExecuteViewAction(ModelAction action)
        {
            try
            {
                // The job counter is raised for the busy indicator and lowered again on success,
                // on error, and inside GetViewActionItemsError when rows are invalid.
                base.AddJob();
                List<EntityObject> selectedItems;
                // In ListItemOnly mode rows can be edited in place, so invalid rows block the
                // action; the first row's error is shown and nothing runs.
                if (InternalList.EditMode == EditMode.ListItemOnly)
                {
                    string error = GetViewActionItemsError();
                    if (!string.IsNullOrEmpty(error))
                    {
                        ErrorDialog.ShowMessage(error);
                        return;
                    }
                }
                // The action gets every row the grid currently holds, not just the selected ones.
                selectedItems = GetItems();
                ExecuteAction(action, selectedItems, null, false);
                base.RemoveJob();
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
                base.RemoveJob();
            }
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        /// <returns></returns>
        internal List<EntityObject> GetItems()
        {
            List<EntityObject> items = null;
            // The element type depends on the edit mode: DependencyEntityObject wrappers in
            // ListItemOnly mode, plain EntityObject rows otherwise.
            if (InternalList.EditMode == EditMode.ListItemOnly)
            {
                items = listDataGrid.Items.Cast<DependencyEntityObject>().Select(d => d.EntityObject).ToList();
            }
            else
            {
                items = listDataGrid.Items.Cast<EntityObject>().ToList();
            }
            return items;
        }

        /// <summary>
        /// Called when the model has changed.
        /// </summary>
        protected override void OnModelHasChanged()
        {
            base.OnModelHasChanged();
            // The flag is set through the dispatcher, so it changes on the UI thread after the
            // current work there has finished, not during this call.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ModelHasChanged = true;
            }));
        }

        /// <summary>
        /// Gets the view action items error.
        /// </summary>
        /// <returns></returns>
        internal string GetViewActionItemsError()
        {
            // The query is deferred, so Count, Select and First each enumerate the grid rows
            // again.
            var invalidItems = listDataGrid.Items.Cast<DependencyEntityObject>().Where(d => !d.IsValid);
            if (invalidItems.Count() > 0)
            {
                // Clearing the selection first makes the invalid rows the only ones selected,
                // which shows the user where the problem is.
                listDataGrid.SelectedItem = null;
                listDataGrid.Select(invalidItems);
                // The job counter is lowered here because ExecuteViewAction returns without
                // lowering it when an error is reported.
                this.RemoveJob();
                // Only the first invalid row's error is returned, even if several rows are
                // invalid.
                return invalidItems.First().Error;
            }
            return null;
        }

        /// <summary>
        /// Gets the report.
        /// </summary>
        /// <param name="resultView">The result view.</param>
        /// <returns></returns>
        public byte[] GetReport(ReportFormat format, ResultViewBase resultView)
        {
            // Uses the list's current Items as the report data.
            return GetReport(format, resultView, Items);
        }

        /// <summary>
        /// Opens the report.
        /// </summary>
        /// <param name="resultView">The result view.</param>
        public void OpenReport(ReportFormat format, ResultViewBase resultView)
        {
            // Uses the list's current Items as the report data.
            OpenReport(format, resultView, Items);
        }

        /// <summary>
        /// Opens the report.
        /// </summary>
        /// <param name="resultView">The result view.</param>
        /// <param name="items">The items.</param>
        public void OpenReport(ReportFormat format, ResultViewBase resultView, IEnumerable<EntityObject> items)
        {
            // The job counter is raised and events are pumped before the report is built, so the
            // busy state can show while the work runs.
            base.AddJob();
            base.DoEvents();
            try
            {
                // With no result view, the report is opened with an empty definition and a new,
                // default report configuration.
                string reportDefinition = string.Empty;
                PdfReportViewerConfiguration config = GetReportViewerConfiguration(resultView);
                ReportConfiguration reportConfguration = new ReportConfiguration();
                if (resultView != null)
                {
                    PdfReportViewer reportViewer = resultView.Content as PdfReportViewer;
                    if (reportViewer != null)
                    {
                        // A view that already shows a PDF viewer supplies that viewer's report
                        // configuration; otherwise a new one gets only the title from the view's
                        // configuration.
                        reportConfguration = reportViewer.ReportConfiguration;
                    }
                    else
                    {
                        reportConfguration.Title = config.Title;
                    }
                    reportDefinition = GetReportDefinition(resultView);
                }
                // The report is opened from the current full-text and advanced filter values, so
                // the output matches the filters applied to the list.
                PdfReportViewer.OpenReport(base.DataContextConnection.DataContext, config, reportConfguration, format, reportDefinition, items, this.ModelEntity, FullTextFilterValue, AdvancedFilterValue);
                base.RemoveJob();
            }
            catch (Exception ex)
            {
                // Failures are shown to the user and logged, and the job counter is lowered on
                // this path as well.
                ErrorDialog.ShowErrorMessage(ex);
                Logger.Write(LogLevel.Error, ex);
                base.RemoveJob();
            }
        }

        /// <summary>
        /// Gets the report.
        /// </summary>
        /// <param name="resultView">The result view.</param>
        /// <param name="items">The items.</param>
        /// <returns></returns>
        public byte[] GetReport(ReportFormat format, ResultViewBase resultView, IEnumerable<EntityObject> items)
        {
            try
            {
                string reportDefinition = string.Empty;
                PdfReportViewerConfiguration config = GetReportViewerConfiguration(resultView);
                ReportConfiguration reportConfguration = new ReportConfiguration();
                if (resultView != null)
                {
                    PdfReportViewer reportViewer = resultView.Content as PdfReportViewer;
                    if (reportViewer != null)
                    {
                        reportConfguration = reportViewer.ReportConfiguration;
                    }
                    else
                    {
                        reportConfguration.Title = config.Title;
                    }
                    reportDefinition = GetReportDefinition(resultView);
                }
                // When the list has no model entity of its own, the entity of the first item is
                // used; with no items, the entity stays null.
                ModelEntityBase resultModelEntity = this.ModelEntity;
                if ((resultModelEntity == null) && (items.Count() > 0))
                {
                    resultModelEntity = items.First().Entity;
                }
                return PdfReportViewer.GetReport(base.DataContextConnection.DataContext, config, reportConfguration, format, reportDefinition, items, resultModelEntity, FullTextFilterValue, AdvancedFilterValue);
            }
            catch (Exception ex)
            {
                // The error is logged and then thrown again for the caller to handle, since this
                // method does not show a dialog.
                Logger.Write(LogLevel.Error, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Reloads the custom report views of the list synchronously.
        /// </summary>
        /// <param name="reportingServicesViewFromDatabaseGuid">The report view to select.</param>
        public void UpdateCustomReportViewsSync(Guid? reportingServicesViewFromDatabaseGuid)
        {
            // Runs only for a named list and only when the model defines the APP_EntityViewReport
            // entity; otherwise the report views stay as they are.
            if ((this.ListName != null) && (base.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport")))
            {
                base.AddJob();
                // Views loaded from the database are taken out of ResultViews first and kept in a
                // list, which BuildListOfResultViews receives together with each report record.
                List<ReportingServicesViewFromDatabase> temporaryResultViews = new List<ReportingServicesViewFromDatabase>();
                this.ResultViews.Where(r => r is ReportingServicesViewFromDatabase).Cast<ReportingServicesViewFromDatabase>().ToList().ForEach(v => temporaryResultViews.Add(v));
                temporaryResultViews.ForEach(v => this.ResultViews.Remove(v));
                List<ReportingServicesViewFromDatabase> resultViews = new List<ReportingServicesViewFromDatabase>();
                try
                {
                    // The query selects the report records whose entity view name matches this
                    // list, looked up in the model by ListName.
                    foreach (var reportView in base.DataContextConnection.DataContext.Select("From R In APP_EntityViewReport Where R.APP_EntityView.SYS_EntityViewName = @EntityViewName Select R", new List<QueryParameter>() { new QueryParameter("@EntityViewName", base.DataContextConnection.DataContext.Model.EntityViews[ListName].Name) }))
                    {
                        BuildListOfResultViews(temporaryResultViews, resultViews, reportView);
                    }
                    // The synchronous version passes no index, so only the GUID can choose which
                    // view is selected.
                    UpdateResultViews(reportingServicesViewFromDatabaseGuid, resultViews, null);
                    base.RemoveJob();
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                    // On failure the views removed above are not restored, but the job counter is
                    // still lowered.
                    base.RemoveJob();
                }
            }
        }

        /// <summary>
        /// Reloads the custom report views of the list asynchronously.
        /// </summary>
        /// <param name="reportingServicesViewFromDatabaseGuid">The report view to select.</param>
        /// <param name="selectedIndex">The index of the view to select.</param>
        public void UpdateCustomReportViews(Guid? reportingServicesViewFromDatabaseGuid, int? selectedIndex = null)
        {
            // Unlike the synchronous version, this also skips loading when DoNotLoadReportViews is
            // set.
            if ((this.ListName != null) && (base.DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport")) && !DoNotLoadReportViews)
            {
                base.AddJob();
                List<ReportingServicesViewFromDatabase> temporaryResultViews = new List<ReportingServicesViewFromDatabase>();
                this.ResultViews.Where(r => r is ReportingServicesViewFromDatabase).Cast<ReportingServicesViewFromDatabase>().ToList().ForEach(v => temporaryResultViews.Add(v));
                temporaryResultViews.ForEach(v => this.ResultViews.Remove(v));
                List<ReportingServicesViewFromDatabase> resultViews = new List<ReportingServicesViewFromDatabase>();
                // Results arrive through the dispatcher, so the result views are built on the UI
                // thread one record at a time.
                base.DataContextConnection.DataContext.SelectAsync("From R In APP_EntityViewReport Where R.APP_EntityView.SYS_EntityViewName = @EntityViewName Select R",
                  new List<QueryParameter>() { new QueryParameter("@EntityViewName", base.DataContextConnection.DataContext.Model.EntityViews[ListName].Name) })
                  .ObserveOnDispatcher().Subscribe(t =>
                  {
                      BuildListOfResultViews(temporaryResultViews, resultViews, t);
                  }, delegate (Exception ex)
                  {
                      // On error the job is ended here, because the completion handler will not
                      // run after an error.
                      Logger.Write(LogLevel.Error, ex);
                      ErrorDialog.ShowErrorMessage(ex);
                      base.RemoveJob();
                  }, delegate
                  {
                      // Once all records have arrived, the result views are updated and the
                      // requested GUID or index is selected.
                      UpdateResultViews(reportingServicesViewFromDatabaseGuid, resultViews, selectedIndex);
                      base.RemoveJob();
                  });
            }
        }
    }
}
