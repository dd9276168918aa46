/*
 * Base class for clickable entries inside a SignalDetail. It switches visual states on hover and
 * on selection. On a left click it edits the shared selection in SignalDetailsViewModel for the
 * parent's SignalType. It then has SignalDetailSelectionManager refresh IsSelected on all
 * registered items, and has the view model reload its signal lookup.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Composition;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    [TemplateVisualState(GroupName = "CommonStates", Name = "Normal")]
    [TemplateVisualState(GroupName = "CommonStates", Name = "MouseOver")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Selected")]
    [TemplateVisualState(GroupName = "SelectionStates", Name = "Unselected")]
    public abstract class SignalDetailItem : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SignalDetailItem), new PropertyMetadata(null));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(SignalDetailItem), new PropertyMetadata(false, OnIsSelectedChanged));

        private SignalDetailsViewModel signalDetailsViewModel = CompositionCatalog.Current.GetExportedValue<SignalDetailsViewModel>();

        public SignalDetailItem()
        {
            MouseEnter += (sender, e) =>
            {
                VisualStateManager.GoToState(this, "MouseOver", true);
            };

            MouseLeave += (sender, e) =>
            {
                VisualStateManager.GoToState(this, "Normal", true);
            };

            MouseLeftButtonDown += (sender, e) =>
            {
                // The nearest SignalDetail ancestor decides which selection bucket the click
                // edits. An item outside any SignalDetail ignores clicks.
                var parentList = this.ParentOfType<SignalDetail>();
                if (parentList != null)
                {
                    string type = parentList.SignalType;
                    // Only Ctrl alone or Alt alone counts as multi-selection, because Modifiers is
                    // a flag set. Ctrl+Alt or any combination with Shift compares unequal and
                    // gives a single selection.
                    bool multiSelection = Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Alt;

                    if(!multiSelection)
                    {
                        // A plain click empties every type's selection, not just this one's. The
                        // click therefore always ends with exactly this item selected, even if it
                        // was selected before.
                        signalDetailsViewModel.SelectedSignalDetailsPerType.ToList().ForEach(s => s.Value.Clear());
                    }

                    // With a modifier held, this toggles the item: a selected item is removed and
                    // an unselected one is added. After a plain click the list is already empty,
                    // so the item is always added.
                    if (signalDetailsViewModel.SelectedSignalDetailsPerType[type].Contains(DataContext))
                    {
                        signalDetailsViewModel.SelectedSignalDetailsPerType[type].Remove(DataContext);
                    }
                    else
                    {
                        signalDetailsViewModel.SelectedSignalDetailsPerType[type].Add(DataContext);
                    }

                    // The visual state changes only after this refresh, because the manager sets
                    // IsSelected, not this handler.
                    SignalDetailSelectionManager.NotifySelectionChanged();
                    signalDetailsViewModel.LoadSignalLookup(type, multiSelection);
                }
            };
        }


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (SignalDetailItem)d;
            if ((bool)e.NewValue)
            {
                VisualStateManager.GoToState(control, "Selected", true);
            }
            else
            {
                VisualStateManager.GoToState(control, "Unselected", true);
            }
        }
    }
}
