/*
 * Wires the list grid's user interactions to the list definition and the saved view state.
 * Grouping and sorting gestures are cancelled on the grid and replayed into CurrentList, so the
 * stored definition follows the grid. Expansion state goes into groupState so it can be restored
 * after a re-sort. The handler also covers copy, item count, row selection by click or Enter, and
 * Tab navigation between in-row editors, where KeyDown records the control that KeyUp then moves
 * focus away from.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
	using System.ComponentModel.Composition;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Runtime.Serialization.Json;
    using System.Security.Cryptography;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.CSharp.RuntimeBinder;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Data;
	using DaldaVia.Common;
    using DaldaVia.Data;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.Data.Localization;
	using DaldaVia.Data.QueryLanguage;
	using DaldaVia.Data.DataModel.View;

	using DaldaVia.UI.Common;
	using DaldaVia.UI.Common.Modularity;
	using DaldaVia.UI.Common.Tracing;
	using DaldaVia.Windows.Controls.Reporting;
	using DaldaVia.Windows.Controls.ModelEntityControls.ResultViews;

    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        #region Template Initialization
        /// <summary>
        /// Initialize the grid events here; called by BuildDefaultList for each new grid.
        /// </summary>
        private void InitializeGridEvents()
        {
            // Each grouping branch keeps CurrentList.Groups in the same positional order as the
            // grid's GroupDescriptors, because Remove, Move and Sort look up their group by the
            // descriptor's index in the grid.
            this.listDataGrid.Grouping += (s, e) =>
            {
                switch (e.Action)
                {
                    case GroupingEventAction.Place:
						// simulate group change event, we intercept all grouping events and build our own group descriptions
						var cgd = e.GroupDescriptor as ColumnGroupDescriptor;
						// The event is cancelled below even when the descriptor is not a column
						// descriptor, so such a grouping is dropped.
						if (cgd != null)
						{
							if (cgd.Column.IsGroupable)
							{
								var autoExpand = false;
								// An earlier group on the same member path in InternalList
								// supplies the AutoExpand setting, so regrouping by a column keeps
								// its auto-expand flag.
								var existingGroup = this.InternalList.Groups.FirstOrDefault(g => g.MemberPath == cgd.Column.GroupMemberPath);
								if (existingGroup != null)
								{
									autoExpand = existingGroup.AutoExpand == true;
								}

								// Without a target index, -1 is passed here, while the list group
								// below goes to position 0.
								this.AddGroupDescriptor(cgd.Column as GridViewDataColumn, cgd.SortDirection, e.Index ?? -1, autoExpand);

								var insertIndex = 0;

								if (e.Index != null)
								{
									insertIndex = e.Index.Value;
								}

                                // Only Ascending and Descending map across; any other grid
                                // direction is stored as a null sort direction.
                                this.CurrentList.Groups.Insert(insertIndex, new Group()
                                {
                                    MemberPath = cgd.Column.GroupMemberPath,
                                    SortDirection = cgd.SortDirection == System.ComponentModel.ListSortDirection.Ascending ? (SortDirection?)SortDirection.Ascending : cgd.SortDirection == System.ComponentModel.ListSortDirection.Descending ? (SortDirection?)SortDirection.Descending : null
                                });
							}
						}

						// The grid's own grouping is cancelled because AddGroupDescriptor has
						// already placed the descriptor.
						e.Cancel = true;
						e.Handled = true;

                        break;
                    case GroupingEventAction.Remove:
                        int ungroupIndex = this.listDataGrid.GroupDescriptors.IndexOf(e.GroupDescriptor);

						// The count check skips the removal when the list holds fewer groups than
						// the grid.
						if (this.CurrentList.Groups.Count > ungroupIndex)
						{
							this.CurrentList.Groups.RemoveAt(ungroupIndex);
						}
						
						break;
					case GroupingEventAction.Move:
						int moveIndex = this.listDataGrid.GroupDescriptors.IndexOf(e.GroupDescriptor);

						if (moveIndex < this.CurrentList.Groups.Count)
						{
							// The group is taken out and put back at the target index; without a
							// target index the order stays as it was.
							if (e.Index != null)
							{
								var movedGroup = this.CurrentList.Groups[moveIndex];
								this.CurrentList.Groups.RemoveAt(moveIndex);
								this.CurrentList.Groups.Insert(e.Index.Value, movedGroup);
							}
						}

						break;
					case GroupingEventAction.Sort:
						int groupIndex = this.listDataGrid.GroupDescriptors.IndexOf(e.GroupDescriptor);

						if (this.CurrentList.Groups.Count > groupIndex)
						{
							var group = this.CurrentList.Groups[groupIndex];

							// The grid reports the direction before the toggle, so the stored
							// value is the opposite: Ascending becomes Descending, and Descending,
							// another value or none becomes Ascending.
							if (e.GroupDescriptor.SortDirection != null)
							{
								switch (e.GroupDescriptor.SortDirection.Value)
								{
									case ListSortDirection.Ascending:
										group.SortDirection = DaldaVia.Data.DataModel.View.SortDirection.Descending;
										break;
									case ListSortDirection.Descending:
										group.SortDirection = DaldaVia.Data.DataModel.View.SortDirection.Ascending;
										break;
									default:
										group.SortDirection = DaldaVia.Data.DataModel.View.SortDirection.Ascending;
										break;
								}
							}
							else
							{
								group.SortDirection = DaldaVia.Data.DataModel.View.SortDirection.Ascending;
							}
						}

						break;
                }

				var grid = (e.Source as RadGridView);

				// Runs after every grouping action, including those that changed nothing, so the
				// frozen-column indicator and the saved group state are refreshed each time.
				UpdateFrozenColumnIndicator(grid);
                SaveGridGroupState();
            };

            this.listDataGrid.Expanded += (o, e) => 
			{
				int identLength;
				// The key is built from the group's path, so the state survives when the grid
				// rebuilds its groups, and ExpandGroupsAccordingToGroupState can read it back.
				var identifier = BuildGroupIdentifier(e.Row.Group, out identLength);

                groupState[identifier] = e.Row.IsExpanded;
            };

            // Implement Copy event to handle copy of cells of the datagrid
            this.CommandBindings.Add(new CommandBinding(System.Windows.Input.ApplicationCommands.Copy, (o, e) => this.OnCopy(), (o, e) => e.CanExecute = this.AllowCopy));

            // Keeps Count equal to the number of visible items whenever the source collection
            // changes.
            this.listDataGrid.SourceCollection.CollectionChanged += (sender, e) => this.Count = this.listDataGrid.Items.Count;

            this.listDataGrid.Sorting += (sender, e) =>
                {
                    // The grid state is saved before ItemsSource is replaced below.
                    this.SaveGridState();
					int index;

                    try
                    {
                        // Als de sorting wordt uitgevoerd met een expressie
                        if (!string.IsNullOrEmpty(e.Column.SortMemberPath))
                        {
                            // Sorting by member path needs dynamic objects; for any other source
                            // the sort is cancelled with nothing changed.
                            var items = e.DataControl.ItemsSource as IEnumerable<DynamicObject>;

                            if (items == null)
                            {
                                e.Cancel = true;
                                return;
                            }

							this.SaveGridGroupState();

							// The sort toggles: after Ascending it goes to Descending, and from
							// Descending or None it goes to Ascending. A path starting with "=" is
							// an expression, evaluated without the "=" against the data context
							// environment; any other path is read with GetMember.
							if (e.OldSortingState == SortingState.Ascending)
                            {
                                e.NewSortingState = SortingState.Descending;

								if (e.Column.SortMemberPath.StartsWith("="))
									e.DataControl.ItemsSource = items.OrderByDescending(eo => ((EntityObject)eo).Evaluate<object>(e.Column.SortMemberPath.Substring(1), this.DataContextConnection.DataContext.Environment, null)).ToList();
								else
									e.DataControl.ItemsSource = items.OrderByDescending(eo => this.GetMember(eo, e.Column.SortMemberPath)).ToList();
                            }
                            else
                            {
                                e.NewSortingState = SortingState.Ascending;

								if (e.Column.SortMemberPath.StartsWith("="))
									e.DataControl.ItemsSource = items.OrderBy(eo => ((EntityObject)eo).Evaluate<object>(e.Column.SortMemberPath.Substring(1), this.DataContextConnection.DataContext.Environment, null)).ToList();
								else
                            		e.DataControl.ItemsSource = items.OrderBy(eo => this.GetMember(eo, e.Column.SortMemberPath)).ToList();
                            }
                        }

                        // Only one column shows a sort arrow at a time.
                        foreach (var column in e.DataControl.Columns)
                        {
                            if (column != e.Column)
                            {
                                column.SortingState = SortingState.None;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed sort is logged and shown through ExecutionError, and the steps
                        // below still run.
                        Logger.Write(LogLevel.Error, ex);
                        this.ExecutionError = ex.ToString();
                    }
                    
					// Replacing ItemsSource drops the selection and group expansion, so both are
					// restored here.
					this.SetSelectedItems();
                    this.ExpandGroupsAccordingToGroupState();

                    //// Prevent standard sorting
                    e.Cancel = true;

					// Grid columns and CurrentList.Columns are matched by position. The sort is
					// saved only when that column is a BoundCell, and its direction follows the
					// same toggle: an old Ascending saves Descending.
					index = this.listDataGrid.Columns.IndexOf(e.Column);

					if (index < this.CurrentList.Columns.Count)
					{
						var boundcell = this.CurrentList.Columns[index] as BoundCell;
						if (boundcell != null)
						{
							this.CurrentList.SortExpression = boundcell.Content;
							switch (e.OldSortingState)
							{
								case SortingState.Ascending:
									this.CurrentList.SortDirection = DaldaVia.Data.DataModel.View.SortDirection.Descending;
									break;
								case SortingState.Descending:
									this.CurrentList.SortDirection = DaldaVia.Data.DataModel.View.SortDirection.Ascending;
									break;
								case SortingState.None:
									this.CurrentList.SortDirection = DaldaVia.Data.DataModel.View.SortDirection.Ascending;
									break;
								default:
									this.CurrentList.SortDirection = null;
									break;
							}
						}
					}
				};

            this.listDataGrid.PreviewMouseDown += (sender, e) =>
            {
                // zoeken naar het oorspronkelijk aangeklikte element
                var sourceControl = e.OriginalSource as FrameworkElement;
                // A click counts as a selection only inside a cell or row, so header clicks and
                // clicks in popups such as combo box drop-downs do not select.
                if (sourceControl != null)
                {
                    // zoeken van een parent grid cell, headers en andere controls hebben geen parent grid cell in de visual tree
                    var parentCell = sourceControl.ParentOfType<GridViewCell>();
                    var mouseOverRow = sourceControl.ParentOfType<GridViewRow>();

                    if (parentCell != null || mouseOverRow != null)
                    { 
                        //// De selectie moet alleen worden uitgevoerd als er in de gridview wordt geklikt
                        //// en niet in een dropdown (bijv. ComboBox)
                        this.OnItemSelected();
                    }
                }
            };

            this.listDataGrid.KeyDown += (sender, e) =>
            {
				// Enter selects the current item and is marked handled, so the grid does not act
				// on it as well.
				if (e.Key == Key.Return)
				{
					this.OnItemSelected();
					e.Handled = true;
					return;
				}
				else if (e.Key == Key.Tab)
				{
					// The control that had focus when Tab was pressed is kept so KeyUp can find
					// the next control from it.
					this.lastInputControl = e.OriginalSource as Control;
				}
            };			

			this.listDataGrid.KeyUp += (sender, e) =>
			{
				if (e.Key == Key.Tab && this.listDataGrid != null && this.lastInputControl != null)
				{
					// Candidates are the grid's input controls and check boxes in visual-tree
					// order; elements whose type name is TextBoxView are left out.
					var inputControls = this.listDataGrid.GetChildren<UIElement>(null).Where(c => (c.IsInputControl() || c is CheckBox) && c.GetType().ToString() != "System.Windows.Controls.TextBoxView").ToList();

					int index = inputControls.IndexOf(this.lastInputControl);

					// If the remembered control is no longer in the grid, index is -1 and Tab is
					// left to the default behaviour.
					if (index >= 0)
					{
						Control nextInputControl = null;
						// Shift+Tab takes the control just before it; Tab takes the one just
						// after. At either end there is none, and focus does not move.
						if (Keyboard.Modifiers == ModifierKeys.Shift)
						{
							nextInputControl = inputControls.Take(index).LastOrDefault() as Control;
						}
						else
						{
							nextInputControl = inputControls.Skip(index + 1).FirstOrDefault() as Control;
						}

						if (nextInputControl != null)
						{
							// The row bound to the target's DataContext is scrolled into view
							// first so the control can take focus.
							this.listDataGrid.ScrollIntoView(nextInputControl.DataContext);
							nextInputControl.Focus();
						}
					}
				}
			};
		}
        #endregion
	}
}
