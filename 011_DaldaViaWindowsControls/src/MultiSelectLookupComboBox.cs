/*
 * A WPF control that edits a many-to-many assignment: for one BackReferenceItem it lists the link
 * records pointing to it, and lets the user add or remove links to items picked in an inner
 * LookupComboBox. Once DataContextConnection, BackReference, Relation and BackReferenceItem are
 * all set, it finds the link entity through the back reference and queries its rows into
 * SelectedItems. When that query completes, it rebuilds ExtendedCondition, which excludes every
 * already linked item. Picking an item sets SelectedItem: the control saves a new link at once or,
 * while the drop-down is open, buffers it with check-box picks until the drop-down closes. Saves,
 * deletes and loads are asynchronous data-context calls observed on the dispatcher; saves and
 * deletes end by reloading the list. A job list keeps IsBusy true until every pending call has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Common;
using DaldaVia.UI.Common;
using DaldaVia.Data.DataModel;
using System.Reactive.Linq;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// The template must supply a LookupComboBox named PART_Combobox, because OnApplyTemplate
    /// subscribes to its Loaded event without a null check.
    /// </summary>
    [TemplatePart(Name = "PART_Combobox", Type = typeof(LookupComboBox))]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
    public class MultiSelectLookupComboBox : Control
    {
        #region Dependency properties

        /// <summary>
        /// This property and the next three share OnPropertyChanged, which reloads the links each
        /// time any of them changes, but only once all four have values.
        /// </summary>
        public static readonly DependencyProperty DataContextConnectionProperty = DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged)));
        public static readonly DependencyProperty BackReferenceProperty = DependencyProperty.Register("BackReference", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        public static readonly DependencyProperty RelationProperty = DependencyProperty.Register("Relation", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        public static readonly DependencyProperty BackReferenceItemProperty = DependencyProperty.Register("BackReferenceItem", typeof(EntityObject), typeof(MultiSelectLookupComboBox), new PropertyMetadata(new PropertyChangedCallback(OnPropertyChanged)));
        /// <summary>
        /// Setting a non-null value adds that item through AddSelectedItem; the control resets it
        /// to null afterwards, and the null change is ignored.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(EntityObject), typeof(MultiSelectLookupComboBox), new PropertyMetadata(new PropertyChangedCallback(OnSelectedItemChanged)));
        /// <summary>
        /// OnPropertyChanged fills this from the target of the Relation on the link entity;
        /// UpdateExtendedCondition uses it to build the '&lt;Name&gt;Uuid' member it compares
        /// against.
        /// </summary>
        public static readonly DependencyProperty AvailableItemsModelEntityNameProperty = DependencyProperty.Register("AvailableItemsModelEntityName", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(new PropertyChangedCallback(OnConditionChanged)));
        /// <summary>
        /// Appended to the link query's Where clause as 'And (...)' when not empty.
        /// </summary>
        public static readonly DependencyProperty AssignmentConditionProperty = DependencyProperty.Register("AssignmentCondition", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        /// <summary>
        /// Used both to order the link rows and as their DisplayValue; when empty, BuildQuery falls
        /// back to ':DisplayValue(C.&lt;Relation&gt;)'.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsDisplayExpressionProperty = DependencyProperty.Register("SelectedItemsDisplayExpression", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty ListNameProperty = DependencyProperty.Register("ListName", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));

        /// <summary>
        /// Holds the rows of the link query, each with the members ItemUuid, RelatedItem,
        /// DisplayValue and Group, not the related items themselves.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(ObservableCollection<EntityObject>), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedItemsCollectionViewSourceProperty = DependencyProperty.Register("SelectedItemsCollectionViewSource", typeof(ICollectionView), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        /// <summary>
        /// Names the member of the available items whose value decides which item check boxes
        /// SelectGroup toggles together.
        /// </summary>
        public static readonly DependencyProperty GroupByProperty = DependencyProperty.Register("GroupBy", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        /// <summary>
        /// When set, becomes the Group column of the link query; rows where it is null or empty get
        /// EmptyGroupHeader instead.
        /// </summary>
        public static readonly DependencyProperty AssignmentGroupByExpressionProperty = DependencyProperty.Register("AssignmentGroupByExpression", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty EmptyGroupHeaderProperty = DependencyProperty.Register("EmptyGroupHeader", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));

        /// <summary>
        /// True while jobList holds at least one entry; AddJob and RemoveJob are the only writers.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(MultiSelectLookupComboBox), new PropertyMetadata(false));

        public static readonly DependencyProperty DeleteItemCommandProperty = DependencyProperty.Register("DeleteItemCommand", typeof(DelegateCommand), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectGroupCommandProperty = DependencyProperty.Register("SelectGroupCommand", typeof(DelegateCommand), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectItemCommandProperty = DependencyProperty.Register("SelectItemCommand", typeof(DelegateCommand), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));

        /// <summary>
        /// Holds Condition combined with one exclusion per linked item; UpdateExtendedCondition is
        /// its only writer.
        /// </summary>
        internal static readonly DependencyProperty ExtendedConditionProperty = DependencyProperty.Register("ExtendedCondition", typeof(string), typeof(MultiSelectLookupComboBox), new PropertyMetadata(null));
       
        #endregion

        /// <summary>
        /// Set in OnApplyTemplate; SelectGroup searches its visual tree for the check boxes.
        /// </summary>
        private LookupComboBox combobox;

        static MultiSelectLookupComboBox()
        {
            // Makes the control pick up the default style keyed on its own type, which supplies
            // the template with PART_Combobox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectLookupComboBox), new FrameworkPropertyMetadata(typeof(MultiSelectLookupComboBox)));
        }

        #region Constructor

        public MultiSelectLookupComboBox()
        {
            // The collection is created once here, and LoadSelectedItems clears and refills this
            // same instance, so the default view below stays attached to it.
            SelectedItems = new ObservableCollection<EntityObject>();
            SelectedItemsCollectionViewSource = System.Windows.Data.CollectionViewSource.GetDefaultView(SelectedItems);
            // The view groups the link rows by the property named USR_Group.
            SelectedItemsCollectionViewSource.GroupDescriptions.Add(new System.Windows.Data.PropertyGroupDescription("USR_Group"));
            // All three commands can always execute; the parameter is cast with 'as', so a
            // parameter of another type arrives as null.
            DeleteItemCommand = new DelegateCommand(o => this.DeleteItem(o as EntityObject), o => true);
            SelectGroupCommand = new DelegateCommand(o => this.SelectGroup(o as Guid?), o => true);
            SelectItemCommand = new DelegateCommand(o => this.SelectItem(o as CheckBox), o => true);

            PreviewKeyDown += (sender, e) => { if (e.Key == System.Windows.Input.Key.Return) { updateCounter = 0; } };

        }
        #endregion

        #region Public dependency properties

        public DataContextConnection DataContextConnection
        {
            get { return (DataContextConnection)GetValue(DataContextConnectionProperty); }
            set { SetValue(DataContextConnectionProperty, value); }
        }

        public string BackReference
        {
            get { return (string)GetValue(BackReferenceProperty); }
            set { SetValue(BackReferenceProperty, value); }
        }

        public string Relation
        {
            get { return (string)GetValue(RelationProperty); }
            set { SetValue(RelationProperty, value); }
        }

        public EntityObject BackReferenceItem
        {
            get { return (EntityObject)GetValue(BackReferenceItemProperty); }
            set { SetValue(BackReferenceItemProperty, value); }
        }

        public EntityObject SelectedItem
        {
            get { return (EntityObject)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public string AvailableItemsModelEntityName
        {
            get { return (string)GetValue(AvailableItemsModelEntityNameProperty); }
            set { SetValue(AvailableItemsModelEntityNameProperty, value); }
        }

        public string Condition
        {
            get { return (string)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        public string AssignmentCondition
        {
            get { return (string)GetValue(AssignmentConditionProperty); }
            set { SetValue(AssignmentConditionProperty, value); }
        }

        public string SelectedItemsDisplayExpression
        {
            get { return (string)GetValue(SelectedItemsDisplayExpressionProperty); }
            set { SetValue(SelectedItemsDisplayExpressionProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)GetValue(DisplayMemberPathProperty); }
            set { SetValue(DisplayMemberPathProperty, value); }
        }

        public string ListName
        {
            get { return (string)GetValue(ListNameProperty); }
            set { SetValue(ListNameProperty, value); }
        }

        public string GroupBy
        {
            get { return (string)GetValue(GroupByProperty); }
            set { SetValue(GroupByProperty, value); }
        }

        public string AssignmentGroupByExpression
        {
            get { return (string)GetValue(AssignmentGroupByExpressionProperty); }
            set { SetValue(AssignmentGroupByExpressionProperty, value); }
        }

        public string EmptyGroupHeader
        {
            get { return (string)GetValue(EmptyGroupHeaderProperty); }
            set { SetValue(EmptyGroupHeaderProperty, value); }
        }

        #endregion

        #region Public readonly dependency properties

        public ObservableCollection<EntityObject> SelectedItems
        {
            get { return (ObservableCollection<EntityObject>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public ICollectionView SelectedItemsCollectionViewSource
        {
            get { return (ICollectionView)GetValue(SelectedItemsCollectionViewSourceProperty); }
            set { SetValue(SelectedItemsCollectionViewSourceProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            private set { SetValue(IsBusyProperty, value); }
        }

        public DelegateCommand DeleteItemCommand
        {
            get { return (DelegateCommand)GetValue(DeleteItemCommandProperty); }
            private set { SetValue(DeleteItemCommandProperty, value); }
        }

        public DelegateCommand SelectGroupCommand
        {
            get { return (DelegateCommand)GetValue(SelectGroupCommandProperty); }
            private set { SetValue(SelectGroupCommandProperty, value); }
        }

        public DelegateCommand SelectItemCommand
        {
            get { return (DelegateCommand)GetValue(SelectItemCommandProperty); }
            private set { SetValue(SelectItemCommandProperty, value); }
        }

        #endregion

        #region Internal properties

        internal string ExtendedCondition
        {
            get { return (string)GetValue(ExtendedConditionProperty); }
            set { SetValue(ExtendedConditionProperty, value); }
        }

        #endregion

        /// <summary>
        /// Finds the inner lookup box and, once it is loaded, hooks the drop-down of its
        /// AutoCompleteComboBox, so picks made while it is open are buffered and saved together.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.combobox = this.GetTemplateChild("PART_Combobox") as LookupComboBox;

            combobox.Loaded += (sender, e) =>
            {
                // ChildrenOfType walks the loaded visual tree, so this lookup only works after
                // Loaded; if no AutoCompleteComboBox is found, picks are never buffered and each
                // one is saved at once.
                AutoCompleteComboBox autoCompleteComboBox = combobox.ChildrenOfType<AutoCompleteComboBox>().FirstOrDefault();
                if (autoCompleteComboBox != null)
                {
                    autoCompleteComboBox.DropDownClosed += (sender1, e1) =>
                        {
                            // ToArray takes a snapshot before Clear empties the buffer, so the
                            // items handed to AddItems stay intact; with nothing buffered,
                            // AddItems returns without doing anything.
                            AddItems(this.selectedCheckBoxItems.ToArray());
                            this.selectedCheckBoxItems.Clear();
                            dropDownIsOpen = false;
                        };
                    autoCompleteComboBox.DropDownOpened += (sender1, e1) =>
                        {
                            dropDownIsOpen = true;
                        };
                }
            };

        }

        /// <summary>
        /// Runs for each change of the four linking properties and, when all are set, reloads the
        /// link rows and works out which entity the available items belong to.
        /// </summary>
        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiSelectLookupComboBox control = (MultiSelectLookupComboBox)d;
            if (control.DataContextConnection != null && !string.IsNullOrEmpty(control.BackReference)
                && !string.IsNullOrEmpty(control.Relation) && control.BackReferenceItem != null)
            {
                try
                {
                    // The back reference names a relation on the link entity that points to
                    // BackReferenceItem's entity; its Parent is that link entity.
                    Relation backRelation = control.BackReferenceItem.Entity.FindRelationByBackReference(control.BackReference);
                    ModelEntityBase entity = (ModelEntityBase)backRelation.Parent;
                    // AvailableItemsModelEntityName is assigned only after this load starts;
                    // UpdateExtendedCondition reads it in the load's completion callback, which
                    // ObserveOnDispatcher delivers through the dispatcher.
                    control.LoadSelectedItems(entity, backRelation);
                    // Example: with a link entity whose relation 'Member' targets 'Person', this
                    // becomes 'Person'.
                    control.AvailableItemsModelEntityName = entity.Relations[control.Relation].Target.Name;
                }
                catch (Exception ex)
                {
                    // Errors from resolving the relations are shown and logged, and the control
                    // keeps its previous rows.
                    ErrorDialog.ShowErrorMessage(ex);
                    Logger.Write(LogLevel.Error, ex);
                }
            }
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiSelectLookupComboBox control = (MultiSelectLookupComboBox)d;
            if (control.SelectedItem != null)
                control.AddSelectedItem();
        }

        private static void OnConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiSelectLookupComboBox control = (MultiSelectLookupComboBox)d;
            // The condition is rebuilt from the current links whenever Condition changes.
            if (control.SelectedItems != null)
                control.UpdateExtendedCondition();
        }

        /// <summary>
        /// Joins Condition and one inequality per linked item into ExtendedCondition. Example:
        /// Condition 'Current.Active = True', entity name 'Person' and two links to A and B give
        /// '(Current.Active = True) And (Current.PersonUuid &lt;&gt; {A} And Current.PersonUuid
        /// &lt;&gt; {B})'; with no condition and no links the result is an empty string.
        /// </summary>
        private void UpdateExtendedCondition()
        {
            string internalCondition = string.Empty;
            // Each row's RelatedItem member is the linked item; the tripled braces in the format
            // produce a literal brace pair around its ObjectUuid.
            this.SelectedItems.ToList().ForEach(item =>
            { if (!string.IsNullOrEmpty(internalCondition)) internalCondition += " And "; internalCondition += string.Format("Current.{0}Uuid <> {{{1}}}", this.AvailableItemsModelEntityName, ((EntityObject)item.GetMember("RelatedItem")).ObjectUuid); });
            string extendedCondition = string.Empty;
            if (!string.IsNullOrEmpty(this.Condition)) extendedCondition = "(" + this.Condition + ")";
            if (!string.IsNullOrEmpty(internalCondition))
            {
                if (!string.IsNullOrEmpty(extendedCondition)) extendedCondition += " And ";
                extendedCondition += "(" + internalCondition + ")";
            }
            this.ExtendedCondition = extendedCondition;
        }

        #region Operations

        /// <summary>
        /// Replaces SelectedItems with the link rows for BackReferenceItem and, on completion,
        /// rebuilds ExtendedCondition. Rows arrive one by one on the dispatcher, so the list fills
        /// gradually.
        /// </summary>
        private void LoadSelectedItems(ModelEntityBase entity, Relation relation)
        {
            AddJob("loadSelectedItems");
            string query = BuildQuery(entity, relation);
            List<QueryParameter> parameters = new List<QueryParameter>();
            // The parameter name matches the placeholder BuildQuery writes into the Where clause.
            parameters.Add(new QueryParameter("@ItemObjectUuid", this.BackReferenceItem.ObjectUuid));
            try
            {
                // The list is emptied before the query starts, so it stays empty if the query
                // fails.
                this.SelectedItems.Clear();
                // On error, the job is removed but ExtendedCondition is not rebuilt; it is rebuilt
                // only when the query completes.
                DataContextConnection.DataContext
                    .SelectAsync(query, parameters).ObserveOnDispatcher().Subscribe(
                     item => this.SelectedItems.Add(item), ex => { ErrorDialog.ShowErrorMessage(ex); RemoveJob("loadSelectedItems"); }, () => {
                         UpdateExtendedCondition();
                         RemoveJob("loadSelectedItems");
                     });
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, "Could not load data form NamedFormList: " + ex.ToString());
                ErrorDialog.ShowErrorMessage(ex);
                RemoveJob("loadSelectedItems");
            }
        }

        /// <summary>
        /// Handles a newly picked SelectedItem: duplicates of an existing link are rejected with a
        /// message, picks made while the drop-down is open are buffered, and any other pick is
        /// saved at once.
        /// </summary>
        private void AddSelectedItem()
        {
            // Duplicates are found by comparing the pick's ObjectUuid with each row's RelatedItem;
            // on a duplicate the method returns before SelectedItem is reset.
            if (this.SelectedItems.FirstOrDefault(item => ((EntityObject)item.GetMember("RelatedItem")).ObjectUuid.Equals(this.SelectedItem.ObjectUuid)) != null)
            {
                ErrorDialog.ShowMessage(Properties.Resources.MultiSelectLookupComboBox_ItemAlreadyExists, null);
                return;
            }
            if (this.dropDownIsOpen)
            {
                // The buffer holds each ObjectUuid at most once, so picking the same item twice
                // while open adds it once.
                if (this.selectedCheckBoxItems.Count(i => i.ObjectUuid.Equals(this.SelectedItem.ObjectUuid)) == 0)
                    this.selectedCheckBoxItems.Add(this.SelectedItem);
            }
            else
            {
                this.AddItems(this.SelectedItem);
            }
            // Resetting to null clears the inner box for the next pick; OnSelectedItemChanged
            // ignores the null value.
            this.SelectedItem = null;
        }

        /// <summary>
        /// Creates one link record per item, each pointing to BackReferenceItem through the back
        /// relation and to the item through Relation. All records are saved in a single
        /// ChangeTracker, and the list is reloaded afterwards. An empty array returns before any
        /// job is added.
        /// </summary>
        private void AddItems(params EntityObject[] items)
        {
            if (items.Length == 0)
                return;
            AddJob("saveItem");

            try
            {
                Relation backRelation = this.BackReferenceItem.Entity.FindRelationByBackReference(this.BackReference);
                ModelEntityBase entity = (ModelEntityBase)backRelation.Parent;

                var changeTracker = new ChangeTracker();
                foreach (var item in items)
                {
                    EntityObject newEntity = entity.CreateEntityObject<EntityObject>();
                    newEntity.SetMember(backRelation.Name, this.BackReferenceItem);
                    newEntity.SetMember(this.Relation, item);
                    changeTracker.Add(newEntity);
                }
                // Each call saves its own link records, also while an earlier save is pending.
                this.DataContextConnection.DataContext.SaveChangesAsync(changeTracker)
                    .ObserveOnDispatcher().Subscribe(_ => { }, ex => { ErrorDialog.ShowErrorMessage(ex); RemoveJob("saveItem"); }, () =>
                    {
                        // The save job is removed before the reload job is added, so with nothing
                        // else pending IsBusy drops to false and returns to true within this
                        // callback.
                        RemoveJob("saveItem");
                        LoadSelectedItems(entity, backRelation);
                       
                    });
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
                Logger.Write(LogLevel.Error, ex);
                RemoveJob("saveItem");
                this.SelectedItem = null;
            }
        }

        /// <summary>
        /// Deletes the link record behind one row: it loads the record by the row's ItemUuid,
        /// deletes it, then reloads the list. Each failure path removes the job and clears
        /// SelectedItem.
        /// </summary>
        private void DeleteItem(EntityObject item)
        {
            AddJob("deleteItem");
            try
            {
                Relation backRelation = this.BackReferenceItem.Entity.FindRelationByBackReference(this.BackReference);
                ModelEntityBase entity = (ModelEntityBase)backRelation.Parent;

                // ItemUuid is the link record's own uuid, from the '.ItemUuid = C.<entity>Uuid'
                // column built in BuildQuery.
                DataContextConnection.DataContext.SelectSingleAsync(new EntityObjectProxy((Guid)item.GetMember("ItemUuid"), entity.Name), false)
                    .ObserveOnDispatcher().Subscribe(
                        (EntityObject itemToDelete) =>
                        {
                            // The delete is started only after the record has been fetched, so a
                            // failed fetch deletes nothing.
                            DataContextConnection.DataContext.DeleteObjectAsync(itemToDelete).ObserveOnDispatcher()
                                .Subscribe(_ => { }, ex => { ErrorDialog.ShowErrorMessage(ex); RemoveJob("deleteItem"); this.SelectedItem = null; },
                                    () =>
                                    {
                                        RemoveJob("deleteItem");
                                        this.SelectedItem = null;
                                        LoadSelectedItems(entity, backRelation);

                                    });
                        }, ex => { ErrorDialog.ShowErrorMessage(ex); RemoveJob("deleteItem"); this.SelectedItem = null; });
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
                Logger.Write(LogLevel.Error, ex);
                RemoveJob("deleteItem");
                this.SelectedItem = null;
            }
        }

        /// <summary>
        /// Copies the checked state of a group header check box onto every item check box in the
        /// same group, and updates the buffer through SelectItem. A null group does nothing.
        /// </summary>
        private void SelectGroup(Guid? group)
        {
            if (group.HasValue)
            {
                // The inner combobox must contain at least one Popup, since First is used; header
                // check boxes carry a Guid tag, and item check boxes carry an EntityObject tag.
                var checkBoxList = this.combobox.ChildrenOfType<System.Windows.Controls.Primitives.Popup>().First().Child.ChildrenOfType<CheckBox>();
                var groupHeaderCheckBoxes = checkBoxList.Where(c => c.Tag != null && c.Tag is Guid);
                var itemCheckBoxes = checkBoxList.Where(c => c.Tag != null && c.Tag is EntityObject);
                var sourceCheckBox = groupHeaderCheckBoxes.FirstOrDefault(c => (Guid)c.Tag == group.Value);
                // The group Guid must also be the ObjectUuid of one listed item; that item's
                // GroupBy value defines the group.
                var sourceCheckBoxTag = itemCheckBoxes.FirstOrDefault(c => ((EntityObject)c.Tag).ObjectUuid == group.Value);
                // If either the header or that item is not found, nothing changes.
                if (sourceCheckBox != null && sourceCheckBoxTag != null)
                {
                    bool? value = sourceCheckBox.IsChecked;
                    object groupValue = ((EntityObject)sourceCheckBoxTag.Tag).GetMember(GroupBy);
                    // Group values are compared by value with object.Equals.
                    itemCheckBoxes.Where(c => object.Equals(((EntityObject)c.Tag).GetMember(GroupBy), groupValue)).ToList().ForEach(c =>
                        {
                            // The header's state is copied as is, including null, and SelectItem
                            // treats null as unchecked.
                            c.IsChecked = value;
                            SelectItem(c);
                        }
                        );
                }
            }
        }

        /// <summary>
        /// Keeps the buffer in step with one item check box: checked adds its tagged item unless an
        /// item with the same ObjectUuid is already there; unchecked removes it.
        /// </summary>
        private void SelectItem(CheckBox checkBox)
        {
            var item = checkBox.Tag as EntityObject;
            if (checkBox.IsChecked ?? false)
            {
                if (this.selectedCheckBoxItems.Count(i => i.ObjectUuid.Equals(item.ObjectUuid)) == 0)
                    this.selectedCheckBoxItems.Add(item);
            }
            else
            {
                var itemToRemove = this.selectedCheckBoxItems.FirstOrDefault(i => i.ObjectUuid.Equals(item.ObjectUuid));
                if (itemToRemove != null)
                    this.selectedCheckBoxItems.Remove(itemToRemove);
            }
        }

        private string BuildQuery(ModelEntityBase entity, Relation relation)
        {
            // Placeholder 5 is either empty or 'And (AssignmentCondition)'; placeholder 6 is an
            // empty string literal or an Iif that substitutes EmptyGroupHeader, placed between
            // single quotes as is, when the group expression is null or empty.
            string query = string.Format("From C In {0} Where (C.{1}.{2}Uuid = @ItemObjectUuid) {5} Order By {3} Select New With {{ .ItemUuid = C.{0}Uuid, .RelatedItem = C.{4}, .DisplayValue = {3}, .Group = {6} }}"
                                                , entity.Name, relation.Name, this.BackReferenceItem.Entity.Name
                                                , string.IsNullOrEmpty(this.SelectedItemsDisplayExpression) ? ":DisplayValue(C." + this.Relation + ")" : this.SelectedItemsDisplayExpression
                                                , this.Relation
                                                , string.IsNullOrEmpty(this.AssignmentCondition) ? string.Empty : "And (" + this.AssignmentCondition + ")"
                                                , string.IsNullOrEmpty(this.AssignmentGroupByExpression) ? "\"\"" : ":Iif(:IsNullOrEmpty(" + this.AssignmentGroupByExpression + ") = True, '" + this.EmptyGroupHeader + "', " + this.AssignmentGroupByExpression + ")"
                                                        );
            return query;
        }


        /// <summary>
        /// One entry per pending asynchronous job, so duplicate keys are allowed: two overlapping
        /// saves add 'saveItem' twice, and IsBusy stays true until both have been removed.
        /// </summary>
        private List<string> jobList = new List<string>();
        private object busyLock = new object();
        private int updateCounter = -1;
        /// <summary>
        /// Items checked or picked while the drop-down is open, keyed by ObjectUuid; they are saved
        /// together when it closes.
        /// </summary>
        private List<EntityObject> selectedCheckBoxItems = new List<EntityObject>();
        /// <summary>
        /// Set by the drop-down open and close handlers; AddSelectedItem reads it to choose between
        /// buffering and saving at once.
        /// </summary>
        private bool dropDownIsOpen = false;

        /// <summary>
        /// Records a pending job under busyLock and raises IsBusy if it is not already set.
        /// </summary>
        private void AddJob(string key)
        {
            lock (this.busyLock)
            {
                this.jobList.Add(key);
                if (!this.IsBusy)
                    this.IsBusy = true;
            }
        }

        /// <summary>
        /// Removes one entry with the given key; IsBusy turns false only when the list becomes
        /// empty, and an unknown key is logged as a warning with the list left unchanged.
        /// </summary>
        private void RemoveJob(string key)
        {
            lock (this.busyLock)
            {
                var item = this.jobList.FirstOrDefault(job => job.Equals(key));
                if (item != null)
                {
                    this.jobList.Remove(item);
                    if (this.jobList.Count == 0)
                    {
                        this.IsBusy = false;
                    }
                }
                else
                {
                    Logger.Write(LogLevel.Warning, "Item {0} could not be removed from job list.", key);
                }
            }
        }

        #endregion
    }
}
