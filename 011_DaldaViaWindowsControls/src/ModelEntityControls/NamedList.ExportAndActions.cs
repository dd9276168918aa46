/*
 * Builds read-only export list definitions, rebuilds group identifiers and display paths, restores
 * scroll position and selection, checks and runs model actions for a list grid, and copies
 * selected rows to the clipboard. Actions flow from a cell or toolbar through the CanExecuteAction
 * overloads, which check the model, the list's declared actions, the action status and the input
 * size. ExecuteAction then publishes an ExecuteActionEvent whose finish and abort callbacks reload
 * data and release the job taken by AddJob. The methods share the grid in listDataGrid, the saved
 * selectedItems and verticalScrollPosition, and the ignoreChanges and showAllRows flags.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Data;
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
    using DaldaVia.UI.Modules.Timesheet.Events;

    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        /// Copies each BoundCell of the source list into a new read-only list and keeps a column
        /// only when its Content resolves to a property or relation of modelEntity. The copied cell
        /// is replaced by a type-specific cell for that member. Columns of other types are dropped
        /// entirely.
        /// </summary>
        private static List CreateExportListDefinition(List list, ModelEntityBase modelEntity, DataContextConnection dataContextConnection)
        {
            List exportList = new List
            {
                AllowDelete = false,
                AllowEdit = false,
                AutoGenerateColumns = false
            };
            foreach (BoundCell cell in from c in list.Columns
                where c is BoundCell
                select (BoundCell) c)
            {
                ModelProperty property;
                ModelEntityBase targetEntity;
                RelationBase relation;
                BoundCell exportCell = new BoundCell {
                    Content = cell.Content
                };
                // A header beginning with "=" is an expression: the text after the "=" is compiled
                // against the model and evaluated once, with the data context environment and a
                // null first argument, so the export header is a fixed string.
                if (!string.IsNullOrEmpty(cell.Header) && cell.Header.StartsWith("="))
                {
                    exportCell.Header = ExpressionCompiler.CompileEnvironmentExpression<string>(cell.Header.Substring(1), dataContextConnection.DataContext.Model, false, null, null).Function(null, dataContextConnection.DataContext.Environment, null);
                }
                else
                {
                    exportCell.Header = cell.Header;
                }
                exportCell.Width = cell.Width;
                exportCell.MinWidth = cell.MinWidth;
                exportCell.MaxWidth = cell.MaxWidth;
                exportCell.Name = cell.Name;
                exportCell.RowSpan = cell.RowSpan;
                exportCell.ColSpan = cell.ColSpan;
                exportCell.Foreground = cell.Foreground;
                exportCell.Background = cell.Background;
                exportCell.DataType = cell.DataType;
                exportCell.AggregateFunction = cell.AggregateFunction;
                exportCell.FilterPath = cell.FilterPath;
                exportCell.FilterOperator = cell.FilterOperator;
                exportCell.DefaultValue = cell.DefaultValue;
                // IsMandatory is stored as its string form in FilterIsMandatory.
                exportCell.FilterIsMandatory = cell.IsMandatory.ToString();
                // Columns whose Content matches no property or relation of modelEntity are left
                // out of the export.
                if (CellTemplateBuilder.FindPropertyOrRelation(modelEntity, exportCell.Content, out targetEntity, out property, out relation))
                {
                    // The derived cell takes the place of the generic copy. A format pattern from
                    // the source cell is carried over only when the source and derived cells are
                    // the same kind and the pattern is not empty.
                    BoundCell specificCell = CellUtils.DeriveSpecificCellType(exportCell, property, relation);
                    if (specificCell is FileCell)
                    {
                        FileCell fileCell = specificCell as FileCell;
                        // For file cells the export shows the file name instead of the file
                        // content.
                        specificCell.Content = fileCell.FileName;
                    }
                    else if ((specificCell is NumericCell) && (cell is NumericCell))
                    {
                        if (!string.IsNullOrEmpty(((NumericCell) cell).NumberFormatPattern))
                        {
                            ((NumericCell) specificCell).NumberFormatPattern = ((NumericCell) cell).NumberFormatPattern;
                        }
                    }
                    else if ((specificCell is DateCell) && (cell is DateCell))
                    {
                        if (!string.IsNullOrEmpty(((DateCell) cell).DateTimeFormatPattern))
                        {
                            ((DateCell) specificCell).DateTimeFormatPattern = ((DateCell) cell).DateTimeFormatPattern;
                        }
                    }
                    exportList.Columns.Add(specificCell);
                }
            }
            // Edit targets are cleared so the export list opens no edit form.
            exportList.EditFormName = string.Empty;
            exportList.EditModelEntityName = string.Empty;
            exportList.EditProperty = string.Empty;
            // The source filter is converted separately instead of being reused as is.
            exportList.Filter = CreateExportFilterFormDefinition(list.Filter, dataContextConnection);
            foreach (Group group in list.Groups)
            {
                // Groups are carried over as they are, so the export keeps the source grouping.
                exportList.Groups.Add(group);
            }
            exportList.ModelEntityName = list.ModelEntityName;
            exportList.Query = list.Query;
            return exportList;
        }
        /// <summary>
        /// Builds a default export list with one column per property of modelEntity, in property
        /// order, headed by its invariant friendly name. It has no filter and uses this control's
        /// current Query.
        /// </summary>
        private List CreateExportListDefinition(ModelEntityBase modelEntity)
        {
            List list = new List {
                AllowDelete = false,
                AllowEdit = false,
                AutoGenerateColumns = false
            };
            foreach (ModelProperty property in modelEntity.Properties)
            {
                BoundCell cell = new BoundCell();
                if (property is FileProperty)
                {
                    // A file property is exported through its file name column, not the property
                    // itself, giving content such as "=Current." followed by that column name.
                    FileProperty fileProperty = property as FileProperty;
                    cell.Content = "=Current." + fileProperty.FileNameColumn;
                }
                else
                {
                    cell.Content = "=Current." + property.Name;
                }
                cell.Header = property.InvariantFriendlyName;
                list.Columns.Add(cell);
            }
            list.EditFormName = string.Empty;
            list.EditModelEntityName = string.Empty;
            list.EditProperty = string.Empty;
            list.Filter = null;
            list.ModelEntityName = modelEntity.Name;
            list.Query = this.Query;
            return list;
        }
        /// <summary>
        /// Builds a string key for a grid group from its own key followed by the keys of its
        /// ancestors, each wrapped in '|', with null keys written as "(null)". groupDescriptorIndex
        /// returns the number of ancestors: 0 for a top-level group and 1 for a group with one
        /// parent.
        /// </summary>
        private static string BuildGroupIdentifier(IGroup group, out int groupDescriptorIndex)
        {
            StringBuilder builder = new StringBuilder();
            if (group.Key != null)
            {
                builder.Append('|');
                builder.Append(group.Key.ToString());
                builder.Append('|');
            }
            else
            {
                builder.Append("(null)");
            }
            groupDescriptorIndex = 0;
            while (group.ParentGroup != null)
            {
                // The loop moves to the parent before it appends, so each ancestor's key follows the
                // group's own. For child key "B" under parent "A" the result is "|B||A|".
                group = group.ParentGroup;
                if (group.Key != null)
                {
                    builder.Append('|');
                    builder.Append(group.Key.ToString());
                    builder.Append('|');
                }
                else
                {
                    builder.Append("(null)");
                }
                groupDescriptorIndex++;
            }
            return builder.ToString();
        }
        /// <summary>
        /// Walks a dotted path through the entity's relations. When every segment is a relation, it
        /// appends the last target's DefaultDisplayPropertyName, so a path naming one relation
        /// becomes "relation.&lt;display property&gt;". The walk stops at the first segment that is
        /// not a relation and returns the path unchanged. Null or empty paths are returned as
        /// given.
        /// </summary>
        private static string GetDisplayMemberPath(ModelEntityBase modelEntity, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string[] segments = path.Split(new char[] { '.' });
            ModelEntityBase targetEntity = modelEntity;
            for (int i = 0; i < segments.Length; i++)
            {
                string segment = segments[i];
                if (!targetEntity.Relations.Contains(segment))
                {
                    break;
                }
                // Only the final segment gets the display property appended; the continue ends the
                // loop because i is then the last index.
                if (i == (segments.Length - 1))
                {
                    path = path + "." + targetEntity.Relations[segment].Target.DefaultDisplayPropertyName;
                    continue;
                }
                targetEntity = targetEntity.Relations[segment].Target;
            }
            return path;
        }
        /// <summary>
        /// Requests a reload only when a grid exists or no List is set, and only once an
        /// AstStatement is present. The reload with showAllRows false is queued on the Dispatcher,
        /// so it runs later on the UI thread instead of within this call.
        /// </summary>
        private void ReloadData()
        {
            if ((this.listDataGrid != null) || (this.List == null))
            {
                if (this.AstStatement != null)
                {
                    base.Dispatcher.BeginInvoke(new Action(delegate {
                        this.ReloadData(false);
                    }), new object[0]);
                }
            }
        }
        private void ScrollToSavedScrollPosition()
        {
            if (this.listDataGrid != null)
            {
                // The vertical offset belongs to the grid's inner scroll viewer, found by its
                // template part name.
                GridViewScrollViewer viewer = (from c in this.listDataGrid.ChildrenOfType<GridViewScrollViewer>()
                    where c.Name == "PART_ItemsScrollViewer"
                    select c).FirstOrDefault<GridViewScrollViewer>();
                if (viewer != null)
                {
                    viewer.ScrollToVerticalOffset(this.verticalScrollPosition);
                }
                // When rows are selected, the selected item is scrolled into view after the offset
                // is restored, so it can move the view away from the saved position.
                if (this.listDataGrid.SelectedItems.Count > 0)
                {
                    this.listDataGrid.ScrollIntoView(this.listDataGrid.SelectedItem);
                }
            }
        }
        /// <summary>
        /// Restores the selection from the saved uuids by matching each grid item through
        /// GetItemUuid. It returns early when there is no saved selection, no grid, no items, or a
        /// null first item.
        /// </summary>
        private void SetSelectedItems()
        {
            if (((this.selectedItems == null) || (this.listDataGrid == null)) || ((this.listDataGrid.Items == null) || (((from i in this.listDataGrid.Items.Cast<IEntityObject>() select i).FirstOrDefault<IEntityObject>() == null))))
            {
                return;
            }
            // The current selection is cleared first, so afterwards only rows whose uuid is in
            // selectedItems are selected.
            this.listDataGrid.SelectedItems.Clear();
            (from i in this.listDataGrid.Items.Cast<IEntityObject>()
                where this.selectedItems.Contains(this.GetItemUuid(i))
                select i).ToList<IEntityObject>().ForEach(i => this.listDataGrid.SelectedItems.Add(i));
        }
        /// <summary>
        /// Checks an action cell for its single row entity, or with an empty input when the cell
        /// has none. isActionCell is true, so the list's action filter and the ShowInLists check
        /// are skipped for cells.
        /// </summary>
        private bool CanExecuteAction(ActionCellParameter actionCellParameter)
        {
            if (!base.DataContextConnection.DataContext.Model.Actions.Contains(actionCellParameter.ActionName))
            {
                return false;
            }
            List<EntityObject> items = new List<EntityObject>();
            if (actionCellParameter.EntityObject != null)
            {
                items.Add(actionCellParameter.EntityObject);
            }
            return this.CanExecuteAction(actionCellParameter.ActionName, items, true);
        }
        private bool CanExecuteAction(string actionName)
        {
            // Toolbar checks use the grid's current selection as input and apply the list-level
            // filters.
            return !string.IsNullOrEmpty(actionName) && this.CanExecuteAction(actionName, this.GetSelectedItems(), false);
        }
        /// <summary>
        /// Rejects the action in this order: missing name, grid, selection, connection or edit
        /// entity; for non-cell use, not listed in a non-empty Actions; unknown to the model;
        /// status not Executable; for non-cell use, hidden from lists; and too few uuids.
        /// </summary>
        private bool CanExecuteAction(string actionName, IEnumerable<EntityObject> items, bool isActionCell)
        {
            ModelAction action;
            if (string.IsNullOrEmpty(actionName) || ((this.listDataGrid == null) || ((this.listDataGrid.SelectedItems == null) || ((base.DataContextConnection == null) || (this.EditModelEntity == null)))))
            {
                return false;
            }
            // An empty Actions collection allows any model action; a non-empty one limits toolbar
            // use to the names it contains.
            if ((!isActionCell && (this.Actions.Count > 0)) && ((from a in this.Actions
                where a.Name == actionName
                select a).FirstOrDefault<ModelAction>() == null))
            {
                return false;
            }
            if (!base.DataContextConnection.DataContext.Model.Actions.TryGetValue(actionName, out action))
            {
                return false;
            }
            ExecutionContext ctxt = new ExecutionContext {
                IDataContext = base.DataContextConnection.DataContext,
                ModelEntity = this.EditModelEntity,
                InputSet = items
            };
            // The list's own action settings are matched by either the full or the non-prefixed
            // action name.
            DaldaVia.Data.DataModel.View.ListAction listAction = (from a in this.InternalList.Actions
                where (a.Name == action.Name) || (a.Name == action.NonPrefixedName)
                select a).FirstOrDefault<DaldaVia.Data.DataModel.View.ListAction>();
            if (action.GetStatus(ctxt) != Status.Executable)
            {
                return false;
            }
            if (!isActionCell && !action.ShowInLists(ctxt.DataContext))
            {
                return false;
            }
            if (!this.HasValidItemUuids(action, items))
            {
                // With too few uuids, the action stays executable only when the list action
                // explicitly sets ReselectEntityObject to false. In that case ExecuteAction passes
                // entity objects instead of uuids.
                return (((listAction != null) && listAction.ReselectEntityObject.HasValue) && !listAction.ReselectEntityObject.Value);
            }
            return true;
        }
        private bool HasValidItemUuids(ModelAction action, IEnumerable<EntityObject> items)
        {
            // SingleOrDefault throws if an action has more than one ModelEntityTypeCondition.
            // Without a condition any input is accepted. With MinimumInputSetSize 1, an input
            // whose rows yield no Guid gives 0 uuids and fails.
            ModelEntityTypeCondition condition = action.Conditions.OfType<ModelEntityTypeCondition>().SingleOrDefault<ModelEntityTypeCondition>();
            return ((condition == null) || (this.GetItemUuids(items).Count >= condition.MinimumInputSetSize));
        }
        /// <summary>
        /// Runs a cell's action on that cell's entity object, with no uuid list and no confirm
        /// override. Unknown action names do nothing.
        /// </summary>
        private void ExecuteAction(ActionCellParameter actionCellParameter)
        {
            if (base.DataContextConnection.DataContext.Model.Actions.Contains(actionCellParameter.ActionName))
            {
                List<EntityObject> items = new List<EntityObject>();
                if (actionCellParameter.EntityObject != null)
                {
                    items.Add(actionCellParameter.EntityObject);
                }
                this.ExecuteAction(base.DataContextConnection.DataContext.Model.Actions[actionCellParameter.ActionName], items, null, null);
            }
        }
        private void ExecuteAction(string actionName)
        {
            try
            {
                // The job taken here is released on both the normal path and the error path below.
                base.AddJob();
                ModelAction action;
                List<Guid> itemUuids = null;
                if (!base.DataContextConnection.DataContext.Model.Actions.TryGetValue(actionName, out action))
                {
                    return;
                }
                // Reselecting is the default and stays on when the list action leaves
                // ReselectEntityObject unset.
                bool reselect = true;
                DaldaVia.Data.DataModel.View.ListAction listAction = (from a in this.InternalList.Actions
                    where (a.Name == action.Name) || (a.Name == action.NonPrefixedName)
                    select a).FirstOrDefault<DaldaVia.Data.DataModel.View.ListAction>();
                if (listAction != null)
                {
                    bool? reselectEntityObject = listAction.ReselectEntityObject;
                    reselect = !reselectEntityObject.HasValue ? true : reselectEntityObject.Value;
                }
                List<EntityObject> items = this.GetSelectedItems();
                // With reselect on, the action receives only the uuids of the selected items;
                // otherwise it receives the selected entity objects themselves.
                if (reselect)
                {
                    itemUuids = this.GetItemUuids(items);
                    this.ExecuteAction(action, null, itemUuids, null);
                }
                else
                {
                    this.ExecuteAction(action, items, null, null);
                }
                base.RemoveJob();
            }
            catch (Exception exception)
            {
                Logger.Write(LogLevel.Error, exception);
                ErrorDialog.ShowErrorMessage(exception);
                base.RemoveJob();
            }
        }
        /// <summary>
        /// Maps items to the uuids an action works on. Items of the edit entity give their
        /// ObjectUuid. Items of another entity give the Guid stored in the list's EditProperty
        /// member, or their ObjectUuid when no EditProperty is set. Empty input gives an empty
        /// list.
        /// </summary>
        private List<Guid> GetItemUuids(IEnumerable<EntityObject> items)
        {
            List<Guid> list;
            // Only the first item's entity name decides which mapping applies to all items.
            if ((items.Count<EntityObject>() > 0) && (this.EditModelEntity.Name != items.First<EntityObject>().ModelEntityName))
            {
                string editProperty = string.Empty;
                if (this.List != null)
                {
                    editProperty = this.List.EditProperty;
                }
                if (string.IsNullOrEmpty(editProperty))
                {
                    return items.Select<EntityObject, Guid>(i => i.ObjectUuid).ToList<Guid>();
                }
                // Members that are not Guid values, including nulls, are dropped, so three rows
                // with one empty member yield two uuids.
                list = (from i in items.Select<EntityObject, object>(i => i.GetMember(editProperty)).OfType<Guid>() select i).ToList<Guid>();
            }
            else
            {
                list = items.Select<EntityObject, Guid>(i => i.ObjectUuid).ToList<Guid>();
            }
            return list;
        }
        /// <summary>
        /// Publishes the action for execution and holds a job until a subscriber calls onFinish or
        /// onAborted, each of which releases it. If building or publishing the event throws, the
        /// catch releases it instead. Exactly one of items or itemUuids is used: a null items list
        /// selects the uuid form.
        /// </summary>
        private void ExecuteAction(ModelAction a, List<EntityObject> items, List<Guid> itemUuids, bool? confirm)
        {
            try
            {
                base.AddJob();
                Action<ActionResult> onFinish = delegate (ActionResult actionResult) {
                    bool reloadData = true;
                    // Any exception stops the reload by default. Validation and scripting errors
                    // show their message and still reload when the result reports success. A
                    // serialized server validation error shows the server message. All other
                    // errors show the full error dialog.
                    if (actionResult.Exception != null)
                    {
                        reloadData = false;
                        ScriptingException exception = actionResult.Exception as ScriptingException;
                        if ((actionResult.Exception is ValidationException) || (exception != null))
                        {
                            if (actionResult.Succeeded())
                            {
                                reloadData = true;
                            }
                            string title = string.Empty;
                            if (exception != null)
                            {
                                title = exception.Title;
                            }
                            ErrorDialog.ShowMessage(title, actionResult.Exception.Message, null);
                        }
                        else if ((actionResult.Exception is JsonDeserializationException) && (((JsonDeserializationException) actionResult.Exception).ServerExceptionType == typeof(ValidationException).FullName))
                        {
                            ErrorDialog.ShowMessage(((JsonDeserializationException) actionResult.Exception).ServerMessage, null);
                        }
                        else
                        {
                            ErrorDialog.ShowErrorMessage(actionResult.Exception);
                        }
                    }
                    if (reloadData)
                    {
                        // ignoreChanges is set just before the action's reload, and the reload
                        // keeps the current showAllRows mode.
                        this.ignoreChanges = true;
                        this.ReloadData(this.showAllRows);
                    }
                    base.RemoveJob();
                };
                Action onAborted = delegate {
                    base.RemoveJob();
                };
                ExecuteActionEventArgs eventArgs = null;
                if (items == null)
                {
                    eventArgs = new ExecuteActionEventArgs(base.DataContextConnection, a, this.EditModelEntity, itemUuids, onFinish, onAborted, false, confirm);
                }
                else
                {
                    eventArgs = new ExecuteActionEventArgs(base.DataContextConnection, a, this.EditModelEntity, items, onFinish, onAborted, false, confirm);
                }
                // Execution itself happens in the event's subscribers, which report back through
                // the two callbacks.
                EventAggregator.Instance.GetEvent<ExecuteActionEvent>().Publish(eventArgs);
            }
            catch (Exception exception)
            {
                Logger.Write(LogLevel.Error, exception);
                ErrorDialog.ShowErrorMessage(exception);
                base.RemoveJob();
            }
        }
        private void listDataGrid_onExecutedCopy(object sender, ExecutedRoutedEventArgs e)
        {
            this.OnCopy();
        }

        private void listDataGrid_onCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is enabled exactly when AllowCopy is true.
            e.CanExecute = this.AllowCopy;
        }

        /// <summary>
        /// Writes the selection as tab-separated text, one line per selected item and one field per
        /// BoundCell of InternalList. Each field is followed by a tab, including the last, so two
        /// values "A" and 5 give "A\t5\t" and then a newline. A null selected item gives an empty
        /// line.
        /// </summary>
        private void OnCopy()
        {
            try
            {
                // The clipboard is cleared before the text is built, so an error during evaluation
                // leaves it empty.
                Clipboard.Clear();
                StringBuilder builder = new StringBuilder();
                foreach (EntityObject selectedItem in this.GetSelectedItems())
                {
                    if (selectedItem != null)
                    {
                        foreach (BoundCell cell in from c in this.InternalList.Columns
                            where c is BoundCell
                            select (BoundCell) c)
                        {
                            object item = null;
                            string content = cell.Content;
                            // Content beginning with "=" is evaluated against the row; any other
                            // content is copied literally for every row.
                            if (content.StartsWith("="))
                            {
                                item = selectedItem.Evaluate<object>(content.Substring(1), base.DataContextConnection.DataContext.Environment, null);
                            }
                            else
                            {
                                item = content;
                            }
                            EntityObject related = item as EntityObject;
                            if (related != null)
                            {
                                // A related entity is copied as its default display property
                                // instead of its ToString form.
                                item = related.GetMember(related.Entity.DefaultDisplayPropertyName);
                            }
                            if (item != null)
                            {
                                builder.Append(item.ToString());
                            }
                            builder.Append("\t");
                        }
                    }
                    builder.AppendLine();
                }
                Clipboard.SetText(builder.ToString());
            }
            catch (Exception exception)
            {
                // Copy errors are shown to the user and logged; they are not rethrown.
                ErrorDialog.ShowErrorMessage(exception);
                Logger.Write(LogLevel.Error, exception);
            }
        }
    }
}
