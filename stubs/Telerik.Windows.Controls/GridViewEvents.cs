// Stand-in for Telerik's grid event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class GridViewCancelEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class GridViewGroupingEventArgs : GridViewCancelEventArgs
    {
        public GroupingEventAction Action { get; set; }

        public IGroupDescriptor GroupDescriptor { get; set; }

        public int? Index { get; set; }
    }

    public class GridViewGroupedEventArgs : RoutedEventArgs
    {
        public GroupingEventAction Action { get; set; }

        public IGroupDescriptor GroupDescriptor { get; set; }
    }

    public class GridViewSortingEventArgs : GridViewCancelEventArgs
    {
        public GridViewDataControl DataControl { get; set; }

        public GridViewColumn Column { get; set; }

        public SortingState OldSortingState { get; set; }

        public SortingState NewSortingState { get; set; }
    }

    public class ColumnReorderingEventArgs : GridViewCancelEventArgs
    {
        public GridViewColumn Column { get; set; }

        public int NewDisplayIndex { get; set; }
    }

    public class GridViewDeletingEventArgs : GridViewCancelEventArgs
    {
        public IEnumerable<object> Items { get; set; }
    }

    public class GridViewCellValidatingEventArgs : EventArgs
    {
        public GridViewCell Cell { get; set; }

        public GridViewRow Row { get; set; }

        public object NewValue { get; set; }

        public bool IsValid { get; set; } = true;

        public string ErrorMessage { get; set; }
    }

    public class GridViewRowValidatingEventArgs : EventArgs
    {
        public GridViewRow Row { get; set; }

        public bool IsValid { get; set; } = true;

        public IList<GridViewCellValidationResult> ValidationResults { get; } = new List<GridViewCellValidationResult>();
    }

    public class GridViewCellValidationResult
    {
        public string PropertyName { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class GridViewRowEditEndedEventArgs : RoutedEventArgs
    {
        public object NewData { get; set; }

        public GridViewEditOperationType EditOperationType { get; set; }

        public GridViewEditAction EditAction { get; set; }
    }
}
