/*
 * Hosts an AutoCompleteComboBox template part and fills it with EntityObject rows, either from a
 * query built for ModelEntityName or from a NamedList named by ListName, capped at maxNumberOfRows
 * unless the user asks for all rows. Loading only starts after OnApplyTemplate has set the
 * combobox and the initialized flag, so the template must be applied first. Each load finishes in
 * SetItemsSource, which restores the previous selection through the Tag, which holds the selected
 * ObjectUuid; a row missing from the new items is fetched by its Uuid. When an unfiltered load
 * reaches the cap, typing in the combobox runs further filtered loads against the data source, and
 * the cached unfiltered rows come back when the text is cleared. The popup is wrapped in a
 * LookupComboBoxPopupContentControl that shows the busy state, the row count and the add, edit,
 * reload and open-list commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Converters;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls.ModelEntityControls;
using Telerik.Windows.Controls;
using System.Reactive.Threading.Tasks;
using ExpressionConverter = DaldaVia.UI.Common.Converters.ExpressionConverter;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// LookupComboBox base class, all lookup comboboxes should inherit from this
    /// </summary>
    [TemplatePart(Name = "PART_Combobox", Type = typeof(AutoCompleteComboBox))]
    [TemplateVisualState(Name = "InvalidFocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "InvalidUnfocused", GroupName = "ValidationStates")]
    [TemplateVisualState(Name = "Valid", GroupName = "ValidationStates")]
    public class LookupComboBox : ListBase
    {
        /// <summary>
        /// Registered with a null default; the constructor assigns the command, and the setter is
        /// private so callers cannot replace it.
        /// </summary>
        public static readonly DependencyProperty OpenListCommandProperty = DependencyProperty.Register("OpenListCommand", typeof(DelegateCommand), typeof(LookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty LookupConditionProperty = DependencyProperty.Register("LookupCondition", typeof(string), typeof(LookupComboBox), new PropertyMetadata(null));
        /// <summary>
        /// Defaults to true; the change callback copies the value to the popup control once
        /// OnApplyTemplate has created it.
        /// </summary>
        public static readonly DependencyProperty ShowListAllowedProperty = DependencyProperty.Register("ShowListAllowed", typeof(bool), typeof(LookupComboBox), new PropertyMetadata(true, OnShowListAllowedChanged));
        public static readonly DependencyProperty DisplayExpressionProperty = DependencyProperty.Register("DisplayExpression", typeof(string), typeof(LookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty PopupTemplateProperty = DependencyProperty.Register("PopupTemplate", typeof(DataTemplate), typeof(LookupComboBox), new PropertyMetadata(null));
        public static readonly DependencyProperty GroupByProperty = DependencyProperty.Register("GroupBy", typeof(string), typeof(LookupComboBox), new PropertyMetadata(null));

        /// <summary>
        /// Set from the template in OnApplyTemplate; most methods below dereference it, so they
        /// must only run after the template is applied.
        /// </summary>
        private AutoCompleteComboBox combobox;
        /// <summary>
        /// Set only in OnApplyTemplate; until then ReloadItems does nothing, so data set or changed
        /// earlier is not loaded until the template exists.
        /// </summary>
        private bool initialized = false;
        private bool isFocused = false;
        /// <summary>
        /// Row cap for each load and the threshold for switching to data-source search; the default
        /// of 100 is replaced from NamedListConfiguration whenever a connection is set.
        /// </summary>
        private int maxNumberOfRows = 100;
        /// <summary>
        /// Set to true only by the load-all command; afterwards each load is uncapped and the
        /// combobox search is no longer switched to the data source.
        /// </summary>
        private bool showAllRows = false;
        /// <summary>
        /// True only while the four-argument SetItemsSource replaces ItemsSource, so the
        /// SelectionChanged handler does not copy the transient selection into
        /// SelectedEntityObject.
        /// </summary>
        private bool skipUpdatingSelectedEntityObject = false;
        /// <summary>
        /// The NamedList of the latest list-based load, kept so the next load can cancel its query
        /// and GetExecutionError can read its error.
        /// </summary>
        private NamedList lookupList;
        /// <summary>
        /// Token source of the running query-based load; a new load cancels the previous one before
        /// creating its own.
        /// </summary>
        private CancellationTokenSource queryCancellationTokenSource;
        private LookupComboBoxPopupContentControl busyContentControl;
        /// <summary>
        /// Set by the load-all command so SetItemsSource does not take its drop-down-open shortcut
        /// and resolves the selection again; cleared once a previous Tag is resolved.
        /// </summary>
        private bool reloadAllOperation;
        /// <summary>
        /// Filter of the last load; a search with the same filter, or an empty search after an
        /// empty one, is skipped. Initial loads store null.
        /// </summary>
        private string lastAppliedFilter;
        /// <summary>
        /// Rows of the last initial, unfiltered load; SetInitialItemsSource restores them when the
        /// search text is cleared, so no new query runs.
        /// </summary>
        private ObservableCollection<EntityObject> initialCollection;

        /// <summary>
        /// Constructor
        /// </summary>
        public LookupComboBox()
            : base()
        {
            // OnApplyTemplate only starts the automatic load while this is false; the
            // four-argument SetItemsSource sets it to true.
            this.DataLoaded = false;

            // Publishes an OpenListEvent carrying the list name, entity name, lookup condition and
            // connection, plus a callback that receives the row picked in the opened list.
            this.OpenListCommand = new DelegateCommand(o =>
            {
                EventAggregator.Instance.GetEvent<OpenListEvent>().Publish(new OpenListEventArgs(this.ListName, this.ModelEntityName, this.LookupCondition, this.DataContextConnection, ea =>
                {
                    // Items not in the list are allowed because the picked row may lie outside the
                    // capped rows loaded here.
                    this.SelectItem(ea.SelectedItem, true);
                }));
            });
        }

        /// <summary>
        /// Static constructor
        /// </summary>
        static LookupComboBox()
        {
            // Override the metadata to specify the element's Cell default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LookupComboBox), new FrameworkPropertyMetadata(typeof(LookupComboBox)));
        }

        /// <summary>
        /// The ItemsLoadingDuringFiltering event will be raised when items are being loaded while the drop down is open
        /// </summary>
        public event EventHandler<EventArgs> ItemsLoadingDuringFiltering;

        #region public properties

        /// <summary>
        /// LookupCondition property
        /// </summary>
        public string LookupCondition
        {
            get { return (string)this.GetValue(LookupConditionProperty); }
            set { this.SetValue(LookupConditionProperty, value); }
        }

        /// <summary>
        /// ShowListAllowed property
        /// </summary>
        public bool ShowListAllowed
        {
            get { return (bool)this.GetValue(ShowListAllowedProperty); }
            set { this.SetValue(ShowListAllowedProperty, value); }
        }

        /// <summary>
        /// DisplayExpression property
        /// </summary>
        public string DisplayExpression
        {
            get { return (string)this.GetValue(DisplayExpressionProperty); }
            set { this.SetValue(DisplayExpressionProperty, value); }
        }

        /// <summary>
        /// PopupTemplate property
        /// </summary>
        public DataTemplate PopupTemplate
        {
            get { return (DataTemplate)this.GetValue(PopupTemplateProperty); }
            set { this.SetValue(PopupTemplateProperty, value); }
        }

        /// <summary>
        /// GroupBy property
        /// </summary>
        public string GroupBy
        {
            get { return (string)this.GetValue(GroupByProperty); }
            set { this.SetValue(GroupByProperty, value); }
        }

        /// <summary>
        /// OpenListCommand property, returns the command that opens the selected item
        /// </summary>
        public DelegateCommand OpenListCommand
        {
            get { return (DelegateCommand)this.GetValue(OpenListCommandProperty); }
            private set { this.SetValue(OpenListCommandProperty, value); }
        }

        internal bool DataLoaded { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Called when template is applied. All templates for this control's ListBox and ScrollViewer must 
        /// be specified before calling this method.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must provide PART_Combobox as an AutoCompleteComboBox; the next line
            // dereferences the result of this cast.
            combobox = GetTemplateChild("PART_Combobox") as AutoCompleteComboBox;
            combobox.MaxNumberOfRows = maxNumberOfRows;

            // Set before the ReloadItems call below, which would otherwise return without loading.
            initialized = true;

            // Wrap popup content with a control which shows a 'Loading...' message when data is loading 
            busyContentControl = new LookupComboBoxPopupContentControl();
            // Acts only the first time: it marks a load-all reload so the result replaces the
            // items even while the drop-down is open, lifts the row cap, and forces a reload.
            busyContentControl.LoadAllItemsCommand = new DelegateCommand(o =>
            {
                if (!showAllRows)
                {
                    this.reloadAllOperation = true;
                    this.showAllRows = true;
                    this.busyContentControl.IsBusy = true;
                    // Pumps the dispatcher so the busy state can render before ReloadItems starts.
                    this.DoEvents();
                    this.ReloadItems(true);
                }
            });
            // The popup commands forward to this control's commands, so the buttons and the
            // keyboard shortcuts run the same code.
            busyContentControl.ReloadItemsCommand = new DelegateCommand(o => this.ReloadItemsCommand.Execute(null));
            busyContentControl.AddItemCommand = new DelegateCommand(o =>
            {
                this.AddItem(this.combobox.Text);
            });
            busyContentControl.EditSelectionCommand = new DelegateCommand(o => this.EditSelectionCommand.Execute(null));
            busyContentControl.OpenListCommand = new DelegateCommand(o => this.OpenListCommand.Execute(null));
            // UpdateStatus raises StatusChanged, so the popup's icons follow the rules computed
            // there.
            this.StatusChanged += (sender, e) =>
            {
                busyContentControl.ShowEditIcon = this.ShowEditIcon;
                busyContentControl.ShowAddIcon = this.ShowAddIcon;
                busyContentControl.ShowDeleteIcon = this.ShowDeleteIcon;
                busyContentControl.ShowListAllowed = this.ShowListAllowed;
            };

            // The add command receives the text typed in the combobox, which lets a new item start
            // from the search text.
            this.AddItemCommand = new DelegateCommand((o) =>
            {
                this.AddItem(this.combobox.Text);
            });

            // Validation states should be updated now that all template parts are loaded
            this.UpdateStates(true);

            // Load data (unless the ItemsSource has been specified)
            if (!this.DataLoaded && this.AutoLoad)
            {
                this.ReloadItems();
            }

            // The focus flag chooses between the InvalidFocused and InvalidUnfocused states in
            // UpdateStates.
            combobox.GotFocus += (sender, e) =>
            {
                this.isFocused = true;
                this.UpdateStates(true);
            };
            combobox.LostFocus += (sender, e) =>
            {
                this.isFocused = false;
                this.UpdateStates(true);
            };
            // The Tag holds the selected ObjectUuid, which SetItemsSource uses to find the same
            // row again after each reload.
            combobox.TagChanged += (sender, e) =>
            {
                // Make sure tag is kept synced between combobox
                this.Tag = combobox.Tag;
            };
            combobox.StartedLoading += (sender, e) =>
            {
                this.busyContentControl.IsBusy = true;
            };
            combobox.FinishedLoading += (sender, e) =>
            {
                this.busyContentControl.IsBusy = false;
            };
            combobox.ItemsChanged += (sender, e) =>
            {
                // The count is read from the combobox's view. With a cap of 100, a count of 100
                // shows that more rows are available, while a count of 99, or any count after
                // load-all, does not.
                busyContentControl.NumberOfItems = (combobox.CollectionViewSource != null && combobox.CollectionViewSource.View != null) ? ((ListCollectionView)combobox.CollectionViewSource.View).Count : 0;
                busyContentControl.MoreRowsAvailable = busyContentControl.NumberOfItems >= this.maxNumberOfRows && !showAllRows;
            };
            combobox.KeyUp += (object sender, KeyEventArgs e) =>
            {
                // When editing the text leaves the combobox with no selection while this control
                // still has one, the selected entity is cleared so the two agree.
                if (combobox.SelectedIndex == -1 && this.SelectedIndex != -1)
                {
                    SelectedEntityObject = null;
                    this.UpdateStatus();
                }
            };
            combobox.DropDownOpened += (sender, e) =>
            {
                (combobox as IInputElement).ReleaseMouseCapture();
            };
            this.SelectionChanged += (sender, e) =>
            {
                // Selection is copied into SelectedEntityObject only while the drop-down is
                // closed, outside an ItemsSource swap, and only when the item is a different
                // instance.
                if (!combobox.IsDropDownOpen && !skipUpdatingSelectedEntityObject && this.SelectedItem != SelectedEntityObject)
                {
                    SelectedEntityObject = this.SelectedItem as EntityObject;
                }
            };

            // ItemsLoading, ItemsLoadingDuringFiltering and ItemsLoaded drive the popup's busy
            // flag; the loaders choose which of the loading events to raise.
            this.ItemsLoadingDuringFiltering += (sender, e) =>
            {
                // Also show loading text when loading during search
                this.busyContentControl.IsBusy = true;
            };
            this.ItemsLoading += (sender, e) =>
            {
                this.busyContentControl.IsBusy = true;
            };
            this.ItemsLoaded += (sender, e) =>
            {
                this.busyContentControl.IsBusy = false;
            };

            // Apply template of combobox, so we can access the subcontrols
            combobox.ApplyTemplate();

            // Make sure focus remains in combobox on ctrl+L
            var comboboxEditableTextbox = this.ChildrenOfType<TextBox>().FirstOrDefault(c => c.Name == "PART_EditableTextBox");
            if (comboboxEditableTextbox != null)
            {
                comboboxEditableTextbox.KeyDown += (sender, e) =>
                {
                    if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L)
                    {
                        // Ctrl+L acts only while the drop-down is open; when it is closed the key
                        // is not marked handled and simply returns.
                        if (combobox.IsDropDownOpen)
                        {
                            if (!showAllRows)
                            {
                                busyContentControl.LoadAllItemsCommand.Execute(null);
                            }
                            else
                            {
                                busyContentControl.ReloadItemsCommand.Execute(null);
                            }
                            e.Handled = true;
                        }

                        return;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.I)
                    {
                        busyContentControl.AddItemCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.D)
                    {
                        DeleteSelectionCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.E)
                    {
                        this.EditSelectionCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.O && ShowListAllowed)
                    {
                        OpenListCommand.Execute(null);
                        e.Handled = true;
                        return;
                    }
                };
            }

            // Replace content of popup with LookupComboBoxPopupContentControl (and show custom popup content by the PopupPortalControl if a template is specified)
            var popup = this.ChildrenOfType<Popup>().FirstOrDefault();
            // The popup and a Border inside its child are dereferenced without checks, so the
            // template must contain both.
            var popupborder = popup.Child.ChildrenOfType<Border>().FirstOrDefault();
            // The popup control only enters the visual tree when a PopupTemplate is set; otherwise
            // its busy display and buttons are not shown.
            if (PopupTemplate != null)
            {
                // The border's original content becomes the wrapper's Content and is rendered
                // through PopupTemplate.
                var originalContent = popupborder.Child;
                popupborder.Child = busyContentControl;
                busyContentControl.Content = originalContent;
                busyContentControl.ContentTemplate = PopupTemplate;
            }
        }

        /// <summary>
        /// Returns the execution error from the current list if applicable.
        /// </summary>
        /// <returns></returns>
        public string GetExecutionError()
        {
            // Only list-based loads set lookupList, so after query-based loads, or before any
            // load, this returns an empty string.
            if (this.lookupList != null)
            {
                return this.lookupList.ExecutionError;
            }
            return string.Empty;
        }
        #endregion

        #region protected methods

        /// <summary>
        /// OnItemsLoading raises the ItemsLoadingDuringFiltering event
        /// </summary>
        protected virtual void OnItemsLoadingDuringFiltering()
        {
            // Raised only when there are subscribers; LoadDataFromQuery and LoadDataFromList raise
            // it instead of ItemsLoading while the drop-down is open.
            if (this.ItemsLoadingDuringFiltering != null)
            {
                this.ItemsLoadingDuringFiltering(this, new EventArgs());
            }
        }

        /// <summary>
        /// OnSelectedEntityObjectChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSelectedEntityObjectChanged(DependencyPropertyChangedEventArgs e)
        {
            // A non-null entity stores its ObjectUuid in Tag and is pushed to the combobox only
            // when it differs from the combobox's current value.
            var entityObject = e.NewValue as EntityObject;
            if (entityObject != null)
            {
                this.Tag = entityObject.ObjectUuid;
                if (this.combobox != null)
                {
                    var selectedValue = this.combobox.SelectedValue as EntityObject;
                    var selectedEntityObject = e.NewValue as EntityObject;
                    if (selectedValue != null && selectedEntityObject != null)
                    {
                        // Compared by ObjectUuid because rows from different loads are different
                        // instances of the same record; selecting only on a real change avoids a
                        // needless reselect.
                        if (selectedValue.ObjectUuid != selectedEntityObject.ObjectUuid)
                        {
                            SelectItem(e.NewValue as EntityObject, true);
                        }
                    }
                    else if (this.combobox.SelectedValue != e.NewValue)
                    {
                        // When either side is not an EntityObject the values are compared by
                        // reference instead.
                        SelectItem(e.NewValue as EntityObject, true);
                    }
                }
            }
            else
            {
                if (this.combobox != null)
                {
                    SelectItem(null, true);
                }
                // When the selection is cleared, the Tag is kept only if a row in Items still has
                // that Uuid; otherwise it is cleared, so the next reload selects nothing.
                if (this.Items.Cast<EntityObject>().FirstOrDefault(eo => eo != null && eo.ObjectUuid == (this.Tag as Guid?)) == null)
                {
                    this.Tag = null;
                }
            }
            this.UpdateStatus();
        }

        /// <summary>
        /// OnDataContextConnectionChanged
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDataContextConnectionChanged(DependencyPropertyChangedEventArgs e)
        {
            // The row cap comes from the connection's configuration and is passed on to the
            // combobox before the reload.
            if (this.DataContextConnection != null)
            {
                maxNumberOfRows = NamedListConfiguration.GetNumberOfItemsInRelationCells(this.DataContextConnection);
                if (combobox != null)
                {
                    combobox.MaxNumberOfRows = maxNumberOfRows;
                }
            }
            // The reload is not forced, so with AutoLoad off a connection change leaves the items
            // as they are.
            this.ReloadItems(false);
        }

        /// <summary>
        /// ReloadItems
        /// </summary>
        protected override void ReloadItems(bool forceReload)
        {
            // Does nothing before the template is applied or without a connection.
            if (this.initialized && this.DataContextConnection != null)
            {
                if (forceReload || AutoLoad)
                {
                    try
                    {
                        this.ItemTemplate = null;   // Clear out previously applied item template (to avoid that it is still used when identically named views with actually different fields are loaded subsequently)
                        // ModelEntityName without a ListName uses the query path, and any ListName
                        // uses the list path; with neither, nothing loads.
                        if (this.ModelEntityName != null && string.IsNullOrEmpty(this.ListName))
                        {
                            this.LoadDataFromQuery(true, null);
                        }
                        else if (this.ListName != null)
                        {
                            this.LoadDataFromList(true, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Write(LogLevel.Error, ex);
                        OnErrorOccured(ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// AddItemToList
        /// </summary>
        /// <param name="entityObject"></param>
        protected override void AddItemToList(EntityObject entityObject)
        {
            // A new collection is built from the current items plus the added entity, which is
            // then selected; initialLoad is false, so the cached initial rows stay unchanged.
            ObservableCollection<EntityObject> itemsCollection = new ObservableCollection<EntityObject>();
            this.ItemsSource.Cast<EntityObject>().ToList().ForEach(eo => itemsCollection.Add(eo));
            itemsCollection.Add(entityObject);
            SetItemsSource(itemsCollection, entityObject, false, false);
        }

        /// <summary>
        /// UpdateStatus
        /// </summary>
        protected override void UpdateStatus()
        {
            // Icons appear only when not loading and while the user is engaged (mouse over, focus
            // or open drop-down) or before the template is applied. Edit needs a selection and
            // ShowListAllowed; delete needs only a selection; add needs no selection,
            // ShowListAllowed and insert permission.
            ShowEditIcon = ShowListAllowed && this.SelectedEntityObject != null && !IsLoading && (IsMouseOver || IsFocused || this.combobox == null || this.combobox.IsDropDownOpen);
            ShowDeleteIcon = this.SelectedEntityObject != null && !IsLoading && (IsMouseOver || IsFocused || this.combobox == null || this.combobox.IsDropDownOpen);
            ShowAddIcon = ShowListAllowed && this.SelectedEntityObject == null && !IsLoading && (IsMouseOver || IsFocused || this.combobox == null || this.combobox.IsDropDownOpen) && HasInsertPermission;
            OnStatusChanged();
        }

        #endregion

        #region private properties methods

        /// <summary>
        /// OnShowListAllowedChanged
        /// </summary>
        /// <param name="dependencyObject"></param>
        /// <param name="e"></param>
        private static void OnShowListAllowedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Before OnApplyTemplate there is no popup control; StatusChanged copies the value
            // later.
            var lookupComboBox = (LookupComboBox)dependencyObject;
            if (lookupComboBox.busyContentControl != null)
            {
                lookupComboBox.busyContentControl.ShowListAllowed = lookupComboBox.ShowListAllowed;
            }
        }

        /// <summary>
        /// LoadDataFromQuery
        /// </summary>
        private void LoadDataFromQuery(bool initialLoad, string filter)
        {
            // Search loads are skipped when the filter is unchanged or both filters are empty.
            // Example: after typing "ab" and then "ab" again, the second load is skipped; clearing
            // to "" differs from "ab", so it continues and is handled just below.
            if (!initialLoad && (filter == this.lastAppliedFilter || (string.IsNullOrEmpty(filter) && string.IsNullOrEmpty(lastAppliedFilter))))
            {
                return;
            }
            else
            {
                this.lastAppliedFilter = filter;
            }

            // Prevent reloading when data and filter have not changed, keep initial list
            if (!initialLoad && string.IsNullOrEmpty(filter) && this.initialCollection != null)
            {
                SetInitialItemsSource();
                return;
            }

            // With the drop-down closed the ordinary loading event is raised; while it is open the
            // filtering event is raised. Both set the popup's busy flag.
            if (!combobox.IsDropDownOpen)
            {
                OnItemsLoading();
            }
            else
            {
                OnItemsLoadingDuringFiltering();
            }

            // Cancels the token of any query still running, so an older search's results are
            // cancelled once a newer one starts.
            if (queryCancellationTokenSource != null)
            {
                queryCancellationTokenSource.Cancel();
            }
            queryCancellationTokenSource = new CancellationTokenSource();

            // Create query
            var query = BuildQuery((!initialLoad && !string.IsNullOrEmpty(filter)) ? filter : null, this.DisplayExpression);

            BuildItemTemplate();

            var collection = new ObservableCollection<EntityObject>();
            var initialLoadOfData = initialLoad;
            // The row cap is sent as MaxRowCount unless all rows were requested or the cap is
            // int.MaxValue, in which case no limit is passed.
            var queryRequest = QueryRequest.Create(query, null, new SelectSettings() { Environment = this.DataContextConnection.DataContext.Environment, MaxRowCount = !showAllRows && maxNumberOfRows != int.MaxValue ? (long?)maxNumberOfRows : null });
            // The results are read from queryRequest.QueryTask below, not from this call's return
            // value.
            this.DataContextConnection.DataContext.SelectMultipleAsync(new QueryRequest[] { queryRequest }, queryCancellationTokenSource.Token);

            // Turns the task's list of rows into a stream of single rows on the dispatcher. The
            // returned disposer does nothing; cancelling a load relies on the token passed above.
            Observable.Create<EntityObject>(o =>
            {
               queryRequest.QueryTask.ToObservable().ObserveOnDispatcher().Subscribe(entityObjects =>
               {
                   foreach (var entityObject in entityObjects)
                       o.OnNext(entityObject);
               }, ex => o.OnError(ex), () => o.OnCompleted());

               return () => {};
           }).ObserveOnDispatcher().Subscribe(collection.Add,
               ex => { ErrorDialog.ShowErrorMessage(ex); OnItemsLoaded(); },
               () =>
               {
                   // Only after the whole result has arrived is the collection handed to
                   // SetItemsSource.
                   SetItemsSource(collection, initialLoadOfData);

                   // Only an initial load picks the search mode. With a cap of 100, 100 returned
                   // rows send later searches to the data source through LoadDataFromQuery(false,
                   // text), while 40 rows clear the search function.
                   if (initialLoad)
                   {
                       // Change search function to search in database only when there are more rows than fit in the combobox
                       if (collection.Count >= maxNumberOfRows && !showAllRows)
                       {
                           combobox.SearchFunction = searchText =>
                               LoadDataFromQuery(false, searchText);
                       }
                       else
                       {
                           combobox.SearchFunction = null;
                       }
                   }
               });
        }

        /// <summary>
        /// LoadDataFromList
        /// </summary>
        private void LoadDataFromList(bool initialLoad, string filter)
        {
            // Same skip rule as in LoadDataFromQuery; the filter here is already escaped by the
            // search function set below.
            if (!initialLoad && (filter == this.lastAppliedFilter || (string.IsNullOrEmpty(filter) && string.IsNullOrEmpty(lastAppliedFilter))))
            {
                return;
            }
            else
            {
                this.lastAppliedFilter = filter;
            }

            // Prevent reloading when data and filter have not changed, keep initial list
            if (!initialLoad && string.IsNullOrEmpty(filter) && this.initialCollection != null)
            {
                SetInitialItemsSource();
                return;
            }

            if (!combobox.IsDropDownOpen)
            {
                OnItemsLoading();
            }
            else
            {
                OnItemsLoadingDuringFiltering();
            }

            // The previous list's query is cancelled before a new NamedList replaces it.
            if (this.lookupList != null)
            {
                this.lookupList.CancelQueryExecution();
            }
            // Each load uses a fresh NamedList, uncapped (int.MaxValue) after load-all, and
            // starting from this control's Condition.
            this.lookupList = new NamedList()
            {
                DoNotLoadReportViews = true,
                MaximumNumberOfRows = showAllRows ? int.MaxValue : (int?)maxNumberOfRows,
                DataContextConnection = this.DataContextConnection,
                ListName = this.ListName,
                Condition = this.Condition,
            };

            // Each space-separated word must match. Example: condition "A = 1", filter "foo bar"
            // and DisplayMemberPath Name give "(A = 1) And ((Current.Name + '') Like '%foo%' And
            // (Current.Name + '') Like '%bar%')".
            if (!initialLoad && !string.IsNullOrEmpty(filter))
            {
                // Add filter to condition; search all rows which start with the filter text for every word in the filter
                if (!string.IsNullOrEmpty(this.lookupList.Condition))
                {
                    this.lookupList.Condition = string.Format("({0}) And ", this.lookupList.Condition);
                }

                // Split searchable words by spaces
                string[] filterElements = filter.Split(' ');
                this.lookupList.Condition += "(";
                bool first = true;
                foreach (string filterElement in filterElements)
                {
                    // Rows should have all words in the filter text
                    if (!first)
                    {
                        this.lookupList.Condition += " And ";
                    }

                    if (!string.IsNullOrEmpty(this.DisplayExpression))
                    {
                        // With a DisplayExpression the words are matched against that expression
                        // instead of the display member.
                        this.lookupList.Condition += string.Format("({0} + '') Like '%{1}%'", DisplayExpression, filterElement);
                    }
                    else
                    {
                        this.lookupList.Condition += string.Format("(Current.{0} + '') Like '%{1}%'", DisplayMemberPath, filterElement);
                    }
                    first = false;
                }
                this.lookupList.Condition += ")";
            }

            var initialLoadOfData = initialLoad;
            // When the list's items change they are copied into a new collection and passed to
            // SetItemsSource; an initial load then sets the search mode the same way as the query
            // path.
            this.lookupList.ItemsChanged += (sender, e) =>
            {
                ObservableCollection<EntityObject> collection = new ObservableCollection<EntityObject>();
                if (lookupList.Items != null)
                {
                    lookupList.Items.ToList().ForEach(i => collection.Add(i));
                }
                SetItemsSource(collection, initialLoadOfData);
                if (initialLoadOfData)
                {
                    // Change search function to search in database only when there are more rows than fit in the combobox
                    if (collection.Count >= maxNumberOfRows && !showAllRows)
                    {
                        // Search text is escaped with EscapeTCQLString before it is placed inside
                        // the Like patterns built above.
                        combobox.SearchFunction = searchText =>
                            LoadDataFromList(false, ConditionBuilder.EscapeTCQLString(searchText));
                    }
                    else
                    {
                        combobox.SearchFunction = null;
                    }
                }
            };
            // A list error is shown with the list name, and OnItemsLoaded clears the busy state.
            this.lookupList.ErrorOccured += (sender, e) => { ErrorDialog.ShowErrorMessage(string.Format("Items for combobox could not be loaded from list {0}.", ListName), e.Error); OnItemsLoaded(); };
            this.lookupList.ReloadData(false);

            // The execution error is checked right after ReloadData and thrown; ReloadItems
            // catches it for initial loads.
            if (!string.IsNullOrEmpty(this.lookupList.ExecutionError))
            {
                throw new Exception(this.lookupList.ExecutionError);
            }

            // On the first load without a DisplayMemberPath, the display comes from the first
            // bound column: "=Current.Name" gives DisplayMemberPath "Name", "=A + B" gives
            // DisplayExpression "A + B" with an item template, and anything else falls back to the
            // entity's default display property.
            if (initialLoad && string.IsNullOrEmpty(this.DisplayMemberPath))
            {
                var firstColumn = this.lookupList.List.Columns.Where(c => c is BoundCell).Cast<BoundCell>().FirstOrDefault();

                if (firstColumn != null)
                {
                    if (firstColumn.Content.StartsWith("=Current."))
                    {
                        this.DisplayMemberPath = firstColumn.Content.Replace("=Current.", string.Empty);
                    }
                    else if (firstColumn.Content.StartsWith("="))
                    {
                        // Display expression
                        DisplayExpression = firstColumn.Content.Substring(1);
                        BuildItemTemplate();
                    }
                    else if (this.lookupList.ModelEntity != null)
                    {
                        this.DisplayMemberPath = this.lookupList.ModelEntity.DefaultDisplayPropertyName;
                    }
                }
                else if (this.lookupList.ModelEntity != null)
                {
                    this.DisplayMemberPath = this.lookupList.ModelEntity.DefaultDisplayPropertyName;
                }
            }
            this.lookupList.OnClosed(); // Dispose the list object, reasoning - no events are expected now, also disposing prevents issues when Dispatcher operations are still busy
        }

        /// <summary>
        /// With a DisplayExpression, parses a DataTemplate whose TextBlock shows each row through
        /// the ExpressionConverter resource, with the encoded expression and connection name joined
        /// by ';' as parameter. Without one, ItemTemplate is left as it is, which ReloadItems has
        /// just cleared. Doubled braces in the format string become the literal braces of the
        /// binding markup.
        /// </summary>
        private void BuildItemTemplate()
        {
            if (!string.IsNullOrEmpty(DisplayExpression))
            {
                var escapedExpression = ExpressionConverter.EncodeExpressionParameterString(this.DisplayExpression);
                var xaml = string.Format(
@"<DataTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">
<TextBlock Text=""{{Binding Path=Me, Converter={{StaticResource ExpressionConverter}}, ConverterParameter='{0};{1}'}}"" />
</DataTemplate>",
                   escapedExpression,
                   this.DataContextConnection.Name);
                this.ItemTemplate = (DataTemplate)XamlReader.Parse(xaml);
            }
        }

        /// <summary>
        /// SetInitialItemsSource, is called when initial data is loaded and the no filter has been applied
        /// </summary>
        private void SetInitialItemsSource()
        {
            // Restores the cached rows while keeping the selected instance. Example: cached [A, B,
            // C] with B2 (B's Uuid) selected gives [A, B2, C]; a selected D with no match gives
            // [A, B, C, D]; with nothing selected the cache itself is used.
            var currentSelectedItem = combobox.SelectedItem as EntityObject;
            EntityObject selectedItemToSelect = null;
            if (currentSelectedItem != null)
            {
                // EntityObject does not implement IEquatable, do not know if this is a good idea to change, thereof the compare below
                selectedItemToSelect = this.initialCollection.FirstOrDefault(e => e.ObjectUuid == currentSelectedItem.ObjectUuid);
            }

            if (currentSelectedItem != null && selectedItemToSelect == null)
            {
                // Add selected item which exists in the combobox that is not in the list useing the Union
                this.ItemsSource = this.initialCollection.Union(new List<EntityObject>() { currentSelectedItem }).ToList();
            }
            else if (selectedItemToSelect == null)
            {
                // Simply set the ItemsSource as there is nothing to replace
                this.ItemsSource = this.initialCollection;
            }
            else
            {
                // Swap selected item with item from initial collection so a given key based combobox will select the correct item
                var index = this.initialCollection.IndexOf(selectedItemToSelect);
                // A copy is edited so the cached collection itself keeps its original rows for
                // later restores.
                var itemsSource = this.initialCollection.Select(e => e).ToList();
                itemsSource.RemoveAt(index);
                itemsSource.Insert(index, currentSelectedItem);
                this.ItemsSource = itemsSource;
            }
        }

        /// <summary>
        /// SetItemsSource
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="initialLoad"></param>
        private void SetItemsSource(ObservableCollection<EntityObject> collection, bool initialLoad)
        {
            // Chooses which row to select after a load, using the Tag saved from the previous
            // selection, and then hands over to the four-argument overload.
            var oldTag = this.Tag;

            // Do not update selected item when drop down is open, AND keep the current item from the list when drop down is open
            if (combobox != null)
            {
                // While the drop-down is open (outside load-all), only the items are swapped so
                // the user's list and selection stay as they are; DataLoaded is not set on this
                // path.
                if (combobox.IsDropDownOpen && !this.reloadAllOperation)
                {
                    this.ItemsSource = collection;
                    if (initialLoad)
                    {
                        this.initialCollection = collection;
                    }
                    OnItemsLoaded();
                    return;
                }
                else if (oldTag != null)
                {
                    this.reloadAllOperation = false;
                    // Search for old entityobject
                    var newSelectedItem = collection.FirstOrDefault(i => i.ObjectUuid == new Guid(oldTag.ToString()));
                    if (newSelectedItem != null)
                    {
                        // Old item was found, use it
                        SetItemsSource(collection, newSelectedItem, false, initialLoad);
                    }
                    else
                    {
                        // Old item was not found
                        bool oldItemFound = false;
                        // The missing row can only be fetched when the list name is an entity view
                        // or an entity name is set; the entity comes from the view's target or
                        // from ModelEntityName.
                        if ((!string.IsNullOrEmpty(ListName) && DataContextConnection.DataContext.Model.EntityViews.Contains(ListName)) || !string.IsNullOrEmpty(ModelEntityName))
                        {
                            ModelEntityBase modelEntity = null;
                            if (!string.IsNullOrEmpty(ListName))
                            {
                                modelEntity = DataContextConnection.DataContext.Model.EntityViews[ListName].TargetEntity;
                            }
                            else
                            {
                                modelEntity = DataContextConnection.DataContext.Model.Entities[ModelEntityName];
                            }
                            if (modelEntity != null)
                            {
                                oldItemFound = true;
                                string includeClause = string.Empty;

                                // For speeding up loading, if a default form is defined on the model entity, use this form to select needed columns
                                var defaultFormName = string.Empty;
                                if (modelEntity != null) defaultFormName = modelEntity.DefaultFormName;
                                // The include clause comes from the entity's default form when
                                // that form exists, or else becomes ".Include(*)". Example for
                                // entity Customer: "From I In Customer.Include(*) Where
                                // I.CustomerUuid = @EntityObjectUuid Select I".
                                if (!String.IsNullOrEmpty(defaultFormName) && DataContextConnection.DataContext.Model.EntityViews.Contains(defaultFormName))
                                    includeClause = ((Form)DataContextConnection.DataContext.Model.EntityViews[defaultFormName].Configuration).IncludeClause;
                                if (String.IsNullOrEmpty(includeClause))
                                    includeClause = ".Include(*)";

                                string query = string.Format("From I In {0}{1} Where I.{0}Uuid = @EntityObjectUuid Select I",
                                    modelEntity.Name,
                                    includeClause);
                                var parameters = new List<QueryParameter>();
                                parameters.Add(new QueryParameter("@EntityObjectUuid", new Guid(oldTag.ToString())));
                                var itemsCollection = collection;
                                var itemReceived = false;
                                // The async result adds the fetched row and selects it. If the row
                                // no longer exists or none arrives, the items source is set without
                                // a selection.
                                DataContextConnection.DataContext.SelectSingleAsync(query, parameters).ObserveOnDispatcher().Subscribe(eo =>
                                {
                                    // Read entityobject and add it to the item source collection, also select item
                                    itemReceived = true;
                                    if (eo != null)
                                    {
                                        itemsCollection.Add(eo);
                                    }
                                    SetItemsSource(collection, eo, false, initialLoad);
                                }, ex =>
                                {
                                    // Exception, write to log
                                    Logger.Write(LogLevel.Information, ex);
                                    ErrorDialog.ShowErrorMessage(ex);
                                    SetItemsSource(collection, null, false, initialLoad);
                                }, () =>
                                {
                                    // Sequence completed
                                    if (!itemReceived)
                                    {
                                        SetItemsSource(collection, null, false, initialLoad);
                                    }
                                });
                            }
                        }
                        // Without an entity to query, the items are set and SelectItem runs with
                        // null.
                        if (!oldItemFound)
                        {
                            // No modelentity found to search old item, set itemsource
                            SetItemsSource(collection, null, false, initialLoad);
                        }
                    }
                }
                else
                {
                    // Nog tag found that was used for selection;
                    // select first item if this property is set
                    if (SelectFirst && collection.Count > 0)
                    {
                        SetItemsSource(collection, collection.First(), false, initialLoad);
                    }
                    else
                    {
                        // Clear the selected item
                        SetItemsSource(collection, null, true, initialLoad);
                    }
                }
            }
            else
            {
                // Without a combobox nothing can be selected, so only the items are set.
                SetItemsSource(collection, null, true, initialLoad);
            }
        }

        /// <summary>
        /// SetItemsSource
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="selectedItem"></param>
        /// <param name="skipSelectingItem"></param>
        private void SetItemsSource(ObservableCollection<EntityObject> collection, EntityObject selectedItem, bool skipSelectingItem, bool initialLoad)
        {
            // The flag covers only the ItemsSource swap; the following SelectItem runs with the
            // flag cleared, so a selection made there can reach SelectedEntityObject through
            // SelectionChanged.
            skipUpdatingSelectedEntityObject = true;
            this.ItemsSource = collection;
            if (initialLoad)
            {
                this.initialCollection = collection;
            }
            skipUpdatingSelectedEntityObject = false;
            DataLoaded = true;
            if (!skipSelectingItem)
            {
                // Items not in the list are not allowed here, since the chosen row has just been
                // taken from or added to the collection.
                SelectItem(selectedItem, false);
            }
            // Raised on every completed path, which clears the popup's busy state.
            OnItemsLoaded();
        }

        /// <summary>
        /// SelectItem
        /// </summary>
        /// <param name="entityObject"></param>
        /// <param name="allowItemsNotInList"></param>
        private void SelectItem(EntityObject entityObject, bool allowItemsNotInList)
        {
            // Needs the template applied; allowItemsNotInList lets rows from outside the loaded
            // items be shown, such as those from the opened list.
            combobox.SelectItem(entityObject, allowItemsNotInList);
        }

        /// <summary>
        /// Refreshes the visual state when the validation error flag changes.
        /// </summary>
        /// <param name="e">The changed property</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Validation errors change the visual state, so a change to HasError triggers an
            // update.
            if (e.Property == Validation.HasErrorProperty)
            {
                this.UpdateStates(true);
            }
        }

        /// <summary>
        /// Updates the visual states of the ComboBox
        /// </summary>
        /// <param name="useTransitions">True to use a transition when updating visual state, false to snap</param>
        private void UpdateStates(bool useTransitions)
        {
            // Valid, InvalidFocused and InvalidUnfocused match the states declared on the class;
            // focus only matters when there is an error.
            if (!Validation.GetHasError(this))
            {
                VisualStateManager.GoToState(this, "Valid", useTransitions);
            }
            else
            {
                if (isFocused)
                {
                    VisualStateManager.GoToState(this, "InvalidFocused", useTransitions);
                }
                else
                {
                    VisualStateManager.GoToState(this, "InvalidUnfocused", useTransitions);
                }
            }
        }

        /// <summary>
        /// Runs a nested dispatcher frame until a queued background-priority callback ends it, so
        /// work at higher priority, such as rendering, is processed first; any exception is
        /// swallowed.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        private void DoEvents()
        {
            try
            {
                DispatcherFrame frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(this.ExitFrame), frame);
                Dispatcher.PushFrame(frame);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Setting Continue to false ends the frame pushed by DoEvents.
        /// </summary>
        private object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }
        #endregion
    }
}
