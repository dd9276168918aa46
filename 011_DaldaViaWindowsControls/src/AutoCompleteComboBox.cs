/*
 * Extends an editable RadComboBox so that typed text filters the dropdown and resolves to a
 * matching item. Key-up handlers compute a pending filter text. That text is applied either at
 * once, through a filter predicate on a CollectionViewSource view, or after a 200 ms timer,
 * through an external search function whose results arrive as a new SearchableItemsSource.
 * ItemsSource is bound to that view, so replacing SearchableItemsSource rebuilds the view and
 * restores the previous selection. When the dropdown closes, the text is matched to an item, the
 * filter is cleared and the selection is pushed to SelectedItemDeferredBinding, which also carries
 * outside selections back in while the dropdown is closed.
 */
namespace DaldaVia.Windows.Controls
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Telerik.Windows.Controls;
    using DaldaVia.Data;

    /// <summary>
    /// Represents a ComboBox that autocompletes the searchtext and automatically selects the correct search item in the itemslist
    /// </summary>
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_EditableTextBox", Type = typeof(TextBox))]
    public class AutoCompleteComboBox : RadComboBox
    {
        /// <summary>
        /// Replacing this value builds a fresh CollectionViewSource around it, with the Filter
        /// predicate and optional grouping, and reselects the previous value when it is found in
        /// the new items.
        /// </summary>
        public static readonly DependencyProperty SearchableItemsSourceProperty =
            DependencyProperty.Register(
                "SearchableItemsSource",
                typeof(IEnumerable),
                typeof(AutoCompleteComboBox),
                new PropertyMetadata(OnSearchableItemsSourceChanged));

        /// <summary>
        /// Its View becomes the control's ItemsSource through the binding set up in the
        /// constructor; it is recreated on every SearchableItemsSource change.
        /// </summary>
        public static readonly DependencyProperty CollectionViewSourceProperty =
            DependencyProperty.Register(
                "CollectionViewSource",
                typeof(CollectionViewSource),
                typeof(AutoCompleteComboBox),
                new PropertyMetadata());

        /// <summary>
        /// Carries the selection in both directions: the control writes SelectedItem here when the
        /// dropdown closes or the selection changes while closed, and values written from outside
        /// reach SelectedItem only while the dropdown is closed.
        /// </summary>
        public static readonly DependencyProperty SelectedItemDeferredBindingProperty =
            DependencyProperty.Register(
                "SelectedItemDeferredBinding",
                typeof(object),
                typeof(AutoCompleteComboBox),
                new PropertyMetadata(OnSelectedItemDeferredBindingChanged));

        /// <summary>
        /// Expression evaluated on an EntityObject to get its display text; it is used only when
        /// DisplayMemberPath is empty.
        /// </summary>
        public static readonly DependencyProperty DisplayExpressionProperty =
            DependencyProperty.Register(
                "DisplayExpression",
                typeof(string),
                typeof(AutoCompleteComboBox),
                new PropertyMetadata());

        /// <summary>
        /// Property name to group the view by. It is read only when SearchableItemsSource changes,
        /// so a later change takes effect with the next source.
        /// </summary>
        public static readonly DependencyProperty GroupByProperty =
            DependencyProperty.Register(
                "GroupBy",
                typeof(string),
                typeof(AutoCompleteComboBox),
                new PropertyMetadata());

        /// <summary>
        /// Debounce timer: each qualifying key-up restarts it, and only a tick after 200 ms without
        /// keys applies the pending filter through the search function.
        /// </summary>
        private readonly DispatcherTimer timer;

        private Popup popup;

        private TextBox textbox;

        /// <summary>
        /// Set by OnStartedLoading and cleared by OnFinishedLoading; while it is set and the
        /// dropdown is open, Enter and Tab are ignored.
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// Filter text currently applied to the view; the Filter predicate reads this field.
        /// </summary>
        private string filterText = string.Empty;

        /// <summary>
        /// Filter text computed on key-up, applied either immediately or on the timer tick.
        /// </summary>
        private string deferredFilterText = string.Empty;

        /// <summary>
        /// Text last passed to SearchFunction; UseSearchFunction compares the applied filter with
        /// it to decide whether local filtering is enough.
        /// </summary>
        private string lastSearchFilterText = string.Empty;

        /// <summary>
        /// True once a non-empty filter has been applied and reset when the dropdown closes; while
        /// false, the predicate lets every item through.
        /// </summary>
        private bool filtered;

        /// <summary>
        /// Set while the view is being rebuilt so the SelectionChanged handler ignores the
        /// selection changes the rebuild causes.
        /// </summary>
        private bool changeSearchableItemsSource = false;

        public AutoCompleteComboBox()
        {
            // The control is editable and does its own filtering; with
            // IsSynchronizedWithCurrentItem off, the view's current item does not drive the
            // selection.
            this.IsEditable = true;
            this.IsReadOnly = false;
            this.IsTextSearchEnabled = false;
            this.CanAutocompleteSelectItems = true;
            this.IsFilteringEnabled = true;
            this.TextSearchMode = TextSearchMode.Contains;
            this.StaysOpenOnEdit = true;
            this.IsSynchronizedWithCurrentItem = false;

            this.DropDownClosed += (sender, e) =>
            {
                // Passing null makes SelectItem resolve the typed text to an item by exact display
                // text instead of by a highlighted row.
                this.SelectItem((int?)null);
                // filtered is cleared before the refresh so the predicate passes every item, which
                // restores the full list for the next opening.
                this.filtered = false;
                this.RefreshFilter(string.Empty);
                // The deferred binding is written only after the selection has been resolved.
                this.SelectedItemDeferredBinding = this.SelectedItem;
            };

            this.SelectionChanged += (sender, e) =>
            {
                // While the dropdown is open, moving through items overwrites neither the typed
                // text nor the bound selection; those updates wait for DropDownClosed.
                if (this.changeSearchableItemsSource
                    || ((RadComboBox)sender).IsDropDownOpen)
                {
                    return;
                }

                this.SetText();
                this.SelectedItemDeferredBinding = this.SelectedItem;
            };

            this.KeyDown += this.AutoCompleteComboBox_KeyDown;
            this.KeyUp += this.AutoCompleteComboBox_KeyUp;

            // Binds ItemsSource to this control's CollectionViewSource.View, so assigning a new
            // CollectionViewSource swaps the items shown.
            var binding = new Binding("CollectionViewSource.View") { Mode = BindingMode.OneWay, RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
            this.SetBinding(ItemsSourceProperty, binding);

            this.timer = new DispatcherTimer();
            this.timer.Tick += this.Timer_Tick;
            this.timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
        }

        public event EventHandler<EventArgs> TagChanged;

        public event EventHandler<EventArgs> StartedLoading;

        public event EventHandler<EventArgs> FinishedLoading;

        public event EventHandler<EventArgs> ItemsChanged;

        public IEnumerable SearchableItemsSource
        {
            get { return (IEnumerable)this.GetValue(SearchableItemsSourceProperty); }
            set { this.SetValue(SearchableItemsSourceProperty, value); }
        }

        public CollectionViewSource CollectionViewSource
        {
            get { return (CollectionViewSource)this.GetValue(CollectionViewSourceProperty); }
            set { this.SetValue(CollectionViewSourceProperty, value); }
        }

        public object SelectedItemDeferredBinding
        {
            get { return this.GetValue(SelectedItemDeferredBindingProperty); }
            set { this.SetValue(SelectedItemDeferredBindingProperty, value); }
        }

        public string DisplayExpression
        {
            get { return (string)this.GetValue(DisplayExpressionProperty); }
            set { this.SetValue(DisplayExpressionProperty, value); }
        }

        public string GroupBy
        {
            get { return (string)this.GetValue(GroupByProperty); }
            set { this.SetValue(GroupByProperty, value); }
        }

        /// <summary>
        /// Invoked from RefreshFilter with the filter text in place of a local view refresh
        /// whenever UseSearchFunction allows it; loading stays set until SearchableItemsSource is
        /// replaced or another refresh path ends it.
        /// </summary>
        public Action<string> SearchFunction { get; set; }

        /// <summary>
        /// Gets or sets the number of rows from which on the search function is called again for every filter change
        /// </summary>
        internal int MaxNumberOfRows { get; set; }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call System.Windows.Controls.Control.ApplyTemplate(). In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both parts are looked up by name in the template; the key handlers and RefreshFilter
            // read and restore caret and selection state through the text box.
            this.popup = this.GetTemplateChild("PART_Popup") as Popup;
            this.textbox = this.GetTemplateChild("PART_EditableTextBox") as TextBox;

            this.textbox.LostFocus += (sender, e) =>
            {
                // Leaving the box with its text cleared drops the whole selection and the Tag and
                // raises TagChanged; with no ItemsSource nothing happens.
                if (string.IsNullOrEmpty(((TextBox)sender).Text)
                    && this.ItemsSource != null)
                {
                    this.SelectedItem = null;
                    this.SelectedValue = null;
                    this.SelectedIndex = -1;
                    this.Tag = null;
                    this.OnTagChanged();
                }
            };
        }

        /// <summary>
        /// Selects the item with the given uuid
        /// </summary>
        /// <param name="entityObject">The entityobject</param>
        /// <param name="allowItemsNotInList">Specifies if an entityobject that is not in the itemslist of the combobox can be added and selected</param>
        public void SelectItem(EntityObject entityObject, bool allowItemsNotInList)
        {
            EntityObject entity = null;
            // A null entity clears selection and text only while the dropdown is closed; with it
            // open, the call does nothing.
            if (entityObject == null)
            {
                if (!this.IsDropDownOpen)
                {
                    entity = null;
                    this.SelectedItem = null;
                    this.SelectedValue = null;
                    this.SelectedIndex = -1;
                    this.Text = string.Empty;
                }
            }
            else
            {
                // Nothing happens while ItemsSource is null.
                if (this.ItemsSource != null)
                {
                    // Matching is by ObjectUuid, not by reference, so a separately loaded copy of
                    // a record still finds the list item; the Cast requires every item to be an
                    // EntityObject.
                    entity = this.ItemsSource.Cast<EntityObject>().FirstOrDefault(e => e.ObjectUuid == entityObject.ObjectUuid);
                    // Adding requires ItemsSource to be a ListCollectionView; the passed entity is
                    // committed into the view and becomes the selection.
                    if (entity == null && allowItemsNotInList)
                    {
                        ((ListCollectionView)this.ItemsSource).AddNewItem(entityObject);
                        ((ListCollectionView)this.ItemsSource).CommitNew();
                        entity = entityObject;
                    }

                    // Clearing first makes the next assignment a change even when entity equals
                    // the current selection.
                    if (this.SelectedItem != null)
                    {
                        this.SelectedItem = null;
                    }

                    this.SelectedItem = entity;
                    this.SelectedValue = entity;

                    // Text follows the same order used throughout: DisplayMemberPath, then
                    // DisplayExpression, then ToString.
                    if (entity == null)
                    {
                        this.Text = string.Empty;
                    }
                    else if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        this.Text = this.GetDisplayMemberPathString(entity);
                    }
                    else if (!string.IsNullOrEmpty(this.DisplayExpression))
                    {
                        this.Text = entity.Evaluate<string>(this.DisplayExpression);
                    }
                    else
                    {
                        // Here the record was found or added, so entity and SelectedItem are set.
                        this.Text = this.SelectedItem.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Calls &lt;see cref="AutoCompleteComboBox.SelectItem(EntityObject, bool)"/&gt; with allowItemsNotInList on false
        /// </summary>
        /// <param name="entityObject">The entityobject</param>
        public void SelectItem(EntityObject entityObject)
        {
            this.SelectItem(entityObject, false);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // The base handling and the ItemsChanged event both run for every change to the items.
            this.OnItemsChanged();
        }

        protected override bool HandleKeyDown(Key systemKey, int platformKeyCode)
        {
            if (systemKey == Key.Return)
            {
                // While a search is pending with the list open, Return is not passed to the base
                // handler.
                if (this.IsDropDownOpen && this.isLoading)
                {
                    return false;
                }

                return base.HandleKeyDown(systemKey, platformKeyCode);
            }

            return base.HandleKeyDown(systemKey, platformKeyCode);
        }

        /// <summary>
        /// Fires the event TagChanged
        /// </summary>
        protected virtual void OnTagChanged()
        {
            if (this.TagChanged != null)
            {
                this.TagChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Fires the event StartedLoading
        /// </summary>
        protected virtual void OnStartedLoading()
        {
            // The flag is set even without subscribers, because it is what blocks Enter and Tab.
            this.isLoading = true;
            if (this.StartedLoading != null)
            {
                this.StartedLoading(this, new EventArgs());
            }
        }

        /// <summary>
        /// Fires the event FinishedLoading
        /// </summary>
        protected virtual void OnFinishedLoading()
        {
            // Raises FinishedLoading at most once per loading phase; calls made with no loading in
            // progress do nothing, which lets RefreshFilter call it on several paths.
            if (this.isLoading)
            {
                this.isLoading = false;
                if (this.FinishedLoading != null)
                {
                    this.FinishedLoading(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Fires the event ItemsChanged
        /// </summary>
        protected virtual void OnItemsChanged()
        {
            if (this.ItemsChanged != null)
            {
                this.ItemsChanged(this, new EventArgs());
            }
        }

        private static void OnSearchableItemsSourceChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = dependencyObject as AutoCompleteComboBox;
            if (comboBox != null)
            {
                comboBox.changeSearchableItemsSource = true;
                // Captured before the view is replaced so that the prior selection can be looked
                // up in the new items.
                var selectedValue = comboBox.SelectedValue;
                // A new CollectionViewSource is created each time; through the constructor's
                // binding, its View becomes the new ItemsSource.
                comboBox.CollectionViewSource = new CollectionViewSource();
                if (comboBox.SearchableItemsSource != null)
                {
                    comboBox.CollectionViewSource.Source = comboBox.SearchableItemsSource;
                    // Filter is an instance method, so the predicate reads the control's current
                    // filterText and filtered on every refresh.
                    comboBox.CollectionViewSource.View.Filter = comboBox.Filter;
                    if (!string.IsNullOrEmpty(comboBox.GroupBy))
                    {
                        comboBox.CollectionViewSource.View.GroupDescriptions.Add(new PropertyGroupDescription(comboBox.GroupBy));
                    }

                    // Restores the old selection: EntityObjects match by ObjectUuid and other
                    // items by reference, and the first match wins. Example: the old value and a
                    // reloaded copy with the same uuid in the new list make the copy the
                    // selection.
                    foreach (var item in comboBox.SearchableItemsSource)
                    {
                        var thisItem = item as EntityObject;
                        var comboValue = selectedValue as EntityObject;

                        if (thisItem != null && comboValue != null)
                        {
                            if (thisItem.ObjectUuid == comboValue.ObjectUuid)
                            {
                                comboBox.SelectedItem = item;
                                comboBox.SelectedValue = item;
                                break;
                            }
                        }
                        else
                        {
                            if (item == selectedValue)
                            {
                                comboBox.SelectedItem = selectedValue;
                                comboBox.SelectedValue = selectedValue;
                                break;
                            }
                        }
                    }
                }

                comboBox.changeSearchableItemsSource = false;
                // New items count as the end of any pending search, so loading ends here and
                // FinishedLoading is raised.
                comboBox.OnFinishedLoading();
            }
        }

        private static void OnSelectedItemDeferredBindingChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Applied only while the dropdown is closed and the value differs; the comparison is
            // by reference on object, so a boxed value type set again counts as a change.
            if (dependencyObject as AutoCompleteComboBox is AutoCompleteComboBox autoCompleteComboBox
                && !autoCompleteComboBox.IsDropDownOpen
                && e.OldValue != e.NewValue)
            {
                autoCompleteComboBox.SelectedItem = e.NewValue;
            }
        }

        // Filters the items in the combobox depending on the current text in the combobox
        private bool Filter(object value)
        {
            // No filtering when the box is empty, when no filter text is applied, or when no
            // filter has been applied since the dropdown last closed.
            if (string.IsNullOrEmpty(this.Text) || string.IsNullOrEmpty(this.filterText) || !this.filtered)
            {
                return true;
            }

            if (value == null)
            {
                return false;
            }

            string text = string.Empty;
            // The display text comes from DisplayMemberPath (via GetMember for EntityObjects,
            // reflection otherwise), then DisplayExpression, then ToString.
            if (!string.IsNullOrEmpty(this.DisplayMemberPath))
            {
                var entityObject = value as EntityObject;
                if (entityObject != null)
                {
                    var displayPath = this.GetDisplayMemberPathObject(entityObject);
                    if (displayPath != null)
                    {
                        text = displayPath.ToString();
                    }
                }
                else
                {
                    PropertyInfo pi = value.GetType().GetProperty(this.DisplayMemberPath);
                    if (pi != null)
                    {
                        // A null property value gives empty text, which only an empty filter part
                        // matches.
                        text = pi.GetValue(value, null)?.ToString().ToLower() ?? string.Empty;
                    }
                }
            }
            else
            {
                var entityObject = value as EntityObject;
                if (entityObject != null && !string.IsNullOrEmpty(this.DisplayExpression))
                {
                    text = entityObject.Evaluate<string>(this.DisplayExpression);
                }
                else
                {
                    text = value.ToString().ToLower();
                }
            }

            // Every space-separated part must occur in the text, case-insensitively and in any
            // order. Example: the filter 'mi ber' passes 'Berlin Mitte' but not 'Bonn Mitte'.
            // Empty parts from double spaces always match.
            var textSplit = this.filterText.Split(' ');
            bool result = true;
            foreach (var t in textSplit)
            {
                result &= text.ToLower().Contains(t.ToLower());
            }

            return result;
        }

        // Event handler for the keydown event
        private void AutoCompleteComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl or Win key combinations are left to the base control.
            if (Keyboard.Modifiers == ModifierKeys.Control
                || Keyboard.Modifiers == ModifierKeys.Windows)
            {
                return;
            }
            else if (e.Key == Key.Tab)
            {
                // Selects an item when pressing the tab key without losing the focus
                if (this.IsDropDownOpen)
                {
                    // While a search is pending, Tab is swallowed and nothing is selected.
                    if (this.isLoading)
                    {
                        e.Handled = true;
                        return;
                    }

                    int? selectedIndex = null;
                    // The highlighted container's position among the RadComboBoxItem containers in
                    // the popup becomes the index; when no row is highlighted, null lets
                    // SelectItem match by text.
                    var item = this.popup.Child.ChildrenOfType<RadComboBoxItem>().FirstOrDefault(c => c.IsHighlighted);
                    if (item != null)
                    {
                        selectedIndex = this.popup.Child.ChildrenOfType<RadComboBoxItem>().ToList().IndexOf(item);
                    }

                    this.SelectItem(selectedIndex);
                    this.IsDropDownOpen = false;
                    return;
                }
            }
            else if (e.Key == Key.LeftCtrl)
            {
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Return)
            {
                // Return with the list open is marked handled so it stops routing here.
                if (this.IsDropDownOpen)
                {
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (this.IsDropDownOpen)
                {
                    this.IsDropDownOpen = false;
                    e.Handled = true;
                    return;
                }
            }
            else if (!this.IsDropDownOpen
                && e.Key != Key.LeftShift
                && e.Key != Key.RightShift
                && e.Key != Key.System
                && e.Key != Key.Capital
                && e.Key != Key.CapsLock
                && e.Key != Key.Apps
                && e.Key != Key.LWin
                && e.Key != Key.RWin
                && e.Key != Key.RightAlt
                && e.Key != Key.RightCtrl)
            {
                // Opens the dropdown when a key is pressed
                this.IsDropDownOpen = true;
                // Typing into a closed box opens the list and drops the index, so the selection is
                // resolved again from the typed text when the list closes.
                this.SelectedIndex = -1;
            }
        }

        // Event handler for key up event
        private void AutoCompleteComboBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Key-ups that belong to Ctrl combinations never change the filter.
            if (Keyboard.Modifiers == ModifierKeys.Control
                || e.Key == Key.LeftCtrl
                || e.Key == Key.RightCtrl)
            {
                return;
            }

            // Refreshes the filter if an normal key is pressed
            if (e.Key != Key.Escape
                && e.Key != Key.System // alt+x
                && e.Key != Key.Right
                && e.Key != Key.Left
                && e.Key != Key.Up
                && e.Key != Key.Down
                && e.Key != Key.LeftAlt // alt+arrows
                && e.Key != Key.Tab
                && e.Key != Key.Return
                && e.Key != Key.LeftShift
                && e.Key != Key.RightShift
                && e.Key != Key.End
                && e.Key != Key.Home
                && e.Key != Key.Prior // pageup
                && e.Key != Key.Next) // pagedown
            {
                var box = (RadComboBox)sender;

                // Perform an autoselection if a part of the text is selected or the dropdown was filtered by pressing keys
                if (this.textbox.SelectionLength < this.textbox.Text.Length || this.filtered)
                {
                    // Perform a new search of the current text if alt is pressed
                    if (Keyboard.Modifiers == ModifierKeys.Alt)
                    {
                        // With Alt, the pending filter is cleared; setting the index to -1 and
                        // back raises selection changes even though the item stays the same.
                        this.deferredFilterText = string.Empty;
                        var ind = this.SelectedIndex;
                        this.SelectedIndex = -1;
                        this.SelectedIndex = ind;
                    }
                    else
                    {
                        // Otherwise the whole current text becomes the pending filter. Example:
                        // after typing 'ber', SelectionLength 0 is less than 3, so 'ber' is
                        // pending.
                        this.deferredFilterText = this.Text;
                    }
                }
                else if (this.Text == string.Empty)
                {
                    // An empty box means no filter; with the list closed, the selection and text
                    // are reset too.
                    this.deferredFilterText = string.Empty;
                    if (!box.IsDropDownOpen)
                    {
                        this.SelectedIndex = -1;
                        this.SetText();
                    }
                }
                else
                {
                    // The whole text is selected and no filter is applied, as right after an item
                    // was chosen: no filter is set, and with the list closed the current item is
                    // reselected and its display text rewritten.
                    this.deferredFilterText = string.Empty;
                    if (!box.IsDropDownOpen)
                    {
                        var ind = this.SelectedIndex;
                        this.SelectedIndex = -1;
                        this.SelectedIndex = ind;
                        this.SetText();
                    }
                }

                // With a search function and non-empty text, restarting the timer defers the call
                // until 200 ms after the last key, and loading starts now so Enter and Tab wait;
                // otherwise the filter is applied at once.
                if (this.UseSearchFunction()
                    && !string.IsNullOrEmpty(this.deferredFilterText))
                {
                    this.timer.Stop();
                    this.timer.Start();
                    this.OnStartedLoading();
                }
                else
                {
                    this.RefreshFilter(this.deferredFilterText);
                }

                // An emptied box with the list closed also clears the bound selection and the Tag
                // and raises TagChanged.
                if (this.textbox.Text.Length == 0)
                {
                    if (!this.IsDropDownOpen)
                    {
                        var i = this.SelectedIndex;
                        this.SelectedIndex = -1;
                        this.SelectedIndex = i;

                        this.SetText();

                        this.SelectedItemDeferredBinding = null;

                        this.Tag = null;
                        this.OnTagChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the typed text to an item when the dropdown closes or Tab is pressed;
        /// selectedIndex comes from a highlighted row or is null.
        /// </summary>
        private void SelectItem(int? selectedIndex)
        {
            // Without a view there is nothing to match against, so only the text is refreshed from
            // the selection.
            if (this.CollectionViewSource is not null)
            {
                // The text is captured before any selection change below can rewrite it, and
                // GetIndex matches against this captured value.
                var text = this.Text;
                // Opening the list on an existing selection without typing keeps that selection;
                // only its text is restored.
                if (this.SelectedValue is not null && !this.filtered && this.IsDropDownOpen)
                {
                    this.SetText();
                    return;
                }

                // Runs when nothing is selected or SelectedItem is set; a SelectedValue without a
                // SelectedItem is left as it is.
                if (this.SelectedValue is null || this.SelectedItem is not null)
                {
                    // If there is text in the box try to select an item in the itemssource (if the user has selected an item from the dropdown or has manual entered a text)
                    if (!string.IsNullOrEmpty(this.Text))
                    {
                        // A filter that left no items means the text matches nothing, so the
                        // selection and text are cleared.
                        if (this.CollectionViewSource.View.IsEmpty)
                        {
                            this.SelectedIndex = -1;

                            this.Text = string.Empty; // Reset searchtext if not found
                            return;
                        }

                        int index = -1;

                        // An index from a highlighted row wins; otherwise the index comes from the
                        // first item whose display text equals the text exactly.
                        if (selectedIndex.HasValue)
                        {
                            index = selectedIndex.Value;
                        }
                        else
                        {
                            index = this.GetIndex(text);
                        }

                        // Suppress repeated calling of this.SelectedItem/this.Text setter if the item has not changed
                        if (index != this.SelectedIndex)
                        {
                            this.SelectedIndex = index;
                        }

                        // Ensure that the text displayed in the input box is the result of the displaymemberpath or the displayexpression
                        if (this.SelectedValue is EntityObject entityObject)
                        {
                            if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                            {
                                this.Text = this.GetDisplayMemberPathString(entityObject);
                            }
                            else if (!string.IsNullOrEmpty(this.DisplayExpression))
                            {
                                this.Text = entityObject.Evaluate<string>(this.DisplayExpression);
                            }
                            else
                            {
                                this.Text = entityObject.ToString();
                            }
                        }
                    }
                    else
                    {
                        // Empty text always means no selection.
                        this.SelectedItem = null;
                        this.SelectedValue = null;
                        this.SelectedIndex = -1;
                    }
                }
            }
            else
            {
                this.SetText();
            }
        }

        // Finds the index of the matching text
        private int GetIndex(string searchText)
        {
            // index counts positions in the view. selectedIndex starts at 0 and stays 0 when
            // nothing matches, so unmatched text selects the first item. Example: with items
            // 'Bern' and 'Berlin', the text 'Berlin' gives 1 and 'Ber' gives 0.
            var index = 0;
            var selectedIndex = index;
            for (IEnumerator i = this.CollectionViewSource.View.GetEnumerator(); i.MoveNext(); index++)
            {
                // The comparison is exact and case-sensitive; an EntityObject with neither
                // DisplayMemberPath nor DisplayExpression is never matched.
                if (i.Current is EntityObject entityObject)
                {
                    if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        var value = this.GetDisplayMemberPathObject(entityObject);
                        if (value != null
                            && value.ToString() == searchText)
                        {
                            selectedIndex = index;
                            break;
                        }
                    }
                    else if (!string.IsNullOrEmpty(this.DisplayExpression))
                    {
                        var value = entityObject.Evaluate<string>(this.DisplayExpression);
                        if (value != null && value.ToString() == searchText)
                        {
                            selectedIndex = index;
                            break;
                        }
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        if (i.Current.ToString().ToString() == searchText)
                        {
                            selectedIndex = index;
                            break;
                        }
                    }
                    else
                    {
                        // For non-entity items, the property is looked up by reflection on each
                        // item's own type.
                        var property = i.Current.GetType().GetProperty(this.DisplayMemberPath);
                        if (property != null
                            && property.GetValue(i.Current, null).ToString() == searchText)
                        {
                            selectedIndex = index;
                            break;
                        }
                    }
                }
            }

            return selectedIndex;
        }

        // Refreshes the filter based on the searchtext in the combobox
        private void RefreshFilter(string filterText)
        {
            // Only a changed filter text does work; an unchanged one just ends loading.
            if (this.filterText != filterText)
            {
                // Because && binds tighter than ||, this exits when the text changes only between
                // null and empty, or when a non-empty filter arrives with the list closed; in both
                // cases only loading ends.
                if (string.IsNullOrEmpty(this.filterText)
                    && string.IsNullOrEmpty(filterText)
                    || !this.IsDropDownOpen
                    && !string.IsNullOrEmpty(filterText))
                {
                    // Dropdown was probably reset but not closed. This fixes a problem where the SelectedItem was not selected when searching the same value again.
                    this.OnFinishedLoading();
                    return;
                }

                // Stored before refreshing because the Filter predicate reads this field; filtered
                // stays true even when the new text is empty, until the list closes.
                this.filterText = filterText;
                if (!string.IsNullOrEmpty(filterText))
                {
                    this.filtered = true;
                }

                if (this.CollectionViewSource is not null)
                {
                    // This funciton caches certain propertyvalues, refresh them after the filter has been refreshed
                    var text = this.Text;
                    // Text, caret and selection are saved and written back after the refresh so
                    // the user's typing position survives the view or search update.
                    int caretIndex = this.textbox.CaretIndex;
                    int selectionStart = this.textbox.SelectionStart;
                    int selectionLength = this.textbox.SelectionLength;

                    // The search path does not end loading here; replacing SearchableItemsSource
                    // ends it.
                    if (this.UseSearchFunction())
                    {
                        this.SearchFunction(filterText);
                        this.lastSearchFilterText = filterText;
                    }
                    else
                    {
                        // The local path re-runs the predicate over the current items, then
                        // announces the new items and ends loading.
                        this.CollectionViewSource.View.Refresh();
                        this.OnItemsChanged();
                        this.OnFinishedLoading();
                    }

                    this.Text = text;
                    this.textbox.CaretIndex = caretIndex;
                    this.textbox.SelectionStart = selectionStart;
                    this.textbox.SelectionLength = selectionLength;
                }

                return;
            }

            this.OnFinishedLoading();
        }

        // Set the textbox text based on the selected item
        private void SetText()
        {
            // SelectedValue is preferred over SelectedItem; both follow the display order
            // DisplayMemberPath, DisplayExpression, ToString.
            if (this.SelectedValue != null)
            {
                if (this.SelectedValue is EntityObject entityObject)
                {
                    if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        var value = this.GetDisplayMemberPathObject(entityObject);
                        // A member path that gives null, or fails, yields empty text.
                        if (value == null)
                        {
                            this.Text = string.Empty;
                        }
                        else
                        {
                            this.Text = value.ToString();
                        }
                    }
                    else if (!string.IsNullOrEmpty(this.DisplayExpression))
                    {
                        this.Text = entityObject.Evaluate<string>(this.DisplayExpression);
                    }
                    else
                    {
                        this.Text = entityObject.ToString();
                    }
                }
                else if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                {
                    // For non-entity values, a property that is not found leaves Text unchanged.
                    var pi = this.SelectedValue.GetType().GetProperty(this.DisplayMemberPath);
                    if (pi != null)
                    {
                        var value = pi.GetValue(this.SelectedValue, null);
                        this.Text = value.ToString();
                    }
                }
                else
                {
                    this.Text = this.SelectedValue.ToString();
                }
            }
            else if (this.SelectedItem != null)
            {
                if (this.SelectedItem is EntityObject entityObject)
                {
                    if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                    {
                        var value = this.GetDisplayMemberPathObject(entityObject);
                        if (value == null)
                        {
                            this.Text = string.Empty;
                        }
                        else
                        {
                            this.Text = value.ToString();
                        }
                    }
                    else if (!string.IsNullOrEmpty(this.DisplayExpression))
                    {
                        this.Text = entityObject.Evaluate<string>(this.DisplayExpression);
                    }
                    else
                    {
                        this.Text = entityObject.ToString();
                    }
                }
                else if (!string.IsNullOrEmpty(this.DisplayMemberPath))
                {
                    var pi = this.SelectedItem.GetType().GetProperty(this.DisplayMemberPath);
                    if (pi != null)
                    {
                        var value = pi.GetValue(this.SelectedItem, null);
                        this.Text = value.ToString();
                    }
                }
                else
                {
                    this.Text = this.SelectedItem.ToString();
                }
            }
            else
            {
                // With no selection at all, the text is emptied.
                this.Text = string.Empty;
            }
        }

        /// <summary>
        /// Gets the &lt;see cref="AutoCompleteComboBox.DisplayMemberPath"/&gt; value for a &lt;see cref="EntityObject"/&gt;
        /// </summary>
        /// <param name="entityObject">The entityobject to get the displaymemberpath value from</param>
        /// <returns>The value of the entityobject specified by the displaymemberpath</returns>
        private object GetDisplayMemberPathObject(EntityObject entityObject)
        {
            object value = null;
            try
            {
                // Errors from evaluating the path are shown through ErrorDialog and yield null, so
                // callers treat them like a null member.
                value = entityObject.GetMember(this.DisplayMemberPath);
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
            }

            return value;
        }

        /// <summary>
        /// Gets the &lt;see cref="AutoCompleteComboBox.DisplayMemberPath"/&gt; value for a &lt;see cref="EntityObject"/&gt;
        /// </summary>
        /// <param name="entityObject">The entityobject to get the displaymemberpath value from</param>
        /// <returns>The value of the entityobject specified by the displaymemberpath</returns>
        private string GetDisplayMemberPathString(EntityObject entityObject)
        {
            var value = this.GetDisplayMemberPathObject(entityObject);
            if (value == null)
            {
                return null;
            }

            return value.ToString();
        }

        private bool UseSearchFunction()
        {
            // True when a SearchFunction is set and any of these holds: the list has at least
            // MaxNumberOfRows items, no search has run yet, the applied filter is null, or the
            // filter does not contain the last searched text. Example: last search 'ber', filter
            // 'berl', 12 items and MaxNumberOfRows 50 give false, so the local view narrows the
            // earlier results. With MaxNumberOfRows left at 0, the count test always holds.
            return this.SearchFunction != null && (this.Items.Count >= this.MaxNumberOfRows || string.IsNullOrEmpty(this.lastSearchFilterText) || this.filterText == null || this.filterText.Contains(this.lastSearchFilterText) == false);
        }

        /// <summary>
        /// Handles the timer elapsed event
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per restart.
            this.timer.Stop();
            this.RefreshFilter(this.deferredFilterText);
        }
    }
}
