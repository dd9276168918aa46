/*
 * Reloads the rows of a NamedList from its query and keeps the grid's view state across the
 * reload. ReloadDataClosure.RefreshGridData first rewrites the list configuration XML, turning
 * Edit and Delete commands into root attributes. It then starts a connectable query from Select
 * and routes the items, on the dispatcher, into one of four context objects, chosen by whether a
 * grid exists and which column it is sorted by. The grid contexts buffer the items, sort them in
 * memory when a sort column is active, hand them to UpdateItems and restore selection, grouping
 * and scroll position. The job counter raised by AddJob is lowered by RemoveJob on completion, on
 * error or on early exit, and failures are reported as text in ExecutionError. GridEventsClosure
 * holds grid event handlers that apply the list's stored sort, bind row backgrounds, restore
 * scroll and first-row selection, guard column reordering and re-expand groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Xml;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Tracing;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using System.Reactive.Linq;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
	/// Represents a ApplicationPart that provides a named list of ModelEntities.
    /// </summary>
    [TemplatePart(Name = "PART_ListContainer", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_FilterForm", Type = typeof(FilterForm))]
    public partial class NamedList : ApplicationPart, ITracingContextProvider{
        private sealed partial class ReloadDataClosure
        {
            /// <summary>
            /// Chooses how to reload. With a query statement and no pending error, it loads through
            /// Select into the grid, or loads directly when no grid exists yet. Otherwise it falls
            /// back to Execute when the list has script source. Any exception thrown during these
            /// steps, including ones rethrown by the inner catch blocks, is stored as text in
            /// ExecutionError rather than reaching the caller.
            /// </summary>
            internal void RefreshGridData()
            {
                try
                {
                    if (!string.IsNullOrEmpty(this.namedList.ListConfiguration))
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        // A null resolver means the document does not fetch external entities or
                        // DTDs while loading the configuration.
                        xmlDocument.XmlResolver = null;
                        xmlDocument.LoadXml(NamedList.EncodeListConfiguration(this.namedList.ListConfiguration));
                        XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(xmlDocument.NameTable);
                        // The tc prefix must map to the namespace used in the list configuration
                        // XAML; otherwise SelectNodes finds no commands and the rewrite below is
                        // skipped.
                        xmlNamespaceManager.AddNamespace("tc", "clr-namespace:DaldaVia.Windows.Controls.Configuration;assembly=DaldaVia.Windows.Controls");
                        XmlNodeList xmlNodeList = xmlDocument.SelectNodes("//tc:Command", xmlNamespaceManager);
                        // The configuration is rewritten and List is re-parsed only when commands
                        // are present. Once List.Commands has been removed and written back, later
                        // reloads find no commands under it and keep the existing List.
                        if (xmlNodeList.Count > 0)
                        {
                            foreach (XmlNode commandNode in xmlNodeList)
                            {
                                // A Command node without a CommandName attribute makes this
                                // indexer return null and throws, which the outer catch records in
                                // ExecutionError. For a configuration with Edit and Delete
                                // commands, the root gets AllowEdit="True" and AllowDelete="True".
                                // A repeated Edit only replaces the same attribute, because
                                // XmlAttributeCollection.Append removes an existing attribute of
                                // that name first.
                                if (commandNode.Attributes["CommandName"].InnerText == "Edit")
                                {
                                    XmlAttribute allowEditAttribute = xmlDocument.CreateAttribute("AllowEdit");
                                    allowEditAttribute.Value = "True";
                                    xmlDocument.FirstChild.Attributes.Append(allowEditAttribute);
                                }
                                if (commandNode.Attributes["CommandName"].InnerText == "Delete")
                                {
                                    XmlAttribute allowDeleteAttribute = xmlDocument.CreateAttribute("AllowDelete");
                                    allowDeleteAttribute.Value = "True";
                                    xmlDocument.FirstChild.Attributes.Append(allowDeleteAttribute);
                                }
                            }
                            // If no List.Commands element exists, the attributes added above live
                            // only in this XmlDocument. ListConfiguration is then not rewritten,
                            // and the List below is parsed from the unchanged text.
                            XmlNode commandsNode = xmlDocument.SelectSingleNode("//tc:List.Commands", xmlNamespaceManager);
                            if (commandsNode != null)
                            {
                                commandsNode.ParentNode.RemoveChild(commandsNode);
                                // Writes the rewritten XML back with a line break after every '>'.
                                // The stored configuration no longer contains the command block
                                // and carries the Allow attributes instead.
                                this.namedList.ListConfiguration = xmlDocument.InnerXml.Replace(">", ">\r\n");
                            }

                            // The parse result is cast to List, so the configuration root must
                            // produce a List; any other root type throws InvalidCastException into
                            // the outer catch.
                            this.namedList.List = (List)XamlReader.Parse(NamedList.EncodeListConfiguration(this.namedList.ListConfiguration));
                        }
                    }

                    if (this.namedList.AstStatement != null && string.IsNullOrEmpty(this.namedList.ExecutionError))
                    {
                        if (this.namedList.listDataGrid != null)
                        {
                            // Captures the sort column before new data arrives. Only the first
                            // sorted column in column order is honoured, because the loop breaks
                            // on the first match. When no column is sorted, the state stays None
                            // and the unsorted GridLoadContext path is taken.
                            NamedList.SortingContext sorting = new NamedList.SortingContext();
                            sorting.owner = this;
                            sorting.sortingColumn = null;
                            sorting.sortingState = Telerik.Windows.Controls.SortingState.None;
                            foreach (Telerik.Windows.Controls.GridViewColumn column in this.namedList.listDataGrid.Columns)
                            {
                                if (column.SortingState != Telerik.Windows.Controls.SortingState.None)
                                {
                                    sorting.sortingColumn = (column as GridViewBoundColumnBase);
                                    sorting.sortingState = column.SortingState;
                                    break;
                                }
                            }

                            // The job counter raised here must be lowered exactly once: by the
                            // context's OnCompleted, by an error handler, by the null-observable
                            // exit below, or by the catch block.
                            this.namedList.AddJob();
                            try
                            {
                                var observable = this.namedList.Select(this.showAll,
                                    this.changedEntityObject == null
                                        ? (Guid?)null
                                        : this.changedEntityObject.ObjectUuid);
                                if (observable != null)
                                {
                                    // On the sorted paths, items are buffered in eos and ordered
                                    // only in OnCompleted, so the whole result is sorted in memory
                                    // once the query has finished.
                                    if (sorting.sortingState == Telerik.Windows.Controls.SortingState.Ascending &&
                                        sorting.sortingColumn != null)
                                    {
                                        NamedList.AscendingSortContext ascending = new NamedList.AscendingSortContext();
                                        ascending.sorting = sorting;
                                        ascending.eos = new List<EntityObject>();
                                        // ObserveOnDispatcher delivers AddItem, the error handler
                                        // and OnCompleted on the dispatcher thread, so the
                                        // contexts can touch the grid and collections directly. Rx
                                        // calls either the error handler or OnCompleted, not both,
                                        // which keeps RemoveJob to one call per subscription.
                                        observable.ObserveOnDispatcher().Subscribe(ascending.AddItem, this.OnAscendingSortError, ascending.OnCompleted);
                                    }
                                    else if (sorting.sortingState ==
                                             Telerik.Windows.Controls.SortingState.Descending &&
                                             sorting.sortingColumn != null)
                                    {
                                        NamedList.DescendingSortContext descending = new NamedList.DescendingSortContext();
                                        descending.sorting = sorting;
                                        descending.eos = new List<EntityObject>();
                                        observable.ObserveOnDispatcher().Subscribe(descending.AddItem, this.OnDescendingSortError, descending.OnCompleted);
                                    }
                                    else
                                    {
                                        NamedList.GridLoadContext gridLoad = new NamedList.GridLoadContext();
                                        gridLoad.sorting = sorting;
                                        gridLoad.targetCollection = new ObservableCollection<EntityObject>();
                                        observable.ObserveOnDispatcher().Subscribe(gridLoad.AddItem, this.OnUnsortedError, gridLoad.OnCompleted);
                                    }

                                    // Connect starts the shared query only after the subscription
                                    // above is in place, so no item is emitted before a context is
                                    // listening.
                                    observable.Connect();
                                    return;
                                }

                                // A null observable means nothing will call back, so the job is
                                // released here instead.
                                this.namedList.RemoveJob();
                                return;
                            }
                            catch (Exception ex)
                            {
                                this.namedList.RemoveJob();
                                
                                throw ex;
                            }
                        }

                        // Reached when no grid exists yet. Items go straight to UpdateItems,
                        // without sorting or restoring selection, grouping or scroll position.
                        this.namedList.AddJob();
                        try
                        {
                            NamedList.DirectLoadContext directLoad = new NamedList.DirectLoadContext();
                            directLoad.owner = this;
                            directLoad.targetCollection = new ObservableCollection<EntityObject>();
                            var observable = this.namedList.Select(this.showAll,
                                this.changedEntityObject == null ? (Guid?)null : this.changedEntityObject.ObjectUuid);
                            // When Select returns null and has recorded an ExecutionError, there
                            // is nothing to subscribe to, and the job is released immediately.
                            if (observable == null && !string.IsNullOrEmpty(this.namedList.ExecutionError))
                            {
                                this.namedList.RemoveJob();
                            }
                            else
                            {
                                observable.ObserveOnDispatcher().Subscribe(directLoad.AddItem, this.OnSelectError, directLoad.OnCompleted);
                                observable.Connect();
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            this.namedList.RemoveJob();
                            throw ex;
                        }
                    }
                    else if (this.namedList.InternalList != null &&
                             !string.IsNullOrEmpty(this.namedList.InternalList.ScriptSource))
                    {
                        // Fallback when no query statement exists or an earlier error is pending.
                        // The list is rebuilt from its script source through Execute, using the
                        // control's own showAllRows field rather than this closure's showAll.
                        this.namedList.Execute(this.namedList.showAllRows, this.changedEntityObject);
                    }
                }
                catch (Exception ex)
                {
                    this.namedList.ExecutionError = ex.ToString();
                }
            }

            /// <summary>
            /// The four error handlers do the same thing for their own subscription: they record
            /// the full exception text and release the job raised before Select.
            /// </summary>
            internal void OnAscendingSortError(Exception ex)
            {
                this.namedList.ExecutionError = ex.ToString();
                this.namedList.RemoveJob();
            }

            internal void OnDescendingSortError(Exception ex)
            {
                this.namedList.ExecutionError = ex.ToString();
                this.namedList.RemoveJob();
            }

            internal void OnUnsortedError(Exception ex)
            {
                this.namedList.ExecutionError = ex.ToString();
                this.namedList.RemoveJob();
            }

            internal void OnSelectError(Exception ex)
            {
                this.namedList.ExecutionError = ex.ToString();
                this.namedList.RemoveJob();
            }

            /// <summary>
            /// Reloads only when the dialog closed with DialogResult true. A cancelled dialog
            /// (false) or one closed without a result (null) leaves the list as it is.
            /// </summary>
            internal void OnDialogClosed(object sender, WindowClosedEventArgs e)
            {
                if (e.DialogResult.HasValue)
                {
                    if (e.DialogResult.Value)
                    {
                        this.reload();
                    }
                }
            }
        }

        /// <summary>
        /// Holds the sort column and direction captured before a reload, plus selector delegates
        /// that are created on first use and reused for the rest of that reload. A new instance is
        /// made on every RefreshGridData call, so nothing is cached across reloads.
        /// </summary>
        private sealed class SortingContext
        {
            public GridViewBoundColumnBase sortingColumn;

            public Telerik.Windows.Controls.SortingState sortingState;

            public NamedList.ReloadDataClosure owner;

            public Func<EntityObject, object> ascendingExpressionSelector;

            public Func<EntityObject, object> ascendingMemberSelector;

            public Func<EntityObject, object> descendingExpressionSelector;

            public Func<EntityObject, object> descendingMemberSelector;

            /// <summary>
            /// A SortMemberPath starting with '=' is an expression. The leading '=' is stripped and
            /// the rest is evaluated for each item in the data context's environment; for example,
            /// '=Price*Quantity' evaluates 'Price*Quantity'.
            /// </summary>
            internal object EvaluateAscending(EntityObject eo)
            {
                return eo.Evaluate<object>(this.sortingColumn.SortMemberPath.Substring(1), this.owner.namedList.DataContextConnection.DataContext.Environment, null);
            }

            /// <summary>
            /// A plain path without '=' is read as a member of the entity, using the full
            /// SortMemberPath.
            /// </summary>
            internal object GetMemberAscending(EntityObject eo)
            {
                return eo.GetMember(this.sortingColumn.SortMemberPath);
            }

            internal object EvaluateDescending(EntityObject eo)
            {
                return eo.Evaluate<object>(this.sortingColumn.SortMemberPath.Substring(1), this.owner.namedList.DataContextConnection.DataContext.Environment, null);
            }

            internal object GetMemberDescending(EntityObject eo)
            {
                return eo.GetMember(this.sortingColumn.SortMemberPath);
            }
        }

        /// <summary>
        /// Buffers every item until the query completes, then orders the items ascending by the
        /// captured column and rebuilds the grid.
        /// </summary>
        private sealed class AscendingSortContext
        {
            public List<EntityObject> eos;

            public NamedList.SortingContext sorting;

            internal void AddItem(EntityObject t)
            {
                this.eos.Add(t);
            }

            internal void OnCompleted()
            {
                try
                {
                    // Grid state is saved before the items are replaced, so the calls after
                    // UpdateItems can restore grouping, expanded groups and scroll position.
                    this.sorting.owner.namedList.SaveGridState();
                    EntityObject[] sorted;
                    if (this.sorting.sortingColumn.SortMemberPath.StartsWith("="))
                    {
                        if (this.sorting.ascendingExpressionSelector == null)
                        {
                            this.sorting.ascendingExpressionSelector = this.sorting.EvaluateAscending;
                        }

                        // OrderBy with object keys uses the default comparer, so the sort keys
                        // must be comparable with each other. Mixed or non-comparable values throw
                        // when ToArray runs; the error ends up in ExecutionError and the grid is
                        // left unchanged.
                        sorted = this.eos.OrderBy(this.sorting.ascendingExpressionSelector).ToArray();
                    }
                    else
                    {
                        if (this.sorting.ascendingMemberSelector == null)
                        {
                            this.sorting.ascendingMemberSelector = this.sorting.GetMemberAscending;
                        }

                        sorted = this.eos.OrderBy(this.sorting.ascendingMemberSelector).ToArray();
                    }

                    // CurrentItem is cleared before the items are replaced, and the captured
                    // SortingState is re-applied to the column, so the header indicator matches
                    // the order computed here.
                    this.sorting.owner.namedList.listDataGrid.CurrentItem = null;
                    this.sorting.sortingColumn.SortingState = this.sorting.sortingState;
                    this.sorting.owner.namedList.UpdateItems(this.sorting.owner.changedEntityObject, sorted, this.sorting.sortingState, this.sorting.sortingColumn);
                    this.sorting.owner.namedList.SetSelectedItems();
                    this.sorting.owner.namedList.LoadGroupDescriptorsFromSavedState();
                    this.sorting.owner.namedList.ExpandGroupsAccordingToGroupState();
                    this.sorting.owner.namedList.ScrollToSavedScrollPosition();
                }
                catch (Exception ex)
                {
                    this.sorting.owner.namedList.ExecutionError = ex.ToString();
                }
                // RemoveJob sits outside the try, so the job is released even when sorting or
                // restoring grid state fails.
                this.sorting.owner.namedList.RemoveJob();
            }
        }

        /// <summary>
        /// Mirror of AscendingSortContext that uses OrderByDescending. The two differ only in sort
        /// direction and in which cached selectors they fill.
        /// </summary>
        private sealed class DescendingSortContext
        {
            public List<EntityObject> eos;

            public NamedList.SortingContext sorting;

            internal void AddItem(EntityObject t)
            {
                this.eos.Add(t);
            }

            internal void OnCompleted()
            {
                try
                {
                    this.sorting.owner.namedList.SaveGridState();
                    EntityObject[] sorted;
                    if (this.sorting.sortingColumn.SortMemberPath.StartsWith("="))
                    {
                        if (this.sorting.descendingExpressionSelector == null)
                        {
                            this.sorting.descendingExpressionSelector = this.sorting.EvaluateDescending;
                        }

                        sorted = this.eos.OrderByDescending(this.sorting.descendingExpressionSelector).ToArray();
                    }
                    else
                    {
                        if (this.sorting.descendingMemberSelector == null)
                        {
                            this.sorting.descendingMemberSelector = this.sorting.GetMemberDescending;
                        }

                        sorted = this.eos.OrderByDescending(this.sorting.descendingMemberSelector).ToArray();
                    }

                    this.sorting.owner.namedList.listDataGrid.CurrentItem = null;
                    this.sorting.sortingColumn.SortingState = this.sorting.sortingState;
                    this.sorting.owner.namedList.UpdateItems(this.sorting.owner.changedEntityObject, sorted, this.sorting.sortingState, this.sorting.sortingColumn);
                    this.sorting.owner.namedList.SetSelectedItems();
                    this.sorting.owner.namedList.LoadGroupDescriptorsFromSavedState();
                    this.sorting.owner.namedList.ExpandGroupsAccordingToGroupState();
                    this.sorting.owner.namedList.ScrollToSavedScrollPosition();
                }
                catch (Exception ex)
                {
                    this.sorting.owner.namedList.ExecutionError = ex.ToString();
                }
                this.sorting.owner.namedList.RemoveJob();
            }
        }

        /// <summary>
        /// Used when the grid has no sorted column. Items are collected in arrival order and passed
        /// to UpdateItems with no sort state or column.
        /// </summary>
        private sealed class GridLoadContext
        {
            public ObservableCollection<EntityObject> targetCollection;

            public NamedList.SortingContext sorting;

            internal void AddItem(EntityObject t)
            {
                this.targetCollection.Add(t);
            }

            internal void OnCompleted()
            {
                try
                {
                    this.sorting.owner.namedList.SaveGridState();
                    this.sorting.owner.namedList.listDataGrid.CurrentItem = null;
                    this.sorting.owner.namedList.listDataGrid.ItemsSource = null;
                    this.sorting.owner.namedList.UpdateItems(this.sorting.owner.changedEntityObject, this.targetCollection, null, null);
                    this.sorting.owner.namedList.SetSelectedItems();
                    this.sorting.owner.namedList.LoadGroupDescriptorsFromSavedState();
                    this.sorting.owner.namedList.ExpandGroupsAccordingToGroupState();
                    this.sorting.owner.namedList.ScrollToSavedScrollPosition();
                }
                catch (Exception ex)
                {
                    this.sorting.owner.namedList.ExecutionError = ex.ToString();
                }
                this.sorting.owner.namedList.RemoveJob();
            }
        }

        /// <summary>
        /// Used when there is no grid. It only fills a new collection and hands it to UpdateItems,
        /// without the save-and-restore steps of the grid contexts.
        /// </summary>
        private sealed class DirectLoadContext
        {
            public ObservableCollection<EntityObject> targetCollection;

            public NamedList.ReloadDataClosure owner;

            internal void AddItem(EntityObject t)
            {
                this.targetCollection.Add(t);
            }

            internal void OnCompleted()
            {
                this.owner.namedList.UpdateItems(this.owner.changedEntityObject, this.targetCollection, null, null);
                this.owner.namedList.RemoveJob();
            }
        }

        private sealed partial class GridEventsClosure
        {
            public NamedList namedList;

            public GridViewBoundColumnBase sortingColumn;

            public Func<DynamicObject, object> descendingExpressionSelector;

            public Func<DynamicObject, object> descendingMemberSelector;

            public Func<DynamicObject, object> ascendingExpressionSelector;

            public Func<DynamicObject, object> ascendingMemberSelector;

            /// <summary>
            /// Applies the list's stored SortExpression once the grid has loaded, replacing
            /// ItemsSource with a sorted List copy. Descending order is used only when
            /// SortDirection is set to Descending; no direction, or any other value, sorts
            /// ascending. Nothing happens if there is no sort expression or if ItemsSource is not a
            /// sequence of DynamicObject.
            /// </summary>
            internal void SortItemsOnLoaded(object sender, RoutedEventArgs e)
            {
                if (!string.IsNullOrEmpty(this.namedList.InternalList.SortExpression))
                {
                    var enumerable = this.namedList.listDataGrid.ItemsSource as IEnumerable<DynamicObject>;
                    if (enumerable != null)
                    {
                        var sortDirection = this.namedList.InternalList.SortDirection;
                        if (sortDirection.HasValue)
                        {
                            sortDirection = this.namedList.InternalList.SortDirection;
                            if (sortDirection == DaldaVia.Data.DataModel.View.SortDirection.Descending)
                            {
                                // Expressions starting with '=' are evaluated on each item cast to
                                // EntityObject, so an item of another DynamicObject type throws
                                // InvalidCastException. Other expressions are read through
                                // NamedList.GetMember.
                                if (this.namedList.InternalList.SortExpression.StartsWith("="))
                                {
                                    this.namedList.listDataGrid.ItemsSource = enumerable.OrderByDescending(new Func<DynamicObject, object>(this.EvaluateSortExpressionDescending)).ToList<DynamicObject>();
                                }
                                else
                                {
                                    this.namedList.listDataGrid.ItemsSource = enumerable.OrderByDescending(new Func<DynamicObject, object>(this.GetSortMemberDescending)).ToList<DynamicObject>();
                                }
                                return;
                            }
                        }
                        if (this.namedList.InternalList.SortExpression.StartsWith("="))
                        {
                            this.namedList.listDataGrid.ItemsSource = enumerable.OrderBy(new Func<DynamicObject, object>(this.EvaluateSortExpressionAscending)).ToList<DynamicObject>();
                        }
                        else
                        {
                            this.namedList.listDataGrid.ItemsSource = enumerable.OrderBy(new Func<DynamicObject, object>(this.GetSortMemberAscending)).ToList<DynamicObject>();
                        }
                    }
                }
            }

            internal object EvaluateSortExpressionDescending(DynamicObject eo)
            {
                return ((EntityObject)eo).Evaluate<object>(this.namedList.InternalList.SortExpression.Substring(1), this.namedList.DataContextConnection.DataContext.Environment, null);
            }

            internal object GetSortMemberDescending(DynamicObject eo)
            {
                return this.namedList.GetMember(eo, this.namedList.InternalList.SortExpression);
            }

            internal object EvaluateSortExpressionAscending(DynamicObject eo)
            {
                return ((EntityObject)eo).Evaluate<object>(this.namedList.InternalList.SortExpression.Substring(1), this.namedList.DataContextConnection.DataContext.Environment, null);
            }

            internal object GetSortMemberAscending(DynamicObject eo)
            {
                return this.namedList.GetMember(eo, this.namedList.InternalList.SortExpression);
            }

            /// <summary>
            /// Gives each loaded row's Background the control's shared binding when one is set;
            /// otherwise rows keep their template background.
            /// </summary>
            internal void OnRowLoaded(object sender, RowLoadedEventArgs e)
            {
                if (this.namedList.rowBackgroundBinding != null)
                {
                    e.Row.SetBinding(Control.BackgroundProperty, this.namedList.rowBackgroundBinding);
                }
            }

            /// <summary>
            /// After data loads, restores the saved vertical offset on the grid's
            /// PART_ItemsScrollViewer if that part is found. It also selects the first item when
            /// nothing is selected: a reload of 10 rows with no selection ends with row 0 selected.
            /// </summary>
            internal void OnDataLoaded(object sender, EventArgs e)
            {
                var radGridView = (RadGridView)sender;
                
                GridViewScrollViewer itemsScrollViewerPart = this.namedList.listDataGrid.ChildrenOfType<GridViewScrollViewer>().FirstOrDefault((GridViewScrollViewer c) => c.Name == "PART_ItemsScrollViewer");
                if (itemsScrollViewerPart != null)
                {
                    itemsScrollViewerPart.ScrollToVerticalOffset(this.namedList.verticalScrollPosition);
                }
                if (radGridView.Items.Count > 0 && radGridView.SelectedItems.Count == 0)
                {
                    radGridView.SelectedItems.Add(radGridView.Items[0]);
                }
            }

            /// <summary>
            /// Keeps a column with aggregate functions out of the first display position. Moving
            /// such a column to index 0 is cancelled. Moving the current first column away is also
            /// cancelled when the column at index 1, which would take its place, has aggregates.
            /// </summary>
            internal void OnColumnReordering(object sender, ColumnReorderingEventArgs e)
            {
                if (e.NewDisplayIndex == 0 && e.Column.AggregateFunctions.Count > 0)
                {
                    e.Cancel = true;
                    return;
                }
                if (e.Column.DisplayIndex == 0)
                {
                    var radGridView = (RadGridView)sender;
                    if (radGridView.Columns.Count > 1 && radGridView.ColumnFromDisplayIndex(1).AggregateFunctions.Count > 0)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // Mirrors the accepted move in CurrentList.Columns by removing and then inserting;
                // with columns [A,B,C], moving C from 2 to 0 gives [C,A,B]. The bounds check skips
                // the update when the list holds no column at the grid's display index.
                int displayIndex = e.Column.DisplayIndex;
                if (this.namedList.CurrentList.Columns.Count > displayIndex)
                {
                    var cell = this.namedList.CurrentList.Columns[displayIndex];
                    this.namedList.CurrentList.Columns.RemoveAt(displayIndex);
                    this.namedList.CurrentList.Columns.Insert(e.NewDisplayIndex, cell);
                }
            }

            /// <summary>
            /// After grouping changes, refreshes the frozen-column indicator and re-applies the
            /// saved expanded state of the groups.
            /// </summary>
            internal void OnGrouped(object sender, GridViewGroupedEventArgs e)
            {
                var radGridView = sender as RadGridView;
                this.namedList.UpdateFrozenColumnIndicator(radGridView);
                this.namedList.ExpandGroupsAccordingToGroupState();
            }
        }
    }
}
