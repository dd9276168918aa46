/*
 * Builds the Telerik grid columns of the named list from its cell definitions, restores grouping,
 * applies each group's expanded or collapsed state, saves and deletes report views stored in the
 * APP_EntityViewReport entity, and works out ModelEntity and EditModelEntity. BuildDataGrid fills
 * listDataGrid and ends by calling one of two group loaders. On first load, grouping comes from
 * InternalList.Groups; later, it comes from groupColumnState. Both loaders create descriptors
 * through AddGroupDescriptor and find columns by GroupMemberPath, so columns must exist first.
 * groupState holds each group's expanded flag, keyed by BuildGroupIdentifier, and
 * ExpandGroupsAccordingToGroupState reads it after a data refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;
using ICSharpCode.AvalonEdit.Highlighting;
using Microsoft.Reporting.WebForms;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Tracing;
using DaldaVia.UI.Modules.Timesheet.Events;
using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;
using DaldaVia.Windows.Controls.Properties;
using DaldaVia.Windows.Controls.Reporting;
using Group = DaldaVia.Data.DataModel.View.Group;
using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;
using AggregateFunction = Telerik.Windows.Data.AggregateFunction;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	public partial class NamedList : ApplicationPart, ITracingContextProvider
	{
        #region Private methods
        
        /// <summary>
        /// Saves the view in the database.
        /// </summary>
        private void SaveViewInDatabase(ReportingServicesViewFromFile view)
        {
            // Does nothing when no view is given or when the data model has no
            // APP_EntityViewReport entity.
            if (view != null && DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"))
            {
                // Finds the EntityView row whose SYS_EntityViewName matches the name of the model
                // entity view registered under this list's ListName.
                var entityView = DataContextConnection.DataContext.SelectSingle("From E In EntityView Where E.SYS_EntityViewName = @EntityViewName Select E", new List<QueryParameter> { new QueryParameter("@EntityViewName", DataContextConnection.DataContext.Model.EntityViews[this.ListName].Name) });

                var entityReport = DataContextConnection.DataContext.Model.Entities["APP_EntityViewReport"].CreateEntityObject<EntityObject>();
                // Removes every ".rdl" occurrence, so "Sales.rdl" becomes the friendly name
                // "Sales".
                string reportName = view.Name.Replace(".rdl", string.Empty);
                entityReport.SetMember("APP_EntityViewReportInvariantFriendlyName", reportName);
                entityReport.SetMember("APP_EntityView", entityView);
                // Stores the report definition as the raw bytes of the file as it is on disk at
                // this moment.
                entityReport.SetMember("APP_ReportDefinition", File.ReadAllBytes(view.FileName));

                // The new report is shown as a modal form. The file-based view is replaced by the
                // database view only when the user answers Ok; otherwise the file view stays in
                // ResultViews and the unsaved entity object is not used again here.
                var showFormEventArgs = new ShowFormEventArgs(entityReport, DataContextConnection, (response, windowPreviewClosedEventArgs) =>
                {
                    if (response == ShowFormEventResponse.Ok)
                    {
                        this.ResultViews.Remove(view);
                        this.UpdateCustomReportViews(entityReport.ObjectUuid);
                    }
                }, ShowFormFlags.ShowDialog);
                EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(showFormEventArgs);
            }
        }

        /// <summary>
        /// Deletes the view from database.
        /// </summary>
        private void DeleteViewFromDatabase(ResultViewBase view)
        {
            var reportingServicesViewFromDatabase = view as ReportingServicesViewFromDatabase;
            // Only views loaded from the database can be deleted here; any other view type is
            // ignored without a message.
            if (reportingServicesViewFromDatabase != null && DataContextConnection.DataContext.Model.Entities.Contains("APP_EntityViewReport"))
            {
                RadWindow.Confirm(Properties.Resources.NamedList_RemoveReportingServicesView, ((_, args) =>
                {
                    // DialogResult is a nullable bool, so closing the confirm window without
                    // choosing also leaves the report untouched.
                    if (args.DialogResult == true)
                    {
                        // The view's Identifier is turned into an XPath and resolved to the single
                        // report entity it names.
                        var xpath = XPath.GetPath(reportingServicesViewFromDatabase.Identifier);
                        var report = DataContextConnection.DataContext.ExecuteSoloXPath<EntityObject>(xpath);
                        report.Delete();
                        if (DataContextConnection.DataContext.HasPendingChanges)
                        {
                            DataContextConnection.DataContext.SubmitChanges();
                        }

                        // The view leaves ResultViews only after the delete has been submitted, so
                        // an exception from SubmitChanges leaves it listed.
                        ResultViews.Remove(reportingServicesViewFromDatabase);
                    }
                }));
            }
        }

        /// <summary>
        /// Recreates all grid columns from InternalList.Columns. With addColumnsToGrid false, the
        /// columns are still cleared and each cell template is still built, but nothing is added to
        /// the grid. Requires InternalList, DataContextConnection and ModelEntity; otherwise the
        /// grid is left as it was.
        /// </summary>
        private void BuildDataGrid(bool addColumnsToGrid)
        {
            if (InternalList != null && this.DataContextConnection != null && ModelEntity != null)
            {
                int colIndex = 0;
                this.listDataGrid.Columns.Clear();

                foreach (Cell cellDefinition in InternalList.Columns)
                {
                    bool isColumnSortable = false;
                    string path = null;
                    string sortExpression = null;

                    // The sort expression comes from a bound cell's Content or a data bar's Value.
                    // Other cell kinds have none and can become sortable only through the FileCell
                    // branch below.
                    if (cellDefinition is BoundCell)
                    {
                        sortExpression = ((BoundCell)cellDefinition).Content;
                    }

                    if (cellDefinition is DataBarCell)
                    {
                        sortExpression = ((DataBarCell)cellDefinition).Value;
                    }

                    // Further type checks use builder.Cell, not cellDefinition, because the
                    // builder decides the concrete cell kind.
                    var builder = CellTemplateBuilder.Create(cellDefinition, ModelEntity, this.DataContextConnection?.DataContext, true, true, this.DataContextConnection?.Name);
                    builder.DoNotUseUpdateSourceTriggerPropertyChanged = true;

                    // The regex asks that the expression end in "=Current." followed by word
                    // characters and dots. For example, "=Current.Customer.Name" becomes the
                    // display path of "Customer.Name" on ModelEntity. Binary cells and byte[]
                    // columns are never sortable.
                    if (!string.IsNullOrEmpty(sortExpression) && Regex.IsMatch(sortExpression, @"(=Current\.([\w.])+)\z") && !(builder.Cell is BinaryCell) && cellDefinition.DataType != typeof(byte[]))
                    {
                        path = GetDisplayMemberPath(ModelEntity, sortExpression.Replace("=Current.", string.Empty));
                        isColumnSortable = true;
                    }
                    else if (builder.Cell is FileCell)
                    {
                        var fileCell = builder.Cell as FileCell;
                        // A file cell is sortable by its FileName expression. That path is used as
                        // written, without going through GetDisplayMemberPath.
                        if (Regex.IsMatch(fileCell.FileName, @"(=Current\.([\w.])+)\z"))
                        {
                            path = fileCell.FileName.Replace("=Current.", string.Empty);
                            isColumnSortable = true;
                        }
                    }

                    // Columns are visible by default. A bool is used as is, and a string starting
                    // with "=" is evaluated as an environment expression. Any other string goes to
                    // bool.TryParse, which yields false on failure, so a value such as "yes" hides
                    // the column.
                    bool isColumnVisible = true;
                    if (cellDefinition.IsColumnVisible != null)
                    {
                        if (cellDefinition.IsColumnVisible is bool)
                        {
                            isColumnVisible = (bool)cellDefinition.IsColumnVisible;
                        }
                        else
                        {
                            string isColumnVisibleAsString = cellDefinition.IsColumnVisible.ToString();
                            if (isColumnVisibleAsString.StartsWith("="))
                            {
                                isColumnVisible = ExpressionCompiler
                                    .CompileEnvironmentExpression<bool>(isColumnVisibleAsString.Substring(1), DataContextConnection.DataContext.Model)
                                    .Function(null, DataContextConnection.DataContext.Environment, null);
                            }
                            else
                            {
                                bool.TryParse(isColumnVisibleAsString, out isColumnVisible);
                            }
                        }
                    }

                    if (addColumnsToGrid)
                    {
                        // The header is a wrapping TextBlock. AddGroupDescriptor later reads its
                        // Text to label the group.
                        var headerContent = new TextBlock { TextWrapping = TextWrapping.Wrap };
                        if (!string.IsNullOrEmpty(cellDefinition.Header) && cellDefinition.Header.StartsWith("="))
                        {
                            headerContent.Text = ExpressionCompiler
                                .CompileEnvironmentExpression<string>(cellDefinition.Header.Substring(1), DataContextConnection.DataContext.Model)
                                .Function(null, DataContextConnection.DataContext.Environment, null);
                        }
                        else
                        {
                            headerContent.Text = cellDefinition.Header;                            
                        }

                        var newColumn = new GridViewDataColumn();
                        newColumn.Header = headerContent;
                        newColumn.IsReadOnly = true;
                        newColumn.IsFilterable = true;
                        // Grouping and sorting are enabled only when a member path was resolved
                        // above.
                        newColumn.IsGroupable = isColumnSortable;
                        newColumn.IsSortable = isColumnSortable;
                        newColumn.IsVisible = isColumnVisible;
                        // If no path was found, a bound cell whose Content starts with "=" still
                        // gets that raw expression as SortMemberPath, even though IsSortable is
                        // false.
                        newColumn.SortMemberPath = path ?? (cellDefinition is BoundCell && !string.IsNullOrEmpty(((BoundCell)cellDefinition).Content) && ((BoundCell)cellDefinition).Content.StartsWith("=") ? ((BoundCell)cellDefinition).Content : null);
                        newColumn.GroupMemberPath = path;
                        newColumn.IsCustomSortingEnabled = true;
                        newColumn.DataType = cellDefinition.DataType;
                        // Minimum width defaults to 30, maximum width falls back to this control's
                        // MaxWidth, and width defaults to Auto.
                        newColumn.MinWidth = cellDefinition.MinWidth ?? 30;
                        newColumn.MaxWidth = cellDefinition.MaxWidth ?? MaxWidth;
                        newColumn.Width = cellDefinition.Width ?? new GridViewLength(0, GridViewLengthUnitType.Auto);                        
                        // Cell-edit lists get editable cell templates; every other edit mode gets
                        // display templates.
                        newColumn.CellTemplate = InternalList.EditMode == EditMode.Cell ? builder.BuildEditTemplate() : builder.BuildTemplate();

                        // Date and numeric format patterns become the column's DataFormatString,
                        // which AddGroupDescriptor passes on to group descriptors.
                        if (builder.Cell is DateCell)
                        {
                            newColumn.DataFormatString = (builder.Cell as DateCell).DateTimeFormatPattern;
                        }
                        else if (builder.Cell is NumericCell)
                        {
                            newColumn.DataFormatString = (builder.Cell as NumericCell).NumberFormatPattern;
                        }

                        // A column gets either grid aggregates or a footer template, never both.
                        // An aggregate is used only for bound cells whose function is set and is
                        // not None. The leading "=" is stripped, so "=Current.Amount" is passed as
                        // "Current.Amount".
                        if (cellDefinition is BoundCell && builder.Cell.AggregateFunction != null && builder.Cell.AggregateFunction != DefaultAggregateFunction.None)
                        {
                            string expressionString = ((BoundCell)cellDefinition).Content.ToString();
                            if (expressionString.StartsWith("="))
                            {
                                expressionString = expressionString.Substring(1);
                            }

                            AggregateFunction aggregateFunction = CreateAggregationFunction(builder.Cell, builder, expressionString);
                            if (aggregateFunction != null)
                            {
                                newColumn.AggregateFunctions.Add(aggregateFunction);
                            }
                        }
                        else
                        {
                            DataTemplate footerTemplate = builder.BuildFooterTemplate();
                            if (footerTemplate != null)
                            {
                                newColumn.Footer = new ContentControl()
                                {
                                    ContentTemplate = footerTemplate
                                };
                            }
                        }

                        // The initial sort applies only to the column whose Content equals the
                        // list's SortExpression exactly. It is descending only when Descending is
                        // set explicitly; a missing direction means ascending.
                        if (cellDefinition is BoundCell && !string.IsNullOrEmpty(InternalList.SortExpression) && ((BoundCell)cellDefinition).Content == InternalList.SortExpression)
                        {
                            if (InternalList.SortDirection.HasValue && InternalList.SortDirection.Value == SortDirection.Descending)
                            {
                                newColumn.SortingState = SortingState.Descending;
                            }
                            else
                            {
                                newColumn.SortingState = SortingState.Ascending;
                            }
                        }

                        listDataGrid.Columns.Add(newColumn);
                    }
                    else
                    {
                        // Without adding columns, the template is built and its result is
                        // discarded.
                        builder.BuildTemplate();
                    }

                    colIndex++;
                }


                // Runs after all columns are added, because both loaders look columns up by
                // GroupMemberPath.
                if (firstLoad)
                {
                    LoadGroupDescriptorsFromDefinition();
                }
                else
                {
                    LoadGroupDescriptorsFromSavedState();
                }
            }
        }

        /// <summary>
        /// Loads the group descriptors from definition.
        /// </summary>
        private void LoadGroupDescriptorsFromDefinition()
        {
            if (InternalList != null)
            {
				// If the definition has any groups, the first column is frozen and users can
				// neither change freezing nor see the splitter.
				if (InternalList.Groups.Count > 0)
                {
                    this.listDataGrid.FrozenColumnCount = 1;
                    this.listDataGrid.CanUserFreezeColumns = false;
                    this.listDataGrid.FrozenColumnsSplitterVisibility = Visibility.Collapsed;
                }

                this.listDataGrid.GroupDescriptors.Clear();

                if (ModelEntity != null)
                {
                    int colIndex = 0;

                    foreach (var group in InternalList.Groups)
                    {
						var groupMemberPath = GetDisplayMemberPath(ModelEntity, group.MemberPath);
						// Both sides pass through GetDisplayMemberPath before comparing. A
						// definition group with no matching column is skipped.
						var targetColumn = listDataGrid.Columns.OfType<GridViewDataColumn>().Where(t => GetDisplayMemberPath(ModelEntity, t.GroupMemberPath) == groupMemberPath).FirstOrDefault();

                        if (targetColumn != null)
                        {
							// colIndex grows only on a match, so the descriptors found take
							// positions 0, 1, 2 in definition order. Any direction other than
							// Descending, including none, becomes Ascending, and a missing
							// AutoExpand counts as false.
							AddGroupDescriptor(targetColumn, group.SortDirection == SortDirection.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending, colIndex, group.AutoExpand ?? false);
                            colIndex++;
                        }
                    }

                    // Expansion runs only once every descriptor exists, because it walks the
                    // resulting group levels.
                    ExpandGroupsAccordingToDefinition();
                }
            }
        }

        private void AddGroupDescriptor(GridViewDataColumn targetColumn, ListSortDirection? sortDirection, int index, bool autoExpand)
        {
            string columnGroupPath = targetColumn.GroupMemberPath;

            // The label comes from a string header or a TextBlock header's Text. Any other header
            // gives an empty label.
            string header = string.Empty;
            if (targetColumn.Header is string)
            {
                header = targetColumn.Header as string;
            }
            else if (targetColumn.Header is TextBlock)
            {
                header = ((TextBlock)targetColumn.Header).Text;
            }

			NamedListGroupDescriptor groupDescriptor = new NamedListGroupDescriptor(columnGroupPath, targetColumn.DataFormatString, header, sortDirection, autoExpand);
			// Each group descriptor receives every aggregate function of every grid column, so
			// each group row can show all column aggregates.
			this.listDataGrid.Columns.Cast<Telerik.Windows.Controls.GridViewColumn>().SelectMany(c => c.AggregateFunctions).ToList().ForEach(f => groupDescriptor.AggregateFunctions.Add(f));

			// An index of -1 appends the descriptor. A non-negative index inserts it at that
			// position and must not exceed the current descriptor count.
			if (index >= 0)
            {
				this.listDataGrid.GroupDescriptors.Insert(index, groupDescriptor);
            }
            else
            {
				this.listDataGrid.GroupDescriptors.Add(groupDescriptor);
			}
		}

        /// <summary>
        /// Loads the group descriptors from saved state.
        /// </summary>
        private void LoadGroupDescriptorsFromSavedState()
        {
			if (this.listDataGrid != null)
            {
				// Both the grid's descriptors and CurrentList.Groups are rebuilt from
				// groupColumnState, so the saved state replaces whatever grouping was there.
				this.listDataGrid.GroupDescriptors.Clear();
                this.CurrentList.Groups.Clear();

                foreach (var group in this.groupColumnState)
                {
					// Unlike the definition loader, this compares GroupMemberPath values exactly,
					// without GetDisplayMemberPath.
					GridViewDataColumn targetColumn = listDataGrid.Columns.OfType<GridViewDataColumn>().Where(t => t.GroupMemberPath == group.MemberPath).FirstOrDefault();

                    if (targetColumn != null)
                    {
                        // Any direction other than Ascending becomes Descending here. The
                        // definition loader does the reverse, treating anything other than
                        // Descending as Ascending.
                        ListSortDirection directionToSet = group.SortDirection == SortDirection.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending;
						AddGroupDescriptor(targetColumn, directionToSet, -1, group.AutoExpand ?? false);
					}

                    // The saved group is kept in CurrentList.Groups even when no column matched,
                    // so it survives while its column is absent.
                    this.CurrentList.Groups.Add(group);
                }
            }
        }

        /// <summary>
        /// Expands the groups according to definition.
        /// </summary>
        private void ExpandGroupsAccordingToDefinition()
        {
            // Walks the grid's groups one level at a time, where the i-th definition group
            // controls level i. With two definition groups, the first auto-expanding and the
            // second not, top-level groups are expanded and second-level groups are collapsed.
            // Levels deeper than the definition are left alone.
            List<IGroup> groupQueue = new List<IGroup>();
            List<IGroup> collapseQueue = new List<IGroup>();
            if (this.listDataGrid.Items.Groups != null)
            {
                groupQueue.AddRange(this.listDataGrid.Items.Groups.Cast<IGroup>());
                foreach (Group groupDescriptor in InternalList.Groups)
                {
                    List<IGroup> subgroups = new List<IGroup>();
                    foreach (IGroup group in groupQueue)
                    {
                        if (groupDescriptor.AutoExpand ?? false)
                        {
                            this.listDataGrid.ExpandGroup(group);
                        }
                        else
                        {
                            collapseQueue.Add(group);
                        }

                        if (group.HasSubgroups)
                        {
                            subgroups.AddRange(group.Subgroups);
                        }
                    }

                    // The next pass works on the subgroups gathered from the whole current level.
                    groupQueue = subgroups;
                }

                // Collapsing waits until all expansions are done, so expanding a parent does not
                // reopen a child already marked for collapse.
                foreach (IGroup group in collapseQueue)
                {
                    this.listDataGrid.CollapseGroup(group);
                }
            }
        }

        /// <summary>
        /// Expands the list items according to group state.
        /// </summary>
        private void ExpandGroupsAccordingToGroupState()
        {
			if (this.listDataGrid != null)
            {
				// Does nothing unless the grid is grouped and has built groups.
				if (this.listDataGrid.IsGrouping || this.listDataGrid.GroupDescriptors.Count > 0)
				{
					if (this.listDataGrid.Items.Groups != null)
					{
						// A breadth-first queue visits every group at every depth, parents before
						// their subgroups.
						Queue<IGroup> groupQueue = new Queue<IGroup>(this.listDataGrid.Items.Groups.Cast<IGroup>());
						var collapseQueue = new List<IGroup>();
						while (groupQueue.Count > 0)
						{
							IGroup currentGroup = groupQueue.Dequeue();
							bool expanded = false;
							int groupDescriptorIndex;
							// The identifier is the key into groupState, and groupDescriptorIndex
							// gives the descriptor for this group's level. A state the user saved
							// wins over the descriptor's AutoExpand default.
							string identifier = BuildGroupIdentifier(currentGroup, out groupDescriptorIndex);
							if (this.groupState.TryGetValue(identifier, out expanded))
							{
								if (!expanded)
								{
									collapseQueue.Add(currentGroup);
								}
							}
							else
							{
								var groupDescriptor = this.listDataGrid.GroupDescriptors[groupDescriptorIndex] as NamedListGroupDescriptor;
                                if (!groupDescriptor.AutoExpand)
                                {
									collapseQueue.Add(currentGroup);
                                }
							}

							foreach (IGroup subGroup in currentGroup.Subgroups)
							{
								groupQueue.Enqueue(subGroup);
							}
						}

						// All groups are expanded first and the collected ones are then collapsed.
						// The result is that only groups saved as expanded, or unsaved groups with
						// AutoExpand, stay open.
						this.listDataGrid.ExpandAllGroups();

						foreach (var group in collapseQueue)
						{
							this.listDataGrid.CollapseGroup(group);
						}
					}
				}
			}
		}
        
		/// <summary>Gets the member.</summary>
		/// <param name="entityObject">The entity object.</param>
		/// <param name="sortMemberPath">The sort member path.</param>
		/// <returns>The value of the member.</returns>
		private object GetMember(DynamicObject entityObject, string sortMemberPath)
		{
			// Follows a dotted path. For "Customer.Address.City", it steps through Customer and
			// then Address as EntityObjects, then reads City from the last one. If any step is
			// null or not an EntityObject, the result is null; a path with one segment is read
			// directly.
			var memberPart = sortMemberPath.Split('.');
			for (int i = 0; i < memberPart.Count() - 1; i++)
			{
				if (entityObject == null)
				{
					break;
				}

				entityObject = entityObject.GetMember(memberPart[i]) as EntityObject;
			}

			if (entityObject == null)
			{
				return null;
			}

			return entityObject.GetMember(memberPart.Last());
		}

		/// <summary>
		/// Updates the model entity for model entity name.
		/// </summary>
		private void UpdateModelEntityForModelEntityName()
		{
			// ModelEntity comes from the list's declared entity name. EditModelEntity follows it
			// only when no separate edit entity name is given; otherwise it is left unchanged.
			ModelEntity = DataContextConnection.DataContext.Model.GetModelEntity(List.ModelEntityName);
			if (string.IsNullOrEmpty(List.EditModelEntityName))
			{
				EditModelEntity = ModelEntity;
			}
		}

        /// <summary>
        /// Updates the model entity for query.
        /// </summary>
        private void UpdateModelEntityForQuery()
        {
			string sourceEntityName = null;

			try
            {
				// The FROM clause's parameters are copied with ToList before removal, so removing
				// them does not change the sequence being walked. They are then re-declared, one
				// per distinct parameter text in the statement, each with a null value.
				AstStatement.FromClause.Parameters.ToList().ForEach(p => AstStatement.FromClause.RemoveParameter(p.Name));
                sourceEntityName = AstStatement.FromClause.SourceEntityName;
				// A parameter used twice, such as @Id in two conditions, is declared only once.
				var parameters = AstStatement.FindElements<AstParameter>().Select(p => p.Text).Distinct();
				foreach (var parameter in parameters)
				{
					AstStatement.FromClause.AddParameter(new QueryParameter(parameter, null));
				}

				var modelEntity = AstStatement.GetResultModelEntity(DataContextConnection.DataContext.Model, DataContextConnection.DataContext.Environment);
                // With a variable select list, EditModelEntity is cleared unless the list names
                // one. With a fixed select list, it becomes the FROM clause's source entity, which
                // also happens when there is no List.
                if (AstStatement.SelectClause.VariableSelectList)
                {
					ModelEntity = modelEntity;
					if (List != null && string.IsNullOrEmpty(List.EditModelEntityName))
					{
						EditModelEntity = null;
					}
                }
                else
                {
					ModelEntity = modelEntity;
					if (List == null || string.IsNullOrEmpty(List.EditModelEntityName))
					{
						EditModelEntity = DataContextConnection.DataContext.Model.GetModelEntity(sourceEntityName);
					}
                }

                // A mismatch between the declared entity name and the query's result sets Error,
                // but ModelEntity keeps the query's result.
                if (List != null && !string.IsNullOrEmpty(List.ModelEntityName) && List.ModelEntityName != ModelEntity.Name)
                {
                    Error = Properties.Resources.NamedList_ModelEntityNameDoesNotMatchQuery;
                }
            }
            catch (Exception e)
            {
                // Only the first failure is kept; a later exception does not overwrite an existing
                // ExecutionError.
                if (string.IsNullOrEmpty(ExecutionError))
                {
                    ExecutionError = e.ToString();
                }
            }
        }

		/// <summary>
		/// Updates the model entity for items.
		/// </summary>
		private void UpdateModelEntityForItems()
		{
			// Takes the entity of the first item. An empty item sequence leaves ModelEntity
			// unchanged.
			if (Items.Count() > 0)
			{
				ModelEntity = Items.First().Entity;
			}
		}
		#endregion
	}
}
