/*
 * An abstract list box that shows entity objects from a DataContextConnection and opens forms to
 * edit or add them by publishing ShowFormEvent through the EventAggregator. Changes to
 * ModelEntityName, ListName, SortDescending and Condition go through static callbacks that call
 * ReloadItems(false), and the name callbacks first call UpdatePermissions. Derived types supply
 * the actual loading and the reactions to connection and selection changes. OnItemsLoading and
 * OnItemsLoaded bracket a load by toggling IsLoading. UpdateStatus combines selection, loading,
 * hover, focus and insert permission into the ShowEditIcon, ShowDeleteIcon and ShowAddIcon flags,
 * then raises StatusChanged. BuildQuery turns Condition, a space-separated filter and the sort
 * direction into one query string for derived types to run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using Telerik.Windows.Controls;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls.ModelEntityControls;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Derived types must implement ReloadItems(bool), OnDataContextConnectionChanged and
    /// OnSelectedEntityObjectChanged; the rest of the selection, icon and form handling is shared
    /// here.
    /// </summary>
    public abstract class ListBase : ListBox, ISelector
    {
        /// <summary>
        /// Raised by OnItemsLoaded after IsLoading is cleared and NumberOfItems is refreshed, so
        /// handlers see the final count.
        /// </summary>
        public event EventHandler<EventArgs> ItemsLoaded;
        /// <summary>
        /// Raised by OnItemsLoading after IsLoading is set to true, so the icons are already hidden
        /// when handlers run.
        /// </summary>
        public event EventHandler<EventArgs> ItemsLoading;
        /// <summary>
        /// Raised only through OnErrorOccured, which wraps the message text in an ErrorEventArgs.
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorOccured;

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        /// <summary>
        /// On change, UpdatePermissions runs before the derived handler, so HasInsertPermission
        /// already matches the new connection when the subclass reacts.
        /// </summary>
        public static readonly DependencyProperty DataContextConnectionProperty =
            DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection),
            typeof(ListBase), new PropertyMetadata(null, OnDataContextConnectionChanged));

        public Data.EntityObject SelectedEntityObject
        {
            get { return (Data.EntityObject)GetValue(SelectedEntityObjectProperty); }
            set { SetValue(SelectedEntityObjectProperty, value); }
        }

        /// <summary>
        /// On change, the derived handler runs before UpdateStatus, so the icon flags reflect any
        /// selection change that handler makes.
        /// </summary>
        public static readonly DependencyProperty SelectedEntityObjectProperty =
            DependencyProperty.Register("SelectedEntityObject", typeof(Data.EntityObject),
            typeof(ListBase), new PropertyMetadata(OnSelectedEntityObjectChanged));

        public bool AutoLoad
        {
            get { return (bool)GetValue(AutoLoadProperty); }
            set { SetValue(AutoLoadProperty, value); }
        }

        public static readonly DependencyProperty AutoLoadProperty =
            DependencyProperty.Register("AutoLoad", typeof(bool), typeof(ListBase),
            new PropertyMetadata(true));

        public string Target
        {
            get { return (string)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(string), typeof(ListBase),
            new PropertyMetadata(null));

        public string Dependencies
        {
            get { return (string)GetValue(DependenciesProperty); }
            set { SetValue(DependenciesProperty, value); }
        }

        public static readonly DependencyProperty DependenciesProperty =
            DependencyProperty.Register("Dependencies", typeof(string), typeof(ListBase),
            new PropertyMetadata(null));

        public bool SelectFirst
        {
            get { return (bool)GetValue(SelectFirstProperty); }
            set { SetValue(SelectFirstProperty, value); }
        }

        public static readonly DependencyProperty SelectFirstProperty =
            DependencyProperty.Register("SelectFirst", typeof(bool), typeof(ListBase),
            new PropertyMetadata(false));

        public string ModelEntityName
        {
            get { return (string)GetValue(ModelEntityNameProperty); }
            set { SetValue(ModelEntityNameProperty, value); }
        }

        /// <summary>
        /// BuildQuery and AddItem look this name up in the model's Entities. Changing it recomputes
        /// insert permission and then reloads without forcing.
        /// </summary>
        public static readonly DependencyProperty ModelEntityNameProperty =
            DependencyProperty.Register("ModelEntityName", typeof(string), typeof(ListBase),
            new PropertyMetadata(OnModelEntityNameChanged));

        public string ListName
        {
            get { return (string)GetValue(ListNameProperty); }
            set { SetValue(ListNameProperty, value); }
        }

        /// <summary>
        /// Serves as a fallback: when ModelEntityName gives no entity, the target entity of the
        /// entity view with this name is used for permissions and for AddItem.
        /// </summary>
        public static readonly DependencyProperty ListNameProperty =
            DependencyProperty.Register("ListName", typeof(string), typeof(ListBase),
            new PropertyMetadata(OnListNameChanged));

        public bool SortDescending
        {
            get { return (bool)GetValue(SortDescendingProperty); }
            set { SetValue(SortDescendingProperty, value); }
        }

        /// <summary>
        /// Chooses "Desc" or "Asc" in the Order By clause built by BuildQuery; a change triggers a
        /// non-forced reload.
        /// </summary>
        public static readonly DependencyProperty SortDescendingProperty =
            DependencyProperty.Register("SortDescending", typeof(bool), typeof(ListBase),
            new PropertyMetadata(OnSortDescendingChanged));

        /// <summary>
        /// Gets or sets a value that indicates the search condition to filter the list.
        /// </summary>
        public string Condition
        {
            // BuildQuery puts this text into the Where clause exactly as given, and a change
            // triggers a non-forced reload.
            get { return (string)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DaldaVia.Windows.Controls.ListBase.Condition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register("Condition", typeof(string), typeof(ListBase), new PropertyMetadata(OnConditionChanged));

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        /// <summary>
        /// Set only by OnItemsLoading and OnItemsLoaded in this class; while true, UpdateStatus
        /// hides all three icons.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register("IsLoading", typeof(bool), typeof(ListBase),
            new PropertyMetadata(false));

        /// <summary>
        /// Raised at the end of every UpdateStatus call, whether or not any icon flag actually
        /// changed.
        /// </summary>
        public event EventHandler<EventArgs> StatusChanged;

        public bool ShowEditIcon
        {
            get { return (bool)GetValue(ShowEditIconProperty); }
            set { SetValue(ShowEditIconProperty, value); }
        }

        /// <summary>
        /// UpdateStatus recomputes this value, so a value set from outside lasts only until the
        /// next status update.
        /// </summary>
        public static readonly DependencyProperty ShowEditIconProperty =
            DependencyProperty.Register("ShowEditIcon", typeof(bool), typeof(ListBase),
            new PropertyMetadata(false));

        public bool ShowAddIcon
        {
            get { return (bool)GetValue(ShowAddIconProperty); }
            set { SetValue(ShowAddIconProperty, value); }
        }

        public static readonly DependencyProperty ShowAddIconProperty =
            DependencyProperty.Register("ShowAddIcon", typeof(bool), typeof(ListBase),
            new PropertyMetadata(false));

        public bool ShowDeleteIcon
        {
            get { return (bool)GetValue(ShowDeleteIconProperty); }
            set { SetValue(ShowDeleteIconProperty, value); }
        }

        public static readonly DependencyProperty ShowDeleteIconProperty =
            DependencyProperty.Register("ShowDeleteIcon", typeof(bool), typeof(ListBase),
            new PropertyMetadata(false));

        public bool HasInsertPermission
        {
            get { return (bool)GetValue(HasInsertPermissionProperty); }
            set { SetValue(HasInsertPermissionProperty, value); }
        }

        /// <summary>
        /// The default of false keeps the add icon hidden until UpdatePermissions resolves an
        /// entity and evaluates its insert permission.
        /// </summary>
        public static readonly DependencyProperty HasInsertPermissionProperty =
            DependencyProperty.Register("HasInsertPermission", typeof(bool), typeof(ListBase),
            new PropertyMetadata(false));

        public int NumberOfItems
        {
            get { return (int)GetValue(NumberOfItemsProperty); }
            set { SetValue(NumberOfItemsProperty, value); }
        }

        /// <summary>
        /// Refreshed from Items.Count only in OnItemsLoaded, so it keeps its old value while a load
        /// is in progress.
        /// </summary>
        public static readonly DependencyProperty NumberOfItemsProperty =
            DependencyProperty.Register("NumberOfItems", typeof(int), typeof(ListBase), new PropertyMetadata(0));

        /// <summary>
        /// Executing it only clears SelectedEntityObject, SelectedItem and Tag; nothing is removed
        /// from the data source. AddItem also runs it when the new-item form is cancelled.
        /// </summary>
        public DelegateCommand DeleteSelectionCommand
        {
            get { return (DelegateCommand)GetValue(DeleteSelectionCommandProperty); }
            private set { SetValue(DeleteSelectionCommandProperty, value); }
        }

        public static readonly DependencyProperty DeleteSelectionCommandProperty =
            DependencyProperty.Register("DeleteSelectionCommand", typeof(DelegateCommand), typeof(ListBase), new PropertyMetadata(null));

        public DelegateCommand EditSelectionCommand
        {
            get { return (DelegateCommand)GetValue(EditSelectionCommandProperty); }
            private set { SetValue(EditSelectionCommandProperty, value); }
        }

        public static readonly DependencyProperty EditSelectionCommandProperty =
            DependencyProperty.Register("EditSelectionCommand", typeof(DelegateCommand), typeof(ListBase), new PropertyMetadata(null));

        /// <summary>
        /// The setter is protected and this class never assigns it, so it stays null unless a
        /// derived type sets it.
        /// </summary>
        public DelegateCommand AddItemCommand
        {
            get { return (DelegateCommand)GetValue(AddItemCommandProperty); }
            protected set { SetValue(AddItemCommandProperty, value); }
        }

        public static readonly DependencyProperty AddItemCommandProperty =
            DependencyProperty.Register("AddItemCommand", typeof(DelegateCommand), typeof(ListBase), new PropertyMetadata(null));

        public DelegateCommand ReloadItemsCommand
        {
            get { return (DelegateCommand)GetValue(ReloadItemsCommandProperty); }
            private set { SetValue(ReloadItemsCommandProperty, value); }
        }

        public static readonly DependencyProperty ReloadItemsCommandProperty =
            DependencyProperty.Register("ReloadItemsCommand", typeof(DelegateCommand), typeof(ListBase), new PropertyMetadata(null));

        /// <summary>
        /// These two flags are changed only by the handlers attached in OnApplyTemplate;
        /// UpdateStatus shows icons only when at least one of them is true.
        /// </summary>
        protected bool IsMouseOver { get; private set; }
        protected bool IsFocused { get; private set; }

        /// <summary>
        /// Creates the delete, edit and reload commands once per instance; AddItemCommand is not
        /// created here.
        /// </summary>
        public ListBase()
        {
            DeleteSelectionCommand = new DelegateCommand((o) =>
            {
                // Clearing SelectedEntityObject first runs its change callback, which calls the
                // derived handler and UpdateStatus.
                SelectedEntityObject = null;
                SelectedItem = null;
                Tag = null;
            });

            EditSelectionCommand = new DelegateCommand((o) =>
            {
                // With no selected entity object, the command does nothing.
                if (SelectedEntityObject != null)
                {
                    // The list is reloaded only when the form closes with OK, so a cancelled edit
                    // does not trigger a query.
                    Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> formClosed = (ShowFormEventResponse r, WindowPreviewClosedEventArgs windowPreviewClosedEventArgs) =>
                    {
                        if (r == ShowFormEventResponse.OK)
                        {
                            ReloadItems();
                        }
                    };

                    // The form is opened by the selected object's ObjectUuid and entity name
                    // rather than by the object instance, and the form-closed callback above is
                    // attached.
                    var showFormEventArgs = new ShowFormEventArgs(SelectedEntityObject.ObjectUuid, DataContextConnection, SelectedEntityObject.ModelEntityName, null, null, formClosed);
                    // Showing the form is left to whatever subscribes to ShowFormEvent; this
                    // control only publishes the request.
                    EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(showFormEventArgs);
                }
            });

            ReloadItemsCommand = new DelegateCommand((o) =>
            {
                ReloadItems();
            });
        }

        /// <summary>
        /// Public entry point for the reload command and AddItemToList. It passes forceReload =
        /// true, while the property-change callbacks pass false.
        /// </summary>
        public virtual void ReloadItems()
        {
            ReloadItems(true);
        }

        /// <summary>
        /// The property-change callbacks in this class always pass false.
        /// </summary>
        protected abstract void ReloadItems(bool forceReload);
        protected abstract void OnDataContextConnectionChanged(DependencyPropertyChangedEventArgs e);
        protected abstract void OnSelectedEntityObjectChanged(DependencyPropertyChangedEventArgs e);

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Hover, focus and selection changes each refresh the icon flags, so the edit, add and
        /// delete icons follow the pointer and the keyboard focus.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            MouseEnter += new System.Windows.Input.MouseEventHandler((object sender, System.Windows.Input.MouseEventArgs e) =>
            {
                IsMouseOver = true;
                UpdateStatus();
            });

            MouseLeave += new System.Windows.Input.MouseEventHandler((object sender, System.Windows.Input.MouseEventArgs e) =>
            {
                IsMouseOver = false;
                UpdateStatus();
            });

            // GotFocus and LostFocus are routed events, so focus moving into or out of a child
            // element such as an item also updates IsFocused.
            GotFocus += new RoutedEventHandler((object sender, RoutedEventArgs e) =>
            {
                IsFocused = true;
                UpdateStatus();
            });

            LostFocus += new RoutedEventHandler((object sender, RoutedEventArgs e) =>
            {
                IsFocused = false;
                UpdateStatus();
            });

            // The edit and add icons depend on SelectedIndex, so every selection change recomputes
            // them.
            SelectionChanged += new SelectionChangedEventHandler((object sender, SelectionChangedEventArgs e) =>
            {
                UpdateStatus();
            });
        }

        /// <summary>
        /// Permissions are recomputed before the derived handler runs, so the handler sees the new
        /// HasInsertPermission.
        /// </summary>
        private static void OnDataContextConnectionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ListBase control = (ListBase)dependencyObject;
            control.UpdatePermissions();
            control.OnDataContextConnectionChanged(e);
        }

        private static void OnSelectedEntityObjectChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ListBase control = (ListBase)dependencyObject;
            control.OnSelectedEntityObjectChanged(e);
            control.UpdateStatus();
        }

        /// <summary>
        /// A new entity name can change both the insert permission and the list contents, so both
        /// are refreshed in that order.
        /// </summary>
        private static void OnModelEntityNameChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ListBase control = (ListBase)dependencyObject;
            control.UpdatePermissions();
            control.ReloadItems(false);
        }

        /// <summary>
        /// The sort direction only affects the query, so the list is reloaded without forcing and
        /// permissions are left as they are.
        /// </summary>
        private static void OnSortDescendingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ListBase control = (ListBase)dependencyObject;
            control.ReloadItems(false);
        }

        private static void OnConditionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ListBase control = (ListBase)dependencyObject;
            control.ReloadItems(false);
        }

        /// <summary>
        /// ListName is the fallback source for the entity in UpdatePermissions, so it is
        /// re-evaluated here before the reload.
        /// </summary>
        private static void OnListNameChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            ListBase control = (ListBase)dependencyObject;
            control.UpdatePermissions();
            control.ReloadItems(false);
        }

        /// <summary>
        /// Resolves an entity from ModelEntityName, or else from the target entity of the ListName
        /// view. When there is no connection or no entity can be resolved, HasInsertPermission
        /// keeps its previous value and no status update happens.
        /// </summary>
        private void UpdatePermissions()
        {
            if (DataContextConnection != null)
            {
                Data.DataModel.ModelEntityBase entity = null;

                if (!string.IsNullOrEmpty(ModelEntityName) && DataContextConnection.DataContext.Model.Entities.Contains(ModelEntityName))
                {
                    entity = DataContextConnection.DataContext.Model.Entities[ModelEntityName];
                }

                if (entity == null && !string.IsNullOrEmpty(ListName) && DataContextConnection.DataContext.Model.EntityViews.Contains(ListName))
                {
                    entity = DataContextConnection.DataContext.Model.EntityViews[ListName].TargetEntity;
                }

                if (entity != null)
                {
                    bool? hasInsertPermission = PermissionEvaluator.HasModelEntityPermission(DataContextConnection.DataContext, entity, PermissionType.Insert);
                    // A null result from the evaluator counts as permitted: null gives true, true
                    // gives true, and only false gives false.
                    HasInsertPermission = !hasInsertPermission.HasValue || hasInsertPermission.Value;
                    UpdateStatus();
                }
            }
        }

        /// <summary>
        /// IsLoading is cleared before UpdateStatus so the icons can appear again. NumberOfItems is
        /// assigned after that call, so StatusChanged handlers raised by it still see the previous
        /// count.
        /// </summary>
        protected virtual void OnItemsLoaded()
        {
            IsLoading = false;
            UpdateStatus();
            NumberOfItems = Items.Count;

            if (ItemsLoaded != null)
            {
                ItemsLoaded(this, new EventArgs());
            }
        }

        /// <summary>
        /// IsLoading is set before UpdateStatus, so all three icons are hidden for the whole load.
        /// </summary>
        protected virtual void OnItemsLoading()
        {
            IsLoading = true;
            UpdateStatus();

            if (ItemsLoading != null)
            {
                ItemsLoading(this, new EventArgs());
            }
        }

        protected virtual void OnStatusChanged()
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Runs after a new item's form closes with OK. It forces a reload and then selects the new
        /// object, whose change callback updates the derived selection and the icons.
        /// </summary>
        protected virtual void AddItemToList(Data.EntityObject entityObject)
        {
            ReloadItems();
            SelectedEntityObject = entityObject;
        }

        /// <summary>
        /// Does nothing when no handler is attached; the error is not logged here.
        /// </summary>
        protected virtual void OnErrorOccured(string error)
        {
            if (ErrorOccured != null)
            {
                ErrorOccured(this, new ErrorEventArgs(error));
            }
        }

        /// <summary>
        /// Example: with SelectedIndex 2, not loading and the pointer over the list, edit and
        /// delete are shown and add is hidden. With SelectedIndex -1, focused, and
        /// HasInsertPermission true, only add is shown. The add icon never appears while an item is
        /// selected.
        /// </summary>
        protected virtual void UpdateStatus()
        {
            ShowEditIcon = SelectedIndex >= 0 && !IsLoading && (IsMouseOver || IsFocused);
            ShowDeleteIcon = ShowEditIcon;
            ShowAddIcon = SelectedIndex < 0 && !IsLoading && (IsMouseOver || IsFocused) && HasInsertPermission;

            OnStatusChanged();
        }

        /// <summary>
        /// Assumes DataContextConnection is set and that ModelEntityName names an entity, because
        /// the Entities indexer is used without a Contains check. Example: Condition "X", filter
        /// "ab cd", no display expression, DisplayMemberPath Name, ascending, gives "From Current
        /// In E Where (X) And ((Current.Name + '') Like '%ab%' And (Current.Name + '') Like '%cd%')
        /// Order By :DisplayValue(Current) Asc Select Current".
        /// </summary>
        protected string BuildQuery(string filter, string displayExpression)
        {
            Data.DataModel.ModelEntityBase entity = DataContextConnection.DataContext.Model.Entities[ModelEntityName];
            string whereClause = string.Empty;

            if (!string.IsNullOrEmpty(Condition))
            {
                whereClause = Condition;
            }

            if (!string.IsNullOrEmpty(filter))
            {
                if (!string.IsNullOrEmpty(whereClause))
                {
                    // The existing condition is wrapped in parentheses before the filter terms are
                    // joined with And, so an Or inside Condition does not combine with the filter
                    // terms.
                    whereClause = string.Format("({0}) And ", whereClause);
                }

                // The filter is split on single spaces only, so "a  b" yields an empty middle
                // part, which becomes a Like '%%' term.
                string[] filterParts = filter.Split(' ');
                whereClause += "(";
                bool first = true;

                foreach (string filterPart in filterParts)
                {
                    if (!first)
                    {
                        whereClause += " And ";
                    }

                    // Backslash-prefixing backslashes and single quotes keeps typed text inside
                    // the string literal; O'Neil becomes O\'Neil. The % and _ wildcards are not
                    // escaped, so they still act as wildcards inside Like.
                    string filterLiteral = EscapeStringLiteral(filterPart);

                    if (!string.IsNullOrEmpty(displayExpression))
                    {
                        // The display expression goes into the query unescaped; only the typed
                        // filter text is escaped.
                        whereClause += string.Format("({0} + '') Like '%{1}%'", displayExpression, filterLiteral);
                    }
                    else
                    {
                        whereClause += string.Format("(Current.{0} + '') Like '%{1}%'", DisplayMemberPath, filterLiteral);
                    }

                    first = false;
                }

                whereClause += ")";
            }

            // When there is no where clause, the Where slot becomes an empty string. The display
            // expression, or :DisplayValue(Current) when none is given, serves as the sort key.
            return string.Format("From Current In {0} {2} Order By {3} {1} Select Current", entity.Name, SortDescending ? "Desc" : "Asc",
                string.IsNullOrEmpty(whereClause) ? string.Empty : "Where " + whereClause,
                string.IsNullOrEmpty(displayExpression) ? ":DisplayValue(Current)" : displayExpression);
        }

        /// <summary>
        /// Delegates the escaping to ConditionBuilder.EscapeTCQLString.
        /// </summary>
        private static string EscapeStringLiteral(string value)
        {
            return ConditionBuilder.EscapeTCQLString(value);
        }

        /// <summary>
        /// Creates a new object of the resolved entity and pre-fills defaultText when nothing is
        /// selected. It copies matching relation values from a DependencyEntityObject DataContext,
        /// then opens the object's form. DataContextConnection is used without a null check.
        /// </summary>
        protected void AddItem(string defaultText)
        {
            string entityName = ModelEntityName;

            // ListName is consulted only when ModelEntityName is empty. This differs from
            // UpdatePermissions, which also falls back when a non-empty name is not in the model.
            if (string.IsNullOrEmpty(entityName) && !string.IsNullOrEmpty(ListName) && DataContextConnection.DataContext.Model.EntityViews.Contains(ListName))
            {
                entityName = DataContextConnection.DataContext.Model.EntityViews[ListName].TargetEntity.Name;
            }

            if (!string.IsNullOrEmpty(entityName))
            {
                var newEntityObject = DataContextConnection.DataContext.Model.Entities[entityName].CreateEntityObject<Data.EntityObject>(DataContextConnection.DataContext.Environment);

                // The default text is applied only when nothing is selected and the entity's
                // default display property exists in its property collection.
                if (!string.IsNullOrEmpty(defaultText) && SelectedIndex < 0 && !string.IsNullOrEmpty(newEntityObject.Entity.DefaultDisplayPropertyName)
                    && newEntityObject.Entity.Properties.Contains(newEntityObject.Entity.DefaultDisplayPropertyName))
                {
                    var defaultDisplayProperty = newEntityObject.Entity.Properties[newEntityObject.Entity.DefaultDisplayPropertyName];

                    if (defaultDisplayProperty is TextProperty)
                    {
                        newEntityObject.SetMember(newEntityObject.Entity.DefaultDisplayPropertyName, defaultText);
                    }
                    else if (defaultDisplayProperty is CalculatedProperty)
                    {
                        // For a calculated display property, the text goes into the first
                        // non-relation TextProperty that its compiled formula reads; the break
                        // stops at that one member.
                        foreach (IAstMemberAccessNode expressionProperty in ((CalculatedProperty)defaultDisplayProperty).CompiledFormula.MemberAccesses)
                        {
                            if (!expressionProperty.IsRelation && newEntityObject.Entity.Properties.Contains(expressionProperty.Member))
                            {
                                var defaultProperty = newEntityObject.Entity.Properties[expressionProperty.Member];

                                if (defaultProperty is TextProperty)
                                {
                                    newEntityObject.SetMember(defaultProperty.Name, defaultText);
                                    break;
                                }
                            }
                        }
                    }
                }

                // When the control's DataContext is a DependencyEntityObject, each relation of
                // that object which the new entity also has, matched by name, is copied onto the
                // new object.
                Data.DependencyEntityObject dependencyEntityObject = DataContext as Data.DependencyEntityObject;

                if (dependencyEntityObject != null)
                {
                    foreach (Data.DataModel.Relation relation in dependencyEntityObject.EntityObject.Entity.Relations)
                    {
                        if (newEntityObject.Entity.Relations.Contains(relation.Name))
                        {
                            newEntityObject.SetMember(relation.Name, dependencyEntityObject.GetMember(relation.Name));
                        }
                    }
                }

                // OK reloads the list and selects the new object, Cancel clears the selection
                // through DeleteSelectionCommand, and any other response leaves the list
                // unchanged.
                Action<ShowFormEventResponse, WindowPreviewClosedEventArgs> formClosed = (ShowFormEventResponse r, WindowPreviewClosedEventArgs windowPreviewClosedEventArgs) =>
                {
                    if (r == ShowFormEventResponse.OK)
                    {
                        AddItemToList(newEntityObject);
                    }
                    else if (r == ShowFormEventResponse.Cancel)
                    {
                        DeleteSelectionCommand.Execute(null);
                    }
                };
                var showFormEventArgs = new ShowFormEventArgs(newEntityObject, DataContextConnection, newEntityObject.ModelEntityName, null, null, formClosed);
                EventAggregator.Instance.GetEvent<ShowFormEvent>().Publish(showFormEventArgs);
            }
            else
            {
                // Reached when neither ModelEntityName nor ListName yields an entity name; the
                // error is logged and shown to the user, and no form is opened.
                Common.Logger.Write(Common.LogLevel.Error, "Could not determine the type of the entity object to create when adding a new item in a LookupComboBox.");
                ErrorDialog.ShowMessage("Could not determine the type of the entity object to create.", null);
            }
        }
    }
}
