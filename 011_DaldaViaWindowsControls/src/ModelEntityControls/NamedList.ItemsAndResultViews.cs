/*
 * Provides the NamedList helpers that read the grid selection, expand or collapse groups, patch
 * the item list after one entity changes, and manage the report-based result views. GetItemUuid
 * gives UpdateItems the key it uses to match a changed entity against the current Items, after
 * which the current grid sort is re-applied. BuildListOfResultViews turns entity records into
 * ReportingServicesViewFromDatabase instances, UpdateResultViews appends them to ResultViews, and
 * SwitchView marks and shows the selected one. GetReportDefinition and
 * GetReportViewerConfiguration supply the report text and the query context for a view.
 * ExecuteOnIsBusyChanged defers Execute until the control stops being busy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Common;
using DaldaVia.UI.Common.Tracing;
using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// A generic control for displaying a list of model entities.
    /// </summary>
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        /// Gets the selected items.
        /// </summary>
        /// <returns></returns>
        private List<EntityObject> GetSelectedItems()
        {
            // Returns null, not an empty list, while the list definition or the grid is not yet
            // available, so callers must handle null.
            if (InternalList == null || this.listDataGrid == null)
            {
                return null;
            }

            List<EntityObject> selectedEntityObjects = null;

            // In split view the grid rows are DependencyEntityObject wrappers and each is
            // unwrapped to its EntityObject; otherwise rows are cast directly, and a row of
            // another type makes Cast throw InvalidCastException when ToList enumerates it.
            if (InternalList.EditMode == EditMode.SplitView)
            {
                selectedEntityObjects = this.listDataGrid.SelectedItems.Cast<DependencyEntityObject>().Select(d => d.EntityObject).ToList();
            }
            else
            {
                selectedEntityObjects = this.listDataGrid.SelectedItems.Cast<EntityObject>().ToList();
            }

            return selectedEntityObjects;
        }

        /// <summary>
        /// Gets the selected item.
        /// </summary>
        private EntityObject GetSelectedItem()
        {
            // Unlike GetSelectedItems, InternalList is not checked up front; it is read only once
            // a row is selected.
            if (this.listDataGrid == null)
            {
                return null;
            }

            EntityObject selecteObject = null;

            if (this.listDataGrid.SelectedItem != null)
            {
                if (InternalList.EditMode == EditMode.SplitView)
                {
                    // This direct cast throws for a row that is not a DependencyEntityObject,
                    // while the other branch uses as and yields null for a row that is not an
                    // EntityObject.
                    selecteObject = ((DependencyEntityObject)this.listDataGrid.SelectedItem).EntityObject;
                }
                else
                {
                    selecteObject = this.listDataGrid.SelectedItem as EntityObject;
                }
            }

            return selecteObject;
        }

        #region Expand all / collapse all rows

        /// <summary>
        /// Set while all groups are being expanded: the expanded groups then need not mark their parents.
        /// </summary>
        private bool expandAll;

        /// <summary>
        /// The method, that will be executed when the ExpandAllCommand is invoked.
        /// </summary>
        private void ExpandAll()
        {
            if (this.listDataGrid != null)
            {
                // The flag is true only during the synchronous ExpandAllGroups call and is cleared
                // right after, so later single expansions by the user see it false.
                this.expandAll = true;
                this.listDataGrid.ExpandAllGroups();
                this.expandAll = false;
            }
        }

        /// <summary>
        /// The method, that will be executed when the CollapseAllCommand is invoked.
        /// </summary>
        private void CollapseAll()
        {
            if (this.listDataGrid != null)
            {
                this.listDataGrid.CollapseAllGroups();
            }
        }

        /// <summary>
        /// Determines whether this instance can execute the specified command.
        /// </summary>
        private bool CanExpandOrCollapse()
        {
            // Expand and collapse are offered only when at least one group descriptor exists; with
            // no grouping both commands are disabled.
            return this.listDataGrid != null && this.listDataGrid.GroupDescriptors.Count > 0;
        }
        #endregion

        /// <summary>
        /// Gets the item uuid.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        /// <returns></returns>
        private Guid? GetItemUuid(IEntityObject entityObject)
        {
            EntityObject eo = null;
            // Plain entities and split-view wrappers are both accepted; any other IEntityObject
            // implementation is rejected with an ArgumentException.
            if (entityObject is EntityObject)
            {
                eo = (EntityObject)entityObject;
            }
            else if (entityObject is DependencyEntityObject)
            {
                eo = (entityObject as DependencyEntityObject).EntityObject;
            }
            else
            {
                throw new ArgumentException("The parameter entityObject must be of type EntityObject or DependencyEntityObject.", "entityObject");
            }

            Guid? value = null;

            // When both EditProperty and EditModelEntityName are set, the key is read from the
            // edit property through GetEditPropertyValue instead of the row's own ObjectUuid; if
            // either is empty, ObjectUuid is used.
            if (string.IsNullOrEmpty(InternalList.EditProperty) || string.IsNullOrEmpty(InternalList.EditModelEntityName))
            {
                value = eo.ObjectUuid;
            }
            else
            {
                value = GetEditPropertyValue(eo, InternalList.EditProperty);
            }

            return value;
        }

        /// <summary>
        /// Updates the items.
        /// </summary>
        /// <param name="changedEntityObject">The changed entity object.</param>
        /// <param name="targetCollection">The target collection.</param>
        /// <param name="sortingState">State of the sorting.</param>
        /// <param name="sortingColumn">The sorting column.</param>
        private void UpdateItems(EntityObject changedEntityObject, IEnumerable<EntityObject> targetCollection, SortingState? sortingState, GridViewBoundColumnBase sortingColumn)
        {
            // With a changed entity the current Items are patched in place; without one, the whole
            // targetCollection becomes the new Items.
            if (changedEntityObject != null)
            {
                // Find changed entity object
                EntityObject oldEntityObject = Items.FirstOrDefault(i => GetItemUuid(i) == changedEntityObject.ObjectUuid);

                // Update collection
                var items = Items.ToList();

                // An empty targetCollection removes the matching old item if one exists; otherwise
                // only the first element of targetCollection is used and any further elements are
                // ignored.
                if (targetCollection.Count() == 0)
                {
                    // Last item was deleted
                    if (oldEntityObject != null)
                    {
                        items.Remove(oldEntityObject);
                    }
                }
                else
                {   // update item or add
                    if (oldEntityObject == null)
                    {
                        // Single item list, but add at the end
                        items.Insert(items.Count, targetCollection.First());
                    }
                    else
                    {
                        // Update item
                        int index = items.IndexOf(oldEntityObject);
                        // Removing and reinserting at the same index keeps the row position: an
                        // old item at index 3 of 10 is replaced by the new one at index 3. A new
                        // item with no match is appended at the end.
                        items.Remove(oldEntityObject);
                        items.Insert(index, targetCollection.First());
                    }
                }

                // The replaced or added item may belong elsewhere, so the grid's sort is
                // re-applied here; a null sortingState keeps the insertion order, and
                // sortingColumn must be non-null whenever sortingState has a value.
                if (sortingState != null)
                {
                    if (sortingState.Value == SortingState.Ascending)
                    {
                        // A SortMemberPath starting with "=" is an expression, so "=Name"
                        // evaluates "Name" for each item against the data context environment; any
                        // other path is read through GetMember. OrderBy is stable, so items with
                        // equal keys keep their relative order.
                        if (sortingColumn.SortMemberPath.StartsWith("="))
                        {
                            items = items.OrderBy(eo => eo.Evaluate<object>(sortingColumn.SortMemberPath.Substring(1), DataContextConnection.DataContext.Environment)).ToList();
                        }
                        else
                        {
                            items = items.OrderBy(eo => this.GetMember(eo, sortingColumn.SortMemberPath)).ToList();
                        }
                    }
                    else if (sortingState.Value == SortingState.Descending)
                    {
                        if (sortingColumn.SortMemberPath.StartsWith("="))
                        {
                            items = items.OrderByDescending(eo => eo.Evaluate<object>(sortingColumn.SortMemberPath.Substring(1), DataContextConnection.DataContext.Environment)).ToList();
                        }
                        else
                        {
                            items = items.OrderByDescending(eo => this.GetMember(eo, sortingColumn.SortMemberPath)).ToList();
                        }
                    }
                }

                // Items is replaced as a whole rather than modified element by element.
                Items = items;

                // remebers selected item
                this.selectedItems.Clear();
                // Any earlier remembered selections are dropped, so only the changed entity's uuid
                // remains.
                this.selectedItems.Add(changedEntityObject.ObjectUuid);
            }
            else
            {
                Items = targetCollection.ToArray();
            }
        }

        /// <summary>
        /// Switches the result view.
        /// </summary>
        /// <param name="view">The view.</param>
        private void SwitchView(ResultViewBase view)
        {
            // Only the passed view, compared by reference, ends up selected; if it is not in
            // ResultViews, every view is deselected.
            ResultViews.ToList().ForEach(v => v.IsSelected = object.ReferenceEquals(v, view));

            if (listContainer != null)
            {
                // Fill the container if it has no content, otherwise it doesn't seem to update its visual...
                if (view.Content == null)
                {
                    // A view without content is built through ReloadView instead of having its
                    // Content assigned.
                    ReloadView();
                }
                else
                {
                    listContainer.Content = view.Content;
                }
            }
        }

        /// <summary>
        /// Gets the report viewer configuration.
        /// </summary>
        /// <param name="resultView">The view.</param>
        /// <returns></returns>
        private PdfReportViewerConfiguration GetReportViewerConfiguration(ResultViewBase resultView)
        {
            // "Report" is the fallback title; it is also replaced when a database view's Name is
            // literally "Report".
            string title = "Report";
            var databaseView = resultView as ReportingServicesViewFromDatabase;
            if (databaseView != null)
            {
                title = databaseView.Name;
            }

            if (title == "Report")
            {
                // Try to obtain the view name from the parent page
                var paneGroup = this.ParentOfType<RadPaneGroup>();

                // The title is taken from the model of the document currently selected in the
                // enclosing RadPaneGroup, if there is one.
                if (paneGroup != null)
                {
                    var currentDocument = paneGroup.SelectedItem as DocumentView;
                    if (currentDocument != null)
                    {
                        title = currentDocument.Model.Title;
                    }
                }
            }

            // The configuration carries the last executed query and its parameters, so the report
            // reflects the most recent Execute rather than a new query.
            var configuration = new PdfReportViewerConfiguration() {
                Title = title,
                Query = this.lastExecutedQuery,
                QueryParameters = this.lastQueryParameters,
                List = this.CurrentList
            };

            // Filter form and filter object are passed only when a filter form exists; otherwise
            // both stay unset.
            if (this.filterForm != null)
            {
                configuration.FilterForm = this.filterForm.Form;
                configuration.FilterObject = this.filterForm.EntityObject;
            }

            return configuration;
        }

        /// <summary>
        /// Gets the report definition from the specified view.
        /// </summary>
        /// <param name="view">The view.</param>
        private string GetReportDefinition(ResultViewBase view)
        {
            // Stays null when the view is neither kind, or when a file-based view has no file
            // name.
            string reportDefinition = null;

            // Try to read report from database
            var databaseView = view as ReportingServicesViewFromDatabase;
            if (databaseView != null)
            {
                reportDefinition = databaseView.ReportDefinition;
            }

            // Read report from file system
            var localViewConfiguration = view as ReportingServicesViewFromFile;
            if (localViewConfiguration != null && !string.IsNullOrEmpty(localViewConfiguration.FileName))
            {
                try
                {
                    reportDefinition = File.ReadAllText(localViewConfiguration.FileName);
                }
                catch (Exception)
                {
                    // Any read failure reaches the caller as this generic message.
                    throw new Exception("Report definition file could not be read.");
                }
            }

            return reportDefinition;
        }

        /// <summary>
        /// Updates the result views based on the view names.
        /// </summary>
        /// <param name="reportingServicesViewFromDatabaseGuid"></param>
        /// <param name="resultViews">The views.</param>
        /// <param name="selectedIndex">Try restore selected index.</param>
        private void UpdateResultViews(Guid? reportingServicesViewFromDatabaseGuid, List<ReportingServicesViewFromDatabase> resultViews, int? selectedIndex = null)
        {
            // The new views are appended after whatever ResultViews already holds, ordered by
            // SortOrder and then by Name.
            resultViews.OrderBy(v => v.SortOrder).ThenBy(v => v.Name).ToList().ForEach(v => this.ResultViews.Add(v));

            // A given uuid takes priority over selectedIndex; if no view matches that uuid,
            // nothing is switched and selectedIndex is not consulted.
            if (reportingServicesViewFromDatabaseGuid != null)
            {
                var reportingServicesView = this.ResultViews.FirstOrDefault(v => v is ReportingServicesViewFromDatabase &&
                    ((ReportingServicesViewFromDatabase)v).ReportingServicesViewUuid == reportingServicesViewFromDatabaseGuid.Value) as ReportingServicesViewFromDatabase;
                if (reportingServicesView != null)
                {
                    SwitchView(reportingServicesView);
                }
            }
            else
            {
                // A null selectedIndex makes the lifted comparison false, so nothing is switched;
                // an index of 2 with three views switches to the third.
                if (selectedIndex >= 0 && this.ResultViews.Count > selectedIndex.Value)
                {
                    SwitchView(this.ResultViews[selectedIndex.Value]);
                }
            }
        }

        /// <summary>
        /// Builds the list of result views.
        /// </summary>
        /// <param name="loadedResultViews">The loaded result views.</param>
        /// <param name="resultViews">The result views.</param>
        /// <param name="newResultView">The new entity result view.</param>
        private void BuildListOfResultViews(List<ReportingServicesViewFromDatabase> loadedResultViews, List<ReportingServicesViewFromDatabase> resultViews, EntityObject newResultView)
        {
            // A view is created by default; only an APP_IsVisibleExpression that evaluates to
            // false leaves it out.
            bool createResultViewModel = true;

            // Compute expression with context variables
            string hiddenExpression = newResultView.GetMember("APP_IsVisibleExpression") as string;
            if (!String.IsNullOrEmpty(hiddenExpression))
            {
                if (hiddenExpression.StartsWith("="))
                {
                    hiddenExpression = hiddenExpression.Substring(1);
                }

                // If the expression fails, the error is logged and shown, and the view is still
                // created because the flag stays true.
                try
                {
                    createResultViewModel = ExpressionCompiler.CompileEnvironmentExpression<bool>(hiddenExpression, base.DataContextConnection.DataContext.Model, false).Function(null, base.DataContextConnection.DataContext.Environment, null);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }

            if (createResultViewModel)
            {
                var reportDefinition = newResultView.GetMember("APP_ReportDefinition") as byte[];
                var sortOrder = newResultView.GetMember("APP_SortOrder") as decimal?;

                // A record without report bytes produces no view at all.
                if (reportDefinition != null)
                {
                    string resultViewName = (newResultView.GetMember("APP_EntityViewReportInvariantFriendlyName")).ToString();
                    // A name starting with "=" is evaluated as an expression; if that fails, the
                    // raw text, "=" included, is kept as the name.
                    if (resultViewName.StartsWith("="))
                    {
                        try
                        {
                            resultViewName = ExpressionCompiler.CompileEnvironmentExpression<string>(resultViewName.Substring(1), base.DataContextConnection.DataContext.Model, false).Function(null, base.DataContextConnection.DataContext.Environment, null);
                        }
                        catch (Exception ex)
                        {
                            Logger.Write(LogLevel.Error, ex);
                            ErrorDialog.ShowErrorMessage(ex);
                        }
                    }

                    // The stored report definition bytes are decoded as UTF-8 text.
                    string reportDefinitionString = Encoding.UTF8.GetString(reportDefinition, 0, reportDefinition.Length);

                    // Add view to existing view
                    var existingView = loadedResultViews.FirstOrDefault(v => v.ReportingServicesViewUuid == newResultView.ObjectUuid);
                    // An already loaded view with the same uuid is updated and reused, keeping the
                    // same instance, instead of a new one being made. A missing sort order becomes
                    // Int32.MaxValue so the view sorts after all ordered ones; Decimal.ToInt32
                    // truncates toward zero, so 2.7 becomes 2, and throws OverflowException
                    // outside the Int32 range.
                    if (existingView == null)
                    {
                        resultViews.Add(new ReportingServicesViewFromDatabase() { ReportingServicesViewUuid = newResultView.ObjectUuid, Name = resultViewName, ReportDefinition = reportDefinitionString, SortOrder = sortOrder.HasValue ? Decimal.ToInt32(sortOrder.Value) : Int32.MaxValue });
                    }
                    else
                    {
                        existingView.Name = resultViewName;
                        existingView.ReportDefinition = reportDefinitionString;
                        existingView.SortOrder = sortOrder.HasValue ? Decimal.ToInt32(sortOrder.Value) : Int32.MaxValue;
                        resultViews.Add(existingView);
                    }
                }
            }
        }

        /// <summary>
        /// Without grouping, the frozen count is reset to 0 and users may freeze columns with a
        /// visible splitter; with any grouping, one column is frozen, user freezing is disabled and
        /// the splitter is hidden.
        /// </summary>
        private void UpdateFrozenColumnIndicator(RadGridView grid)
        {
            if (grid != null)
            {
                // Show number of frozen columns
                if (grid.GroupCount == 0)
                {
                    grid.FrozenColumnCount = 0;
                    grid.CanUserFreezeColumns = true;
                    grid.FrozenColumnsSplitterVisibility = Visibility.Visible;
                }
                else
                {
                    grid.FrozenColumnCount = 1;
                    grid.CanUserFreezeColumns = false;
                    grid.FrozenColumnsSplitterVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Executes the query as soon as the control is no longer busy.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event args.</param>
        private void ExecuteOnIsBusyChanged(object sender, EventArgs e)
        {
            // Busy changes that still leave the control busy are ignored; once it is idle, the
            // handler unsubscribes itself before calling Execute, so each subscription runs the
            // query only once.
            if (!base.IsBusy)
            {
                base.IsBusyChanged -= this.ExecuteOnIsBusyChanged;
                this.Execute(false, null);
            }
        }
    }
}
