// Stand-in for Telerik's WPF controls: plain WPF controls under the Telerik names, with the members the parts use.
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public class RadButton : Button { }

    public class RadToggleButton : ToggleButton { }

    public class RadDropDownButton : ToggleButton
    {
        public event RoutedEventHandler DropDownOpened;

        /// <summary>
        /// IsOpen only mirrors IsChecked of a toggle button and no drop-down content is shown,
        /// while Telerik's RadDropDownButton opens a popup with its DropDownContent.
        /// </summary>
        public bool IsOpen
        {
            get { return IsChecked == true; }
            set { IsChecked = value; }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            DropDownOpened?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class RadSplitButton : RadDropDownButton { }

    public class RadComboBox : ComboBox
    {
        /// <summary>
        /// These three settings are only stored and nothing reads them, whereas Telerik's combo box
        /// uses them for text search, autocomplete and filtering.
        /// </summary>
        public TextSearchMode TextSearchMode { get; set; }

        public bool CanAutocompleteSelectItems { get; set; }

        public bool IsFilteringEnabled { get; set; }

        /// <summary>Called on every key down; true marks the key as handled.</summary>
        protected virtual bool HandleKeyDown(Key systemKey, int platformKeyCode) => false;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The platform key code passed here is always 0, whereas Telerik's combo box passes
            // the real code of the pressed key.
            if (HandleKeyDown(e.Key, 0)) e.Handled = true;
            else base.OnKeyDown(e);
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadComboBoxItem();
    }

    public class RadComboBoxItem : ComboBoxItem { }

    public enum TextSearchMode
    {
        StartsWith,
        Contains,
    }

    public class RadMenu : Menu { }

    public class RadMenuItem : MenuItem
    {
        /// <summary>
        /// Stored only, so the item still draws as a normal menu item, unlike Telerik, which draws
        /// it as a separator.
        /// </summary>
        public bool IsSeparator { get; set; }
    }

    public class RadContextMenu : ContextMenu
    {
        public static void SetContextMenu(UIElement element, RadContextMenu menu)
        {
            ((FrameworkElement)element).ContextMenu = menu;
        }
    }

    public class RadTreeView : TreeView
    {
        public event SelectionChangedEventHandler SelectionChanged;

        public new object SelectedItem
        {
            get { return base.SelectedItem; }
            // Only an item whose container is already generated at the top level gets selected,
            // and setting null deselects nothing; Telerik's tree view selects the given item
            // directly.
            set
            {
                if (ItemContainerGenerator.ContainerFromItem(value) is TreeViewItem item) item.IsSelected = true;
            }
        }

        /// <summary>
        /// Stored only; this stub has no drag and drop, so nothing expands on drop.
        /// </summary>
        public TimeSpan DropExpandDelay { get; set; }

        /// <summary>Path of item texts separated by a backslash; brings the last item found into view.</summary>
        public void BringPathIntoView(string path) => ExpandItemByPath(path, "\\")?.BringIntoView();

        public TreeViewItem ExpandItemByPath(string path, string separator)
        {
            ItemsControl parent = this;
            TreeViewItem found = null;
            foreach (var part in path.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries))
            {
                found = null;
                foreach (var item in parent.Items)
                {
                    if ((parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container) && Convert.ToString(item) == part)
                    {
                        found = container;
                        break;
                    }
                }
                if (found == null) break;
                found.IsExpanded = true;
                found.UpdateLayout();
                parent = found;
            }
            return found;
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, new[] { e.OldValue }, new[] { e.NewValue }));
        }
    }

    public class RadTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadTreeViewItem();
    }

    public delegate void RadSelectionChangedEventHandler(object sender, RadSelectionChangedEventArgs e);

    public class RadSelectionChangedEventArgs : SelectionChangedEventArgs
    {
        public RadSelectionChangedEventArgs(RoutedEvent routedEvent, IList removedItems, IList addedItems) : base(routedEvent, removedItems, addedItems) { }
    }

    public class RadTabControl : TabControl
    {
        public new event RadSelectionChangedEventHandler SelectionChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new RadSelectionChangedEventArgs(e.RoutedEvent, e.RemovedItems, e.AddedItems));
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadTabItem();
    }

    public class RadTabItem : TabItem { }

    public class RadOutlookBar : RadTabControl
    {
        public bool IsMinimized { get; set; }
    }

    public class RadOutlookBarItem : RadTabItem
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(RadOutlookBarItem));

        public static readonly DependencyProperty SmallIconProperty = DependencyProperty.Register("SmallIcon", typeof(object), typeof(RadOutlookBarItem));
    }

    public class RadTileView : ItemsControl { }

    public class RadTileViewItem : HeaderedContentControl { }

    public class RadDockPanel : DockPanel { }

    /// <summary>Busy state shown over any element; the attached values are stored only.</summary>
    public class RadBusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.RegisterAttached("IsBusy", typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.RegisterAttached("IsAnimated", typeof(bool), typeof(RadBusyIndicator));
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.RegisterAttached("BusyContent", typeof(object), typeof(RadBusyIndicator));
        public static readonly DependencyProperty DisplayAfterProperty = DependencyProperty.RegisterAttached("DisplayAfter", typeof(TimeSpan), typeof(RadBusyIndicator));

        public static bool GetIsBusy(DependencyObject element) => (bool)element.GetValue(IsBusyProperty);
        public static void SetIsBusy(DependencyObject element, bool value) => element.SetValue(IsBusyProperty, value);
        public static bool GetIsAnimated(DependencyObject element) => (bool)element.GetValue(IsAnimatedProperty);
        public static void SetIsAnimated(DependencyObject element, bool value) => element.SetValue(IsAnimatedProperty, value);
        public static object GetBusyContent(DependencyObject element) => element.GetValue(BusyContentProperty);
        public static void SetBusyContent(DependencyObject element, object value) => element.SetValue(BusyContentProperty, value);
        public static TimeSpan GetDisplayAfter(DependencyObject element) => (TimeSpan)element.GetValue(DisplayAfterProperty);
        public static void SetDisplayAfter(DependencyObject element, TimeSpan value) => element.SetValue(DisplayAfterProperty, value);
    }

    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is Visibility v && v == Visibility.Visible;
    }

    public static class FocusManagerHelper
    {
        public static object GetFocusedElement(DependencyObject element) => FocusManager.GetFocusedElement(FocusManager.GetFocusScope(element));
    }
}
