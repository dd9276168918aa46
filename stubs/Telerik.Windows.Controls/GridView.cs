// Stand-in for Telerik's grid: a selectable WPF list with Telerik's column, grouping, filter and editing surface.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>The list part of the grid; columns, grouping and filters are kept for the callers, not drawn.</summary>
    public class GridViewDataControl : ListBox
    {
        public GridViewDataControl()
        {
            Columns = new GridViewColumnCollection();
            Columns.CollectionChanged += (s, e) => { foreach (var column in e.NewItems?.OfType<GridViewColumn>() ?? Enumerable.Empty<GridViewColumn>()) column.DataControl = this; };
        }

        /// <summary>
        /// Only DataLoaded and RowLoaded are raised here; the others never fire, whereas Telerik's
        /// grid raises them on grouping, sorting, column reordering, group expanding, deleting,
        /// adding and editing.
        /// </summary>
        public event EventHandler<GridViewGroupingEventArgs> Grouping;
        public event EventHandler<GridViewGroupedEventArgs> Grouped;
        public event EventHandler<GridViewSortingEventArgs> Sorting;
        public event EventHandler<ColumnReorderingEventArgs> ColumnReordering;
        public event EventHandler<EventArgs> DataLoaded;
        public event EventHandler<RowLoadedEventArgs> RowLoaded;
        public event EventHandler<GroupRowEventArgs> Expanded;
        public event EventHandler<GroupRowIsExpandedChangedEventArgs> GroupRowIsExpandedChanged;
        public event EventHandler<GridViewDeletingEventArgs> Deleting;
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;
        public event EventHandler<GridViewCellValidatingEventArgs> CellValidating;
        public event EventHandler<GridViewRowValidatingEventArgs> RowValidating;
        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded;

        public GridViewColumnCollection Columns { get; }

        public RadObservableCollection<IGroupDescriptor> GroupDescriptors { get; } = new RadObservableCollection<IGroupDescriptor>();

        /// <summary>
        /// Descriptors added here filter nothing, and the stub's list still shows every item.
        /// </summary>
        public RadObservableCollection<IFilterDescriptor> FilterDescriptors { get; } = new RadObservableCollection<IFilterDescriptor>();

        public INotifyCollectionChanged SourceCollection => Items;

        /// <summary>
        /// These settings, KeyboardCommandProvider included, are only stored; none of them changes
        /// how the stub's list behaves or looks.
        /// </summary>
        public bool AutoGenerateColumns { get; set; } = true;
        public bool ShowColumnFooters { get; set; }
        public bool ShowGroupFooters { get; set; }
        public bool ShowGroupPanel { get; set; } = true;
        public bool CanUserFreezeColumns { get; set; } = true;
        public bool CanUserDeleteRows { get; set; } = true;
        public bool CanUserSortColumns { get; set; } = true;
        public bool IsFilteringAllowed { get; set; } = true;
        public bool EnableColumnVirtualization { get; set; } = true;
        public bool EnableRowVirtualization { get; set; } = true;
        public int FrozenColumnCount { get; set; }
        public Visibility FrozenColumnsSplitterVisibility { get; set; }
        public Visibility RowIndicatorVisibility { get; set; }
        public Brush AlternateRowBackground { get; set; }
        public GridViewClipboardCopyMode ClipboardCopyMode { get; set; }
        public GridViewValidationMode ValidatesOnDataErrors { get; set; }
        public IKeyboardCommandProvider KeyboardCommandProvider { get; set; }
        public object CurrentItem { get; set; }
        public GridViewColumn CurrentColumn { get; set; }

        /// <summary>
        /// True as soon as any group descriptor is added, even though the stub's list is never
        /// grouped.
        /// </summary>
        public bool IsGrouping => GroupDescriptors.Count > 0;

        /// <summary>
        /// Always 0 here, whereas Telerik's grid gives the number of groups of the grouped data.
        /// </summary>
        public int GroupCount => 0;

        public GridViewColumn ColumnFromDisplayIndex(int displayIndex) => Columns.OrderBy(c => c.DisplayIndex).ElementAt(displayIndex);

        public void Select(IEnumerable items)
        {
            SelectedItems.Clear();
            foreach (var item in items) SelectedItems.Add(item);
        }

        /// <summary>The stand-in draws no groups, so there is nothing to expand or collapse.</summary>
        public void ExpandGroup(IGroup group) { }
        public void CollapseGroup(IGroup group) { }
        public void ExpandAllGroups() { }
        public void CollapseAllGroups() { }

        /// <summary>The stand-in has no edit mode: there is nothing to begin or commit.</summary>
        public bool BeginEdit() => false;
        public bool CommitEdit() => true;

        protected override DependencyObject GetContainerForItemOverride() => new GridViewRow();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is GridViewRow;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            RowLoaded?.Invoke(this, new RowLoadedEventArgs((GridViewRow)element));
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            DataLoaded?.Invoke(this, EventArgs.Empty);
        }
    }

    public class GridViewRow : ListBoxItem
    {
        /// <summary>
        /// A plain property here with no row-details presenter, so making it Visible shows nothing,
        /// unlike Telerik's row, which then shows its details.
        /// </summary>
        public Visibility DetailsVisibility { get; set; } = Visibility.Collapsed;

        public void ExpandRow() => DetailsVisibility = Visibility.Visible;

        public GridViewDataControl GridViewDataControl => ItemsControl.ItemsControlFromItemContainer(this) as GridViewDataControl;
    }

    public class DataCellsPresenter : Panel { }

    public class GridViewScrollViewer : ScrollViewer { }

    public class RowLoadedEventArgs : EventArgs
    {
        public RowLoadedEventArgs(GridViewRow row)
        {
            Row = row;
        }

        public GridViewRow Row { get; }
    }

    public class GridViewAddingNewEventArgs : EventArgs
    {
        public object NewObject { get; set; }
    }

    public interface IKeyboardCommandProvider { }

    public class DefaultKeyboardCommandProvider : IKeyboardCommandProvider
    {
        public DefaultKeyboardCommandProvider(GridViewDataControl grid) { }

        /// <summary>The stand-in grid has no built-in key commands.</summary>
        public virtual IEnumerable<ICommand> ProvideCommandsForKey(Key key) => Enumerable.Empty<ICommand>();
    }

    /// <summary>Header row of a group; the stand-in grid creates none.</summary>
    public class GroupRow : Control
    {
        public IGroup Group { get; set; }

        public bool IsExpanded { get; set; }

        public GroupRowModel Model { get; } = new GroupRowModel();
    }

    public class GroupRowModel
    {
        public bool IsExpanded { get; set; }
    }

    public class GroupRowEventArgs : RoutedEventArgs
    {
        public GroupRow Row { get; set; }
    }

    public class GroupRowIsExpandedChangedEventArgs : RoutedEventArgs
    {
        public GroupRow GroupRow { get; set; }
    }

    public class ColumnGroupDescriptor : IGroupDescriptor
    {
        public GridViewColumn Column { get; set; }

        public string Member => Column?.GroupMemberPath;

        public System.ComponentModel.ListSortDirection? SortDirection { get; set; }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadGridView : GridViewDataControl { }

    public class RadTreeListView : GridViewDataControl
    {
        /// <summary>
        /// Empty body, so nothing expands, whereas Telerik's tree list view expands the row of the
        /// given item.
        /// </summary>
        public void ExpandHierarchyItem(object item) { }
    }

    public class GridViewColumnCollection : RadObservableCollection<GridViewColumn> { }

    public class GridViewColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(GridViewColumn));
        public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof(object), typeof(GridViewColumn));

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }

        public DataTemplate CellTemplate { get; set; }
        public GridViewLength Width { get; set; }
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public bool IsVisible { get; set; } = true;
        public bool IsReadOnly { get; set; }
        public bool IsSortable { get; set; } = true;
        public bool IsFilterable { get; set; } = true;
        public bool IsGroupable { get; set; } = true;
        public bool IsCustomSortingEnabled { get; set; }
        public SortingState SortingState { get; set; }
        public string SortMemberPath { get; set; }
        public string GroupMemberPath { get; set; }
        public int DisplayIndex { get; set; }
        public ObservableCollection<AggregateFunction> AggregateFunctions { get; } = new ObservableCollection<AggregateFunction>();
        public GridViewDataControl DataControl { get; internal set; }
    }

    public class GridViewBoundColumnBase : GridViewColumn
    {
        public BindingBase DataMemberBinding { get; set; }
        public BindingBase IsReadOnlyBinding { get; set; }
        public string DataFormatString { get; set; }
        public Type DataType { get; set; }
    }

    public class GridViewDataColumn : GridViewBoundColumnBase { }

    public struct GridViewLength
    {
        public GridViewLength(double value, GridViewLengthUnitType type)
        {
            Value = value;
            UnitType = type;
        }

        public double Value { get; }

        public GridViewLengthUnitType UnitType { get; }

        public static implicit operator GridViewLength(double value) => new GridViewLength(value, GridViewLengthUnitType.Pixel);
    }

    public enum GridViewLengthUnitType
    {
        Auto,
        Pixel,
        SizeToCells,
        SizeToHeader,
        Star,
    }

    public enum SortingState
    {
        None,
        Ascending,
        Descending,
    }

    [Flags]
    public enum GridViewClipboardCopyMode
    {
        None = 0,
        Cells = 1,
        Header = 2,
        Footer = 4,
        All = Cells | Header | Footer,
    }

    public enum GridViewValidationMode
    {
        Default,
        InViewMode,
        None,
    }

    public enum GroupingEventAction
    {
        Place,
        Move,
        Remove,
        Sort,
    }

    public enum GridViewEditOperationType
    {
        None,
        Insert,
        Edit,
    }

    public enum GridViewEditAction
    {
        Commit,
        Cancel,
    }

    public static class RadGridViewCommands
    {
        public static System.Windows.Input.RoutedUICommand Delete { get; } = new System.Windows.Input.RoutedUICommand("Delete", "Delete", typeof(RadGridViewCommands));
    }
}

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewCell : System.Windows.Controls.ContentControl
    {
        public GridViewColumn Column { get; set; }
    }
}

namespace Telerik.Windows.Controls.TreeListView
{
    public class TreeListViewRow : Telerik.Windows.Controls.GridView.GridViewRow
    {
        /// <summary>
        /// Stored only, so no child rows appear or hide when it changes, unlike Telerik's tree list
        /// row.
        /// </summary>
        public bool IsExpanded { get; set; }
    }
}
