// Stand-in for Telerik's data layer of the grid: groups, group/filter descriptors, aggregate functions and the observable collection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Telerik.Windows.Data
{
    /// <summary>Observable collection with range changes and suspendable notifications.</summary>
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
        private bool suspended;

        /// <summary>
        /// Each item raises its own Add notification here (unless suspended), whereas Telerik's
        /// collection reports an added range with a single Reset notification.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList()) Add(item);
        }

        public void RemoveItems(IEnumerable<T> items)
        {
            foreach (var item in items.ToList()) Remove(item);
        }

        public void SuspendNotifications() => suspended = true;

        public void ResumeNotifications()
        {
            suspended = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!suspended) base.OnCollectionChanged(e);
        }
    }

    public interface IGroup
    {
        object Key { get; }

        IGroup ParentGroup { get; }

        IEnumerable<IGroup> Subgroups { get; }

        bool HasSubgroups { get; }
    }

    public interface IGroupDescriptor
    {
        string Member { get; }

        ListSortDirection? SortDirection { get; set; }
    }

    public class GroupDescriptor<TElement, TKey, TSortingKey> : IGroupDescriptor
    {
        public string Member => null;

        public Expression<Func<TElement, TKey>> GroupingExpression { get; set; }

        public Expression<Func<IGrouping<TKey, TElement>, TSortingKey>> GroupSortingExpression { get; set; }

        public object DisplayContent { get; set; }

        public ListSortDirection? SortDirection { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<AggregateFunction> AggregateFunctions { get; } = new System.Collections.ObjectModel.ObservableCollection<AggregateFunction>();
    }

    public interface IFilterDescriptor
    {
        Expression CreateFilterExpression(Expression instance);
    }

    public abstract class FilterDescriptorBase : IFilterDescriptor, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Expression CreateFilterExpression(Expression instance) => CreateFilterExpression((ParameterExpression)instance);

        protected abstract Expression CreateFilterExpression(ParameterExpression parameterExpression);

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        DoesNotContain,
        IsContainedIn,
        IsNotContainedIn,
    }

    /// <summary>Member/operator/value filter; the stand-in builds no expression for it.</summary>
    public class FilterDescriptor : FilterDescriptorBase
    {
        public string Member { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value { get; set; }

        public bool IsCaseSensitive { get; set; }

        public Type MemberType { get; set; }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression) => Expression.Constant(true);
    }

    public abstract class AggregateFunction
    {
        public string Caption { get; set; }

        public string ResultFormatString { get; set; }
    }

    public class AggregateFunction<TElement, TResult> : AggregateFunction
    {
        public Expression<Func<IEnumerable<TElement>, TResult>> AggregationExpression { get; set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using Telerik.Windows.Data;

    public class MemberColumnFilterDescriptor : FilterDescriptor
    {
        public MemberColumnFilterDescriptor(GridViewColumn column)
        {
            Column = column;
        }

        public GridViewColumn Column { get; }
    }
}
