/*
 * Loads a flat set of entity objects, either by a query on the model entity or through a named
 * list, links them into a parent/child tree over a relation of the entity to itself, and shows the
 * roots in a RadTreeView inside a RadDropDownButton. The selection lives in three properties,
 * SelectedValue, SelectedEntityObject and SelectedTreeViewEntityObjectContainer, which SelectItem
 * writes together while skipUpdating stops the change callbacks from reacting to those writes. Tag
 * keeps the selected ObjectUuid, so after each reload SetItemsSource can select the same record
 * among the new containers. Loading waits until OnApplyTemplate has set initialized. Changes to
 * ParentRelation, IconProperty or the data context connection reload the items.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Windows.Controls.ModelEntityControls;
using System.Reactive.Linq;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Represents a Combo box for selecting an DaldaVia entity instance.
    /// </summary>
    public class TreeViewComboBox : ListBase
    {
        /// <summary>
        /// Dependency property identifier for the <see cref="SelectedTreeViewEntityObjectContainer"/> property.
        /// </summary>
        public static readonly DependencyProperty SelectedTreeViewEntityObjectContainerProperty =
            DependencyProperty.Register("SelectedTreeViewEntityObjectContainer", typeof(TreeViewEntityObjectContainer), typeof(TreeViewComboBox), new PropertyMetadata(OnSelectedTreeViewEntityObjectContainerChanged));
        /// <summary>
        /// Dependency property identifier for the <see cref="ParentRelation"/> property.
        /// </summary>
        public static readonly DependencyProperty ParentRelationProperty =
            DependencyProperty.Register("ParentRelation", typeof(string), typeof(TreeViewComboBox), new PropertyMetadata(OnParentRelationChanged));
        /// <summary>
        /// Dependency property identifier for the <see cref="HasIcon" /> property.
        /// </summary>
        public static readonly DependencyProperty HasIconProperty =
            DependencyProperty.Register("HasIcon", typeof(bool), typeof(TreeViewComboBox), new PropertyMetadata(false));
        /// <summary>
        /// Dependency property identifier for the <see cref="IconProperty"/> property.
        /// </summary>
        public static readonly DependencyProperty IconPropertyProperty =
            DependencyProperty.Register("IconProperty", typeof(string), typeof(TreeViewComboBox), new PropertyMetadata(OnIconPropertyChanged));

        /// <summary>
        /// Null until OnApplyTemplate finds PART_TreeView, and set back to null by Dispose.
        /// </summary>
        private RadTreeView treeView;
        /// <summary>
        /// Stays null when the template has no matching part, so every handler checks it before
        /// use.
        /// </summary>
        private RadDropDownButton dropDownButton;
        /// <summary>
        /// Set by OnApplyTemplate; ReloadItems does nothing while it is false, so no load starts
        /// before the template parts exist.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// True only while SelectItem writes the selection properties; the change callbacks check
        /// it so they do not call SelectItem again from inside SelectItem.
        /// </summary>
        private bool skipUpdating;
        /// <summary>
        /// One container per loaded entity, in load order, holding roots and children alike;
        /// SetItemsSource rebuilds it, SelectItem searches it by ObjectUuid, and AddItemToList
        /// takes the current entities from it.
        /// </summary>
        private List<TreeViewEntityObjectContainer> allItemContainers = new List<TreeViewEntityObjectContainer>();

        /// <summary>
        /// Initializes the <see cref="TreeViewComboBox"/> class.
        /// </summary>
        static TreeViewComboBox()
        {
            // Points the default style key at this type, so a style keyed to TreeViewComboBox
            // supplies the PART_TreeView and PART_DropDownButton template parts.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewComboBox), new FrameworkPropertyMetadata(typeof(TreeViewComboBox)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeViewComboBox"/> class.
        /// </summary>
        public TreeViewComboBox()
        {
            this.AddItemCommand = new DelegateCommand(
                (o) =>
                {
                    this.AddItem(null);
                });
        }

        /// <summary>
        /// Gets the selected TreeView entity object container acting as both the key and value of the lookup.
        /// </summary>
        /// <value>
        /// The selected entity object container if it has been set; otherwise null.
        /// </value>
        public TreeViewEntityObjectContainer SelectedTreeViewEntityObjectContainer
        {
            get
            {
                return (TreeViewEntityObjectContainer)this.GetValue(TreeViewComboBox.SelectedTreeViewEntityObjectContainerProperty);
            }

            set
            {
                this.SetValue(TreeViewComboBox.SelectedTreeViewEntityObjectContainerProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parent relation.
        /// </summary>
        /// <value>
        /// The parent relation
        /// </value>
        public string ParentRelation
        {
            get
            {
                return (string)this.GetValue(TreeViewComboBox.ParentRelationProperty);
            }

            set
            {
                this.SetValue(TreeViewComboBox.ParentRelationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the icon property.
        /// </summary>
        /// <value>
        /// The icon property.
        /// </value>
        public string IconProperty
        {
            get
            {
                return (string)this.GetValue(TreeViewComboBox.IconPropertyProperty);
            }

            set
            {
                this.SetValue(TreeViewComboBox.IconPropertyProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has an icon.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has an icon; otherwise, <c>false</c>.
        /// </value>
        public bool HasIcon
        {
            get { return (bool)this.GetValue(TreeViewComboBox.HasIconProperty); }
            set { this.SetValue(TreeViewComboBox.HasIconProperty, value); }
        }

        /// <summary>
        /// SetItemsSource sets this after a tree has been built; OnApplyTemplate reads it so that
        /// applying the template again does not start another automatic load.
        /// </summary>
        internal bool DataLoaded { get; set; }

        /// <summary>
        /// This method is called each time the visual tree of the control is created and connects IsOpen property to DropDownButton visual part.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Set before the automatic load below, because ReloadItems returns early while
            // initialized is false.
            this.initialized = true;

            // The as-casts give null when a part is missing or has another type; without the tree
            // part, none of the tree handlers or keyboard shortcuts are attached.
            this.treeView = this.GetTemplateChild("PART_TreeView") as RadTreeView;
            this.dropDownButton = this.GetTemplateChild("PART_DropDownButton") as RadDropDownButton;
            if (this.treeView != null)
            {
                this.treeView.SelectionChanged += this.TreeView_SelectionChanged;
                this.treeView.Loaded += this.TreeView_Loaded;
                this.treeView.MouseLeftButtonUp += this.TreeView_MouseLeftButtonUp;
                this.treeView.KeyUp += this.TreeView_KeyUp;

                // Modifiers are compared for equality, so only Control by itself matches:
                // Ctrl+Shift+L does nothing. Ctrl+L reloads only while the drop-down is open,
                // while Ctrl+I, Ctrl+D and Ctrl+E always run, and Handled stops the key from
                // routing further.
                this.KeyDown += (object sender, KeyEventArgs e) =>
                {
                    if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L)
                    {
                        if (this.dropDownButton != null && this.dropDownButton.IsOpen)
                        {
                            this.ReloadItemsCommand.Execute(null);
                            e.Handled = true;
                        }
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.I)
                    {
                        this.AddItemCommand.Execute(null);
                        e.Handled = true;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.D)
                    {
                        this.DeleteSelectionCommand.Execute(null);
                        e.Handled = true;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.E)
                    {
                        this.EditSelectionCommand.Execute(null);
                        e.Handled = true;
                    }
                };

                // LostFocus also bubbles up when focus moves between inner elements; the
                // IsKeyboardFocusWithin check keeps the drop-down open while focus stays anywhere
                // inside this control.
                this.LostFocus += (object sender, RoutedEventArgs e) =>
                {
                    if (!this.IsKeyboardFocusWithin && this.dropDownButton != null)
                    {
                        this.dropDownButton.IsOpen = false;
                    }
                };

                if (this.dropDownButton != null)
                {
                    // Moving focus into the tree on open lets arrow keys work at once and lets
                    // Enter and Tab reach TreeView_KeyUp.
                    this.dropDownButton.DropDownOpened += (object sender, RoutedEventArgs e) =>
                    {
                        this.treeView.Focus();
                    };
                }
            }

            // Starts the first load when AutoLoad is set and no tree has been built yet.
            if (!this.DataLoaded && this.AutoLoad)
            {
                this.ReloadItems();
            }
        }

        /// <summary>
        /// Dispose the ComboBox
        /// </summary>
        public override void Dispose()
        {
            // Clears the selection first, then detaches the four handlers added in OnApplyTemplate
            // and empties the tree before the part references are dropped.
            this.SelectedItem = null;

            if (this.treeView != null)
            {
                this.treeView.SelectionChanged -= this.TreeView_SelectionChanged;
                this.treeView.Loaded -= this.TreeView_Loaded;
                this.treeView.MouseLeftButtonUp -= this.TreeView_MouseLeftButtonUp;
                this.treeView.KeyUp -= this.TreeView_KeyUp;
                this.treeView.SelectedItem = null;
                this.treeView.ItemsSource = null;
                this.treeView = null;
            }

            this.dropDownButton = null;
        }

        /// <summary>
        /// Called when data context connection property has been changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnDataContextConnectionChanged(DependencyPropertyChangedEventArgs e)
        {
            // Not forced, so a new connection loads the items only when AutoLoad is set.
            this.ReloadItems(false);
        }

        /// <summary>
        /// Called when SelectedEntityObject dependency property has been changed.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSelectedEntityObjectChanged(DependencyPropertyChangedEventArgs e)
        {
            // The Tag follows every change, also those SelectItem makes itself, so that a later
            // reload selects the current record again. Only other changes call SelectItem.
            if (e.OldValue != e.NewValue)
            {
                EntityObject selectedEntityObject = e.NewValue as EntityObject;
                this.Tag = selectedEntityObject != null ? (object)selectedEntityObject.ObjectUuid : null;
            }

            // Skipped when SelectItem itself caused the change. When both the current
            // SelectedValue and the new value are entity objects, they are compared by ObjectUuid,
            // so another instance of the same record does not select again; otherwise the
            // references are compared. A null new value clears all three selection properties.
            if (e.OldValue != e.NewValue && !this.skipUpdating)
            {
                EntityObject newEntityObject = e.NewValue as EntityObject;
                if (newEntityObject != null)
                {
                    this.Tag = newEntityObject.ObjectUuid;
                    EntityObject value = this.SelectedValue as EntityObject;
                    EntityObject newValue = e.NewValue as EntityObject;
                    if (value != null && newValue != null)
                    {
                        if(value.ObjectUuid != newValue.ObjectUuid)
                        {
                            this.SelectItem(e.NewValue as EntityObject);
                        }
                    }
                    else if (this.SelectedValue != e.NewValue)
                    {
                        this.SelectItem(e.NewValue as EntityObject);
                    }
                }
                else
                {
                    this.SelectItem(null);
                }
            }

            // Runs for every change, including those made by SelectItem, so the delete icon
            // follows the selection.
            this.UpdateStatus();
        }

        /// <summary>
        /// Reload the items in the combo box.
        /// </summary>
        /// <param name="forceReload">if set to <c>true</c> data is loaded from the database.</param>
        protected override void ReloadItems(bool forceReload)
        {
            // Needs the template applied, a connection, and either a forced reload or AutoLoad.
            // For example, with AutoLoad false, a change to ParentRelation calls
            // ReloadItems(false) and nothing loads.
            if (this.initialized && this.DataContextConnection != null && (forceReload || this.AutoLoad))
            {
                try
                {
                    // Paired with OnItemsLoaded at the end of SetItemsSource or in the branch with
                    // no source; when a step fails, OnErrorOccured is raised instead.
                    this.OnItemsLoading();

                    // Picks the source. With ModelEntityName set and ListName null or empty, a
                    // query runs. Otherwise a non-null ListName, even an empty one when
                    // ModelEntityName is null, uses the named list. With both null there is
                    // nothing to load.
                    if (this.ModelEntityName != null && string.IsNullOrEmpty(this.ListName))
                    {
                        // Load by entity name
                        string query = this.BuildQuery(null, null);
                        var collection = new ObservableCollection<EntityObject>();

                        // ObserveOnDispatcher runs the item, error and completion callbacks on the
                        // UI thread, so adding to the collection and building the tree touch
                        // controls there. The tree is built only on completion, and an error in
                        // the sequence only shows a dialog. The outer try ends before these
                        // callbacks run, so the completion callback has its own try.
                        this.DataContextConnection.DataContext.SelectAsync(query, null, null).ObserveOnDispatcher().Subscribe(
                            (item) =>
                            {
                                collection.Add(item);
                            },
                            (ex) =>
                            {
                                ErrorDialog.ShowErrorMessage(ex);
                            },
                            () =>
                            {
                                try
                                {
                                    this.SetItemsSource(collection);
                                }
                                catch (Exception exception)
                                {
                                    Common.Logger.Write(Common.LogLevel.Error, exception);
                                    this.OnErrorOccured(exception.ToString());
                                }
                            });
                    }
                    else if (this.ListName != null)
                    {
                        // Load by list
                        NamedList listControl = new NamedList();
                        // Null lifts the row limit, so the tree gets every record and can link
                        // every child to its parent.
                        listControl.MaximumNumberOfRows = null; // No limitation on the number of items
                        listControl.DataContextConnection = this.DataContextConnection;
                        listControl.ListName = this.ListName;
                        listControl.Condition = this.Condition;
                        // Subscribed before ReloadData is called so that the items it loads are
                        // not missed; every ItemsChanged rebuilds the whole tree from a fresh
                        // copy.
                        listControl.ItemsChanged += (object sender, EventArgs e) =>
                        {
                            var collection = new ObservableCollection<EntityObject>();

                            if (listControl.Items != null)
                            {
                                // A null Items gives an empty collection and so an empty tree, not
                                // an error.
                                listControl.Items.ToList().ForEach(i => collection.Add(i));
                            }

                            this.SetItemsSource(collection);
                        };
                        listControl.ReloadData(true);

                        // The exception is caught by the catch at the end of this method, which
                        // logs it and raises OnErrorOccured.
                        if (!string.IsNullOrEmpty(listControl.ExecutionError))
                        {
                            throw new Exception(listControl.ExecutionError);
                        }

                        // Derives the display member from the first bound column whose content
                        // starts with "=Current.". For example, "=Current.Name" gives "Name".
                        // Without such a column, the list entity's default display property is
                        // used.
                        if (string.IsNullOrEmpty(this.DisplayMemberPath))
                        {
                            BoundCell firstBoundCell = listControl.List.Columns.Where(c => c is BoundCell).Cast<BoundCell>().FirstOrDefault(c => c.Content.StartsWith("=Current."));
                            if (firstBoundCell != null)
                            {
                                this.DisplayMemberPath = firstBoundCell.Content.Replace("=Current.", string.Empty);
                            }
                            else if (listControl.ModelEntity != null)
                            {
                                this.DisplayMemberPath = listControl.ModelEntity.DefaultDisplayPropertyName;
                            }
                        }

                        listControl.OnClosed();
                    }
                    else
                    {
                        // Neither an entity name nor a list name is set, so loading is reported as
                        // finished without touching ItemsSource.
                        this.OnItemsLoaded();
                    }
                }
                catch (Exception exception)
                {
                    Common.Logger.Write(Common.LogLevel.Error, exception);
                    this.OnErrorOccured(exception.ToString());
                }
            }
        }

        /// <summary>
        /// Updates the displaying status.
        /// </summary>
        protected override void UpdateStatus()
        {
            this.ShowEditIcon = false;
            // The delete icon needs a selected container holding an entity and no load in
            // progress, and the control must be hovered, focused, open, or without a drop-down
            // part. The edit and add icons stay hidden.
            this.ShowDeleteIcon = this.SelectedTreeViewEntityObjectContainer != null && this.SelectedTreeViewEntityObjectContainer.EntityObject != null && !this.IsLoading && (this.IsMouseOver || this.IsFocused || this.dropDownButton == null || this.dropDownButton.IsOpen);
            this.ShowAddIcon = false;

            this.OnStatusChanged();
        }

        /// <summary>
        /// Adding an entity object to the list of displaying items.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        protected override void AddItemToList(EntityObject entityObject)
        {
            // Builds a new flat collection from the existing entities plus the new one and
            // rebuilds the whole tree, so the new object is placed under the parent its relation
            // member points to; then it is selected.
            var itemsCollection = new ObservableCollection<EntityObject>();

            this.allItemContainers.ToList().ForEach(c => itemsCollection.Add(c.EntityObject));
            itemsCollection.Add(entityObject);

            this.SetItemsSource(itemsCollection);
            this.SelectItem(entityObject);
        }

        /// <summary>
        /// A container set from outside goes through SelectItem, so SelectedValue and
        /// SelectedEntityObject follow it; when SelectItem itself set it, skipUpdating skips this.
        /// </summary>
        private static void OnSelectedTreeViewEntityObjectContainerChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TreeViewComboBox treeViewComboBox = (TreeViewComboBox)dependencyObject;
            if (e.OldValue != e.NewValue && !treeViewComboBox.skipUpdating)
            {
                if(treeViewComboBox.SelectedTreeViewEntityObjectContainer == null)
                {
                    treeViewComboBox.SelectItem(null);
                }
                else
                {
                    treeViewComboBox.SelectItem(treeViewComboBox.SelectedTreeViewEntityObjectContainer.EntityObject);
                }
            }
        }

        /// <summary>
        /// A different relation gives a different tree shape, so the items are loaded again,
        /// subject to the same AutoLoad rule as every unforced reload.
        /// </summary>
        private static void OnParentRelationChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TreeViewComboBox treeViewComboBox = (TreeViewComboBox)dependencyObject;
            treeViewComboBox.ReloadItems(false);
        }

        private static void OnIconPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            TreeViewComboBox treeViewComboBox = (TreeViewComboBox)dependencyObject;
            // HasIcon mirrors whether an icon member name is set; the reload creates new
            // containers, which get or drop their icons.
            treeViewComboBox.HasIcon = !string.IsNullOrEmpty(treeViewComboBox.IconProperty);

            treeViewComboBox.ReloadItems(false);
        }

        /// <summary>
        /// Replaces all containers and rebuilds the tree from the flat collection on each load.
        /// Throws when the entity or the parent relation cannot be resolved; ReloadItems catches
        /// this for list loads, and the query path catches it inside the async completion
        /// callback.
        /// </summary>
        private void SetItemsSource(ObservableCollection<EntityObject> collection)
        {
            // Old containers are dropped; no container or Parent link from an earlier load is
            // reused.
            this.allItemContainers.Clear();

            foreach (EntityObject entityObject in collection)
            {
                BitmapImage icon = null;
                if(!string.IsNullOrEmpty(this.IconProperty))
                {
                    // Only a byte[] value yields an icon; null or any other type leaves the
                    // container without one.
                    byte[] data = entityObject.GetMember(this.IconProperty) as byte[];
                    if (data != null)
                    {
                        icon = new BitmapImage();
                        using (MemoryStream stream = new MemoryStream(data))
                        {
                            icon.BeginInit();
                            icon.StreamSource = stream;
                            // OnLoad makes EndInit read the whole stream, so the MemoryStream can
                            // be disposed when the using block ends; Freeze makes the image
                            // read-only so it can be used from other threads.
                            icon.CacheOption = BitmapCacheOption.OnLoad;
                            icon.EndInit();
                            icon.Freeze();
                        }
                    }
                }

                // Each container keeps the DisplayMemberPath that is current at this moment.
                this.allItemContainers.Add(new TreeViewEntityObjectContainer(entityObject, this.DisplayMemberPath, icon));
            }

            string relation = this.ParentRelation;

            string modelEntityName = this.ModelEntityName;
            // Without an entity name, the entity comes from the entity view named by ListName,
            // through its target entity.
            if (string.IsNullOrEmpty(modelEntityName))
            {
                if (this.DataContextConnection.DataContext.Model.EntityViews.Contains(this.ListName))
                {
                    modelEntityName = this.DataContextConnection.DataContext.Model.EntityViews[this.ListName].TargetEntity.Name;
                }

                if (string.IsNullOrEmpty(modelEntityName))
                {
                    throw new Exception("The corresponding model entity could not be determined.");
                }
            }

            if (!this.DataContextConnection.DataContext.Model.Entities.Contains(modelEntityName))
            {
                throw new Exception("The specified model entity does not exist.");
            }

            ModelEntityBase modelEntity = this.DataContextConnection.DataContext.Model.Entities[modelEntityName];

            // With no relation given, the entity must have exactly one relation that targets
            // itself. For example, a single Parent relation is picked, while none or two such
            // relations (say Parent and Predecessor) throw.
            if (string.IsNullOrEmpty(relation))
            {
                var relations = modelEntity.Relations.Where(r => r.Target.Name == modelEntity.Name);
                if (relations.Count() == 1)
                {
                    relation = relations.First().Name;
                }
                else
                {
                    throw new Exception("The parent relation could not be determined automatically. Please specify which relation should be used as parent relation.");
                }
            }
            else
            {
                if (!modelEntity.Relations.Contains(relation))
                {
                    throw new Exception("The model entity does not contain the specified relation.");
                }
            }

            var itemsCollection = new ObservableCollection<TreeViewEntityObjectContainer>();
            var notLinkedItemContainers = new List<TreeViewEntityObjectContainer>();

            // Roots are entities whose relation member is null. An entity whose parent is not
            // among the loaded records is never attached and so never reaches itemsCollection,
            // though it stays in allItemContainers.
            this.allItemContainers.Where(c => c.EntityObject.GetMember(relation) == null).ToList().ForEach(c =>
            {
                itemsCollection.Add(c);
                notLinkedItemContainers.Add(c);
            });
            // Worklist walk: take the first unprocessed container, attach every container whose
            // relation member is that entity, queue those, then drop it. For load order C(parent
            // B), B(parent A), A: roots [A]; A attaches B; B attaches C; the list empties. The ==
            // compares object references, so the relation member must return the same instance
            // that is in the loaded collection.
            while (notLinkedItemContainers.Count > 0)
            {
                TreeViewEntityObjectContainer addedItem = notLinkedItemContainers.First();

                this.allItemContainers.Where(c => c.EntityObject.GetMember(relation) == addedItem.EntityObject).ToList().ForEach(c =>
                {
                    // This is a little bit tricky: Not all entity objects are as expected sorted correctly, so we need to process all not linked items as long as we have linked them all
                    c.Parent = addedItem;
                    addedItem.Children.Add(c);
                    notLinkedItemContainers.Add(c);
                });

                notLinkedItemContainers.Remove(addedItem);
            }

            // Only roots go to ItemsSource; deeper levels are reached through each container's
            // Children.
            this.ItemsSource = itemsCollection;

            this.DataLoaded = true;

            // Tag holds the previous selection's ObjectUuid as text and is parsed back into a
            // Guid. If that record is no longer loaded, the selection is cleared. Without a Tag,
            // SelectFirst picks the first record in load order, which may be a child.
            if (this.Tag != null)
            {
                // Select current Item
                var currentEntityObject = collection.FirstOrDefault(i => i.ObjectUuid == new Guid(this.Tag.ToString()));

                if (currentEntityObject != null)
                {
                    this.SelectItem(currentEntityObject);
                }
                else
                {
                    this.SelectItem(null);
                }
            }
            else if (this.SelectFirst && collection.Count > 0)
            {
                this.SelectItem(collection.First());
            }

            this.OnItemsLoaded();
            // Counts every loaded container, roots and children alike, not just the visible roots.
            this.NumberOfItems = this.allItemContainers.Count;
        }

        private void SelectItem(EntityObject entityObject)
        {
            // Does nothing only when the entity and the selected container already agree; any
            // difference writes all three selection properties.
            if (this.SelectedEntityObject != entityObject || this.SelectedTreeViewEntityObjectContainer == null || this.SelectedTreeViewEntityObjectContainer.EntityObject != entityObject)
            {
                this.skipUpdating = true;

                if (entityObject == null)
                {
                    this.SelectedValue = null;
                    this.SelectedEntityObject = null;
                    this.SelectedTreeViewEntityObjectContainer = null;
                }
                else
                {
                    // With no ItemsSource yet, or no container with a matching ObjectUuid, nothing
                    // is written; Tag still holds the id, so SetItemsSource selects it after the
                    // next load. The values written come from the container's instance, not the
                    // argument's.
                    if (this.ItemsSource != null)
                    {
                        TreeViewEntityObjectContainer newSelectedTreeViewEntityObjectContainer = this.allItemContainers.FirstOrDefault(e => e.EntityObject.ObjectUuid == entityObject.ObjectUuid);
                        if (newSelectedTreeViewEntityObjectContainer != null)
                        {
                            EntityObject newSelectedItemEntityObject = newSelectedTreeViewEntityObjectContainer.EntityObject;

                            this.SelectedValue = newSelectedItemEntityObject;
                            this.SelectedEntityObject = newSelectedItemEntityObject;
                            this.SelectedTreeViewEntityObjectContainer = newSelectedTreeViewEntityObjectContainer;
                        }
                    }
                }

                // Cleared after all three writes, so their callbacks saw it as true.
                this.skipUpdating = false;
            }
        }

        /// <summary>
        /// GetPath joins ObjectUuids from the root down with "|", the separator passed here. For C
        /// under B under A, this expands "A|B" and brings "A|B|C" into view.
        /// </summary>
        private void ExpandSelectedItem()
        {
            if (this.treeView.SelectedItem != null)
            {
                TreeViewEntityObjectContainer selectedTreeViewEntityObjectContainer = this.treeView.SelectedItem as TreeViewEntityObjectContainer;
                if (selectedTreeViewEntityObjectContainer != null)
                {
                    if (selectedTreeViewEntityObjectContainer.Parent != null)
                    {
                        this.treeView.ExpandItemByPath(selectedTreeViewEntityObjectContainer.Parent.GetPath(), "|");
                    }

                    this.treeView.BringPathIntoView(selectedTreeViewEntityObjectContainer.GetPath());
                }
            }
        }

        /// <summary>
        /// Enter or Tab closes an open drop-down and gives focus to the button; for Tab, the
        /// focused element is then the button, so MoveFocus goes on to the control after it.
        /// </summary>
        private void TreeView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (this.dropDownButton != null && this.dropDownButton.IsOpen)
                {
                    this.dropDownButton.IsOpen = false;
                    this.dropDownButton.Focus();

                    if (e.Key == Key.Tab)
                    {
                        TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                        UIElement focusedElement = Keyboard.FocusedElement as UIElement;
                        if (focusedElement != null)
                        {
                            focusedElement.MoveFocus(request);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any left-button release inside the tree closes the drop-down and puts focus back on the
        /// button.
        /// </summary>
        private void TreeView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.dropDownButton != null)
            {
                this.dropDownButton.IsOpen = false;
                this.dropDownButton.Focus();
            }
        }

        /// <summary>
        /// Once the tree exists, an item selected before the drop-down opened is shown with its
        /// ancestors expanded.
        /// </summary>
        private void TreeView_Loaded(object sender, RoutedEventArgs e)
        {
            this.ExpandSelectedItem();
        }

        /// <summary>
        /// Keeps a newly selected item visible by expanding its ancestors each time the selection
        /// changes.
        /// </summary>
        private void TreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.ExpandSelectedItem();
        }
    }
}
