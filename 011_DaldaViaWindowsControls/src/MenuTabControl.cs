/*
 * Tab control that, on each change of selected tab, moves keyboard focus to the first input
 * control in the newly shown content. It tries again once that control has loaded, and again once
 * the enclosing NamedForm stops being busy. Only one busy-change subscription is kept at a time:
 * the form and handler from the previous selection are held in fields and removed before a new one
 * is added. It also exposes dependency properties for menu items and a collapsed state, with a
 * command handler that toggles IsCollapsed.
 */
namespace DaldaVia.Windows.Controls
{
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Telerik.Windows.Controls;

    using DaldaVia.Common;
    using DaldaVia.UI.Common;
    using DaldaVia.Windows.Controls.ModelEntityControls;

    /// <summary>
    /// MenuTabControl.
    /// </summary>
    public class MenuTabControl : RadTabControl
    {
        /// <summary>
        /// MenuItems Property
        /// </summary>
        public static readonly DependencyProperty MenuItemsProperty =
            DependencyProperty.Register("MenuItems", typeof(ObservableCollection<Control>), typeof(MenuTabControl), new PropertyMetadata(null));

        /// <summary>
        /// IsCollapsedProperty
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty = DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(MenuTabControl), new PropertyMetadata(false, OnIsCollapsedChanged));

        /// <summary>
        /// IsCollapsableProperty
        /// </summary>
        public static readonly DependencyProperty IsCollapsableProperty = DependencyProperty.Register(
            "IsCollapsable", typeof(bool), typeof(MenuTabControl), new PropertyMetadata(false));

        /// <summary>
        /// CollapsedContent Property
        /// </summary>
        public static readonly DependencyProperty CollapsedContentProperty =
            DependencyProperty.Register("CollapsedContent", typeof(UIElement), typeof(MenuTabControl), new PropertyMetadata(null));

        /// <summary>
        /// Initializes static members of the <see cref="MenuTabControl" /> class.
        /// </summary>
        static MenuTabControl()
        {
            // Makes the control look up its default template by this type rather than by
            // RadTabControl.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuTabControl), new FrameworkPropertyMetadata(typeof(MenuTabControl)));
        }

        /// <summary>
        /// Last index the selection handler acted on; it starts at the int default of 0.
        /// </summary>
        private int previouslySelectedIndex;

        /// <summary>
        /// The form and busy-change handler still waiting to move focus for the last selected tab.
        /// </summary>
        private NamedForm pendingBusyForm;

        /// <summary>
        /// Set and cleared together with pendingBusyForm, so both are null when no handler is
        /// waiting.
        /// </summary>
        private System.EventHandler<System.EventArgs> pendingBusyHandler;

        /// <summary>
        /// Gets or sets MenuItems
        /// </summary>
        public ObservableCollection<Control> MenuItems
        {
            get { return (ObservableCollection<Control>)this.GetValue(MenuItemsProperty); }

            set { this.SetValue(MenuItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets IsCollapsed
        /// </summary>
        public bool IsCollapsed
        {
            get { return (bool)this.GetValue(IsCollapsedProperty); }
            set { this.SetValue(IsCollapsedProperty, value); }
        }

        /// <summary>
        /// Gets or sets IsCollapsable
        /// </summary>
        public bool IsCollapsable
        {
            get { return (bool)this.GetValue(IsCollapsableProperty); }
            set { this.SetValue(IsCollapsableProperty, value); }
        }

        /// <summary>
        /// Gets or sets CollapsedContent
        /// </summary>
        public UIElement CollapsedContent
        {
            get { return (UIElement)this.GetValue(CollapsedContentProperty); }
            set { this.SetValue(CollapsedContentProperty, value); }
        }

        /// <summary>
        /// Sets the initial focus.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public static void SetInitialFocus(UIElement element, bool value)
        {
            // Anything that is not a Control, or a false value, leaves focus unchanged.
            var control = element as Control;

            // HACK the daldavia focus editor is not finished loaded when this method is called, therefore the control is loaded again and the focus is set 
            if (control != null && value)
            {
                control.Focus();

                // Declared before it is assigned so the lambda can unsubscribe itself. It runs
                // once, on the next Loaded event, and stays attached until Loaded fires.
                RoutedEventHandler loadedEventHandler = null;
                loadedEventHandler = (a, b) =>
                {
                    control.Loaded -= loadedEventHandler;
                    control.Focus();
                };
                control.Loaded += loadedEventHandler;
            }
        }

        /// <summary>
        /// OnIsCollapsedChanged
        /// </summary>
        private static void OnIsCollapsedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabControl = (MenuTabControl)d;
        }

        private void OnTabControlSelectionChanged(object sender, RadSelectionChangedEventArgs e)
        {
            // Repeated notifications for the same index are ignored, so focus moves only on a real
            // tab switch.
            if (this.previouslySelectedIndex != this.SelectedIndex)
            {
                this.previouslySelectedIndex = this.SelectedIndex;
                // Forces a layout pass so the newly selected content is in the visual tree before
                // it is searched for an input control.
                this.UpdateLayout();

                UIElement root = this.SelectedContent as UIElement;
                if (root != null)
                {
                    UIElement firstInputControl = root.GetFirstInputControl<UIElement>();

                    if (firstInputControl != null)
                    {
                        SetInitialFocus(firstInputControl, true);
                    }
                }

                NamedForm namedForm = this.ParentOfType<NamedForm>();

                // Removes the handler left from an earlier selection, which may still be waiting
                // on a busy form, so it cannot later move focus into the old tab's content.
                if (this.pendingBusyForm != null)
                {
                    this.pendingBusyForm.IsBusyChanged -= this.pendingBusyHandler;
                    this.pendingBusyForm = null;
                    this.pendingBusyHandler = null;
                }

                if (namedForm != null)
                {
                    System.EventHandler<System.EventArgs> loadedEventHandler = null;
                    // Busy changes are ignored while the form is still busy. On the first change
                    // to not busy, the handler unsubscribes, clears the pending fields and focuses
                    // the first input control of the content captured at selection time. If the
                    // form is already idle, nothing happens until its next busy change.
                    loadedEventHandler = (s, e1) =>
                    {
                        if (!namedForm.IsBusy)
                        {
                            namedForm.IsBusyChanged -= loadedEventHandler;
                            this.pendingBusyForm = null;
                            this.pendingBusyHandler = null;
                            UIElement elementToFocus = root.GetFirstInputControl<UIElement>();
                            if (elementToFocus != null)
                            {
                                elementToFocus.Focus();
                            }
                        }
                    };
                    namedForm.IsBusyChanged += loadedEventHandler;
                    this.pendingBusyForm = namedForm;
                    this.pendingBusyHandler = loadedEventHandler;
                }
            }
        }

        private void OnCollapseExpandExecuted(object o, ExecutedRoutedEventArgs e)
        {
            // The change goes through the dependency property, so OnIsCollapsedChanged runs
            // whenever the value flips.
            this.IsCollapsed = !this.IsCollapsed;
        }
    }
}
