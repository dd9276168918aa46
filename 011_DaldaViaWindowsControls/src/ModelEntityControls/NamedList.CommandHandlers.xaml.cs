/*
 * Runs the list's commands: deleting the selected entity objects, exporting, copying a data feed
 * query, saving grid selection, scroll and group state, taking a data context from an enclosing
 * NamedForm, and spotting double-clicks on rows. Delete, export and data feed act by publishing
 * events on EventAggregator.Instance rather than doing the work here. SaveGridState fills the
 * shared fields selectedItems, verticalScrollPosition and groupColumnState. Double-click detection
 * keeps the time of the last mouse-up in lastClick and compares it with DoubleClickThreshold.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Export;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Tracing;
using DaldaVia.UI.Modules.Timesheet.Events;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using IEntityObject = DaldaVia.Data.IEntityObject;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
	/// <summary>
	/// Lists ModelEntityObjects with optional filtering options and creates new instances.
	/// </summary>
	public partial class NamedList : ApplicationPart, ITracingContextProvider
	{
		/// <summary>
		/// Called when the delete command is issued.
		/// </summary>
		private void OnDeleteCommand()
		{
			// Deleting needs AllowDelete, an existing grid and at least one selected row.
			if (InternalList.AllowDelete && listDataGrid != null && listDataGrid.SelectedItem != null &&
				listDataGrid.SelectedItems.Count >= 1)
			{
				var eoStoreNonDelete = GetSelectedItems().Where(eo => eo != null);

				if (eoStoreNonDelete.Count() > 0)
				{
					// If any selected item is read-only or system-owned, the whole delete is
					// skipped without notice.
					if (eoStoreNonDelete.All(s => !s.IsReadOnly && s.Entity.Ownership != Ownership.System))
					{
						// The job added here is removed by either OnCompleted or OnError, so it is
						// released whether the delete succeeds or fails.
						AddJob();

						// If EditProperty or EditModelEntityName is empty, items are deleted by
						// their ObjectUuid; otherwise by the Guid read from the edit property.
						// Null and empty ids are dropped before .Value is read, so the id array
						// can be shorter than the selection.
						var useObjectUuid = string.IsNullOrEmpty(InternalList.EditProperty) || string.IsNullOrEmpty(InternalList.EditModelEntityName);

						var args = new DeleteEntityObjectsEventArgs(eoStoreNonDelete.
								Select(eo => (useObjectUuid ? eo.ObjectUuid : GetEditPropertyValue(eo, InternalList.EditProperty)))
								.Where(g => g != null && g != Guid.Empty && g != null).Select(s => s.Value).ToArray(), EditModelEntity.Name, this.DataContextConnection, false, this.Dispatcher)
						{
							OnCompleted = () => this.RemoveJob(),
							OnError = (ex) => this.RemoveJob()
						};

						EventAggregator.Instance.GetEvent<DeleteEntityObjectsEvent>().Publish(args);
					}
				}
			}
		}

		/// <summary>
		/// Save Grid selection and group state
		/// </summary>
		private void SaveGridState()
		{
			// Cleared first so that a save with no grid leaves no stale selection.
			selectedItems.Clear();

			if (listDataGrid != null)
			{
				var eList = listDataGrid.SelectedItems.Cast<IEntityObject>();
				if (eList.FirstOrDefault() != null)
				{
					// Items are stored by GetItemUuid rather than by reference, so the selection
					// can be matched again after the items are reloaded.
					eList.ToList().ForEach(i => selectedItems.Add(GetItemUuid(i)));
				}

				// The offset is read from the scroll viewer named PART_ItemsScrollViewer; if none
				// is found, verticalScrollPosition keeps its earlier value.
				var scroller = listDataGrid.ChildrenOfType<GridViewScrollViewer>().FirstOrDefault(c => c.Name == "PART_ItemsScrollViewer");
				if (scroller != null)
				{
					verticalScrollPosition = scroller.VerticalOffset;
				}
			}

			// Runs even when the grid is null, in which case it only clears groupColumnState.
			SaveGridGroupState();
		}

		/// <summary>
		/// Save Grid group state
		/// </summary>
		private void SaveGridGroupState()
		{
			groupColumnState.Clear();

			if (listDataGrid != null)
			{
				if (listDataGrid.IsGrouping || listDataGrid.GroupDescriptors.Count > 0)
				{
					// Only NamedListGroupDescriptor entries are saved; any other descriptor type
					// is dropped.
					foreach (var descriptor in listDataGrid.GroupDescriptors.OfType<NamedListGroupDescriptor>())
					{
						SortDirection? sortDir = null;
						// A null sort direction stays null; Descending maps to Descending and any
						// other value to Ascending.
						if (descriptor.SortDirection != null)
						{
							sortDir = descriptor.SortDirection == ListSortDirection.Descending ? SortDirection.Descending : SortDirection.Ascending;
						}

						groupColumnState.Add(new Group { MemberPath = descriptor.PropertyPath, SortDirection = sortDir, AutoExpand = descriptor.AutoExpand });
					}
				}
			}
		}

		/// <summary>
		/// Called when the export command is issued.
		/// </summary>
		/// <param name="exportSelected"></param>
		/// <param name="quickExport"></param>
		private void OnExportCommand(bool exportSelected, bool quickExport)
		{
			// Nothing is exported when the list has no items.
			if (Items.Count() > 0)
			{
				DaldaVia.Data.DataModel.View.List list = null;
				// Without InternalList, the export definition is built from the entity of the
				// first item.
				if (InternalList != null)
				{
					list = CreateExportListDefinition(InternalList, ModelEntity, DataContextConnection);
				}
				else
				{
					var newItem = Items.ElementAt(0).Entity;
					list = CreateExportListDefinition(newItem);
				}

				string listQuery;
				List<QueryParameter> queryParameters;
				CollectQueryAndParameters(out listQuery, out queryParameters);
				// The definition's query is replaced by the query collected from the current
				// filter.
				list.Query = listQuery;

				var exportParameters = filterForm.CollectExportQueryParameters();

				var entityObject = filterForm.EntityObject;
				string tabName = FindTabName();

				// If exportSelected is set but nothing is selected, all items are exported
				// instead.
				if (exportSelected && listDataGrid.SelectedItems != null &&	listDataGrid.SelectedItems.Count > 0)
				{
					// exporting only the selected items
					var eventArgs = new ExportEventArgs(GetSelectedItems(), list, exportParameters, quickExport, true, entityObject, tabName);
					EventAggregator.Instance.GetEvent<ExportEvent>().Publish(eventArgs);
				}
				else
				{
					// exporting all items
					var eventArgs = new ExportEventArgs(GetItems(), list, exportParameters, quickExport, true, entityObject, tabName);
					EventAggregator.Instance.GetEvent<ExportEvent>().Publish(eventArgs);
				}
			}
		}

		private string FindTabName()
		{
			// Empty when the control's direct parent is not a DocumentView.
			var documentView = Parent as DocumentView;

			return documentView != null
				? documentView.Model.Title
				: string.Empty;
		}

		// Publishes the data feed query for the current filter values.
		private void OnCopyDataFeed()
		{
			var entityObject = filterForm.EntityObject;

			var queryParameters = new List<QueryParameter>();

			// Each filter property is passed with its current value; relations are passed as the
			// related object's ObjectUuid, or null when the member is unset or not an
			// EntityObject.
			foreach (var property in filterForm.EntityObject.Entity.Properties)
			{
				queryParameters.Add(new QueryParameter(property.Name, entityObject.GetMember(property.Name)));
			}

			foreach (var relation in filterForm.EntityObject.Entity.Relations)
			{
				var relationEntityObject = entityObject.GetMember(relation.Name) as EntityObject;
				queryParameters.Add(new QueryParameter(relation.Name, relationEntityObject?.ObjectUuid));
			}

			EventAggregator.Instance.GetEvent<CopyDataFeedEvent>().Publish(ODataUriEncoder.BuildQueryString(ListName, queryParameters));
		}

		private void LoadDataContextFromParent()
		{
			// Only fills an unset connection, taking it from the nearest NamedForm ancestor; a
			// connection already set is kept.
			if (DataContextConnection == null)
			{
				var form = this.FindAncestor(typeof(NamedForm)) as NamedForm;
				if (form != null)
				{
					DataContextConnection = form.DataContextConnection;
				}
			}
		}

		private void GridViewRow_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// A mouse-up within DoubleClickThreshold of the previous one counts as a double-click,
			// and opens the item only if the click came from inside a grid cell or row.
			if (DateTime.Now - lastClick <= DoubleClickThreshold)
			{
				var source = e.OriginalSource as FrameworkElement;
				if (source != null)
				{
					var originalCell = source.ParentOfType<GridViewCell>();
					var originalRow = source.ParentOfType<GridViewRow>();

					if (originalCell != null || originalRow != null)
						OnItemSelected();
				}

				lastClick = DateTime.MinValue;
				return;
			}

			// Updated on every mouse-up except the second of a pair, which clears it so a third
			// quick click starts a new pair.
			lastClick = DateTime.Now;
		}
	}
}
