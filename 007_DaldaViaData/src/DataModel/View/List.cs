/*
 * Defines a list view with its columns, groups, view actions and list actions, plus settings for
 * querying, editing, sorting and filtering. Each setting raises PropertyChanged when set, and the
 * constructor creates the four collections and hooks their CollectionChanged events. Those hooks
 * attach a handler to every item added and detach it from every item removed. An edit inside any
 * column, group or action, or inside the filter form, is therefore reported as a change of the
 * matching List property. Adding or removing items raises no notification of its own here; only
 * property changes of the items do.
 */
using System;
using System.Windows.Markup;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Newtonsoft.Json;
using DaldaVia.Data.DataModel.Reports;
using System.Collections.Specialized;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// ContentProperty lets XAML child elements of a List go straight into Columns.
    /// </summary>
    [ContentProperty("Columns")]
    [DataContract]
    public class List : View
    {
        public List() => InitializeObject();

        /// <summary>
        /// Within this class only the constructor assigns this collection, so the change hook
        /// attached there stays in place for the object's lifetime.
        /// </summary>
        [DefaultValue(null)]
        public ObservableCollection<Cell> Columns { get; private set; }

        [DefaultValue(null)]
        public ObservableCollection<Group> Groups { get; private set; }

        [DefaultValue(null)]
        public ObservableCollection<ViewAction> ViewActions { get; private set; }

        [DefaultValue(null)]
        public ObservableCollection<ListAction> Actions { get; private set; }

        #region Properties
        string editFormName;
        [DefaultValue(null)]
        public string EditFormName
        {
            get { return editFormName; }
            set
            {
                editFormName = value;
                OnPropertyChanged(nameof(EditFormName));
            }
        }

        string query;
        [DefaultValue(null)]
        public string Query
        {
            get { return query; }
            set
            {
                query = value;
                OnPropertyChanged(nameof(Query));
            }
        }

        string scriptSource;
        [DefaultValue(null)]
        public string ScriptSource
        {
            get { return scriptSource; }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged only when the text
                // actually changes.
                if (scriptSource != value)
                {
                    scriptSource = value;
                    OnPropertyChanged(nameof(ScriptSource));
                }
            }
        }

        bool autoGenerateColumns;
        [DefaultValue(false)]
        public bool AutoGenerateColumns
        {
            get { return autoGenerateColumns; }
            set
            {
                autoGenerateColumns = value;
                OnPropertyChanged(nameof(AutoGenerateColumns));
            }
        }

        bool allowEdit;
        public bool AllowEdit
        {
            get { return allowEdit; }
            set
            {
                allowEdit = value;
                OnPropertyChanged(nameof(AllowEdit));
            }
        }

        bool allowDelete;
        public bool AllowDelete
        {
            get { return allowDelete; }
            set
            {
                allowDelete = value;
                OnPropertyChanged(nameof(AllowDelete));
            }
        }

        /// <summary>
        /// Nullable, so an unset value is kept apart from an explicit false; null is also the
        /// declared default.
        /// </summary>
        bool? allowAdd;
        [DefaultValue(null)]
        public bool? AllowAdd
        {
            get { return allowAdd; }
            set
            {
                allowAdd = value;
                OnPropertyChanged(nameof(AllowAdd));
            }
        }

        bool? allowCopy;
        [DefaultValue(null)]
        public bool? AllowCopy
        {
            get { return allowCopy; }
            set
            {
                allowCopy = value;
                OnPropertyChanged(nameof(AllowCopy));
            }
        }

        string editModelEntityName;
        [DefaultValue(null)]
        public string EditModelEntityName
        {
            get { return editModelEntityName; }
            set
            {
                editModelEntityName = value;
                OnPropertyChanged(nameof(EditModelEntityName));
            }
        }

        string editProperty;
        [DefaultValue(null)]
        public string EditProperty
        {
            get { return editProperty; }
            set
            {
                editProperty = value;
                OnPropertyChanged(nameof(EditProperty));
            }
        }

        Form filter;
        [DefaultValue(null)]
        public Form Filter
        {
            get { return filter; }
            // The handler is moved from the old form to the new one before the field is replaced.
            // A replaced form then stops reporting Filter changes, and assigning the same form
            // again still leaves one subscription.
            set
            {
                if (filter != null)
                    filter.PropertyChanged -= FilterPropertyChanged;

                filter = value;

                if (filter != null)
                    filter.PropertyChanged += FilterPropertyChanged;

                OnPropertyChanged(nameof(Filter));
            }
        }

        EditMode editMode;
        [DefaultValue(EditMode.None)]
        public EditMode EditMode
        {
            get { return editMode; }
            set
            {
                editMode = value;
                OnPropertyChanged(nameof(EditMode));
            }
        }

        string rowBackground;
        [DefaultValue(null)]
        public string RowBackground
        {
            get { return rowBackground; }
            set
            {
                rowBackground = value;
                OnPropertyChanged(nameof(RowBackground));
            }
        }

        /// <summary>
        /// This is a string rather than a bool, and the value is stored and reported as given with
        /// no parsing here.
        /// </summary>
        string allowSort;
        [DefaultValue(null)]
        public string AllowSort
        {
            get { return allowSort; }
            set
            {
                allowSort = value;
                OnPropertyChanged(nameof(AllowSort));
            }
        }

        /// <summary>
        /// JsonIgnore keeps this member, and the other obsolete signature members, out of JSON
        /// output.
        /// </summary>
        [JsonIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Obsolete("Use embedded signatures instead.")]
        public byte[] Signature { get; set; }
        
        bool executeOnOpen;
        /// <summary>
        /// DefaultValue only describes the default to serializers and designers. InitializeObject
        /// sets the field to true so that the object really starts that way.
        /// </summary>
        [DefaultValue(true)]
        public bool ExecuteOnOpen
        {
            get { return executeOnOpen; }
            set
            {
                executeOnOpen = value;
                OnPropertyChanged(nameof(ExecuteOnOpen));
            }
        }

        string sortExpression;
        [DefaultValue(null)]
        public string SortExpression
        {
            get { return sortExpression; }
            set
            {
                sortExpression = value;
                OnPropertyChanged(nameof(SortExpression));
            }
        }

        SortDirection? sortDirection;
        [DefaultValue(null)]
        public SortDirection? SortDirection
        {
            get { return sortDirection; }
            set
            {
                sortDirection = value;
                OnPropertyChanged(nameof(SortDirection));
            }
        }

        [JsonIgnore]
        [DefaultValue(null)]
        [Obsolete("Use embedded python signatures instead")]
        public string EncodedSignature { get; set; }

        [JsonIgnore]
        [DefaultValue(null)]
        [Obsolete("Use embedded python signatures instead")]
        public string Thumbprint { get; set; }
        #endregion



        /// <summary>
        /// Runs from the constructor. Each collection is created before its handler is attached,
        /// and the collections start empty, so every item that is ever added gets tracked.
        /// </summary>
        private void InitializeObject()
        {
            ExecuteOnOpen = true;
            Columns = new ObservableCollection<Cell>();

            Columns.CollectionChanged += ColumnsCollectionChanged;
            Groups = new ObservableCollection<Group>();
            Groups.CollectionChanged += GroupsCollectionChanged;
            ViewActions = new ObservableCollection<ViewAction>();
            ViewActions.CollectionChanged += ViewActionsCollectionChanged;
            Actions = new ObservableCollection<ListAction>();
            Actions.CollectionChanged += ActionsCollectionChanged;
        }

        /// <summary>
        /// Uses NewItems and OldItems rather than the action type, so Add, Remove, Replace and Move
        /// each attach and detach correctly. The null checks cover actions that carry no item list.
        /// </summary>
        private void ColumnsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Cell item in e.NewItems)
                    item.PropertyChanged += ColumnPropertyChanged;

            if (e.OldItems != null)
                foreach (Cell item in e.OldItems)
                    item.PropertyChanged -= ColumnPropertyChanged;
        }

        /// <summary>
        /// Any property change on any column is reported as a change of Columns; the sender and the
        /// changed name are not passed on.
        /// </summary>
        private void ColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Columns));
        }

        private void GroupsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (Group item in e.NewItems)
                    item.PropertyChanged += GroupPropertyChanged;

            if (e.OldItems != null)
                foreach (Group item in e.OldItems)
                    item.PropertyChanged -= GroupPropertyChanged;
        }

        private void GroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Groups));
        }

        private void ViewActionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (ViewAction item in e.NewItems)
                    item.PropertyChanged += ViewActionsPropertyChanged;

            if (e.OldItems != null)
                foreach (ViewAction item in e.OldItems)
                    item.PropertyChanged -= ViewActionsPropertyChanged;
        }

        /// <summary>
        /// ViewActions and Actions keep separate handlers. A change in a ListAction is raised as
        /// Actions and a change in a ViewAction as ViewActions, never both.
        /// </summary>
        private void ActionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (ListAction item in e.NewItems)
                    item.PropertyChanged += ActionsPropertyChanged;

            if (e.OldItems != null)
                foreach (ListAction item in e.OldItems)
                    item.PropertyChanged -= ActionsPropertyChanged;
        }

        private void ViewActionsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ViewActions));
        }

        private void ActionsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Actions));
        }

        /// <summary>
        /// Raised for every property change on the current filter form, so a listener can treat
        /// edits to the form like the assignment of a new Filter.
        /// </summary>
        private void FilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Filter));
        }
    }
}
