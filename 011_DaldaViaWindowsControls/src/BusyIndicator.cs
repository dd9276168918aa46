/*
 * Wraps content in an overlay that switches between the Busy and Idle visual states as IsBusy
 * changes, and raises BusyChanged after every change. Going busy records the element holding focus
 * in the control's focus scope. Going idle puts focus back on that element or, when nothing usable
 * was recorded, on the first input control of the content. If the target is disabled at that
 * moment, a one-shot IsEnabledChanged handler retries the focus once that property changes.
 */
using Telerik.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using DaldaVia.Common;
using DaldaVia.Windows.Controls.ModelEntityControls;
using DaldaVia.Windows.Controls.Properties;
using Telerik.Windows.Controls.GridView;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Input;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
    public class BusyIndicator : ContentControl
    {
        /// <summary>
        /// Defaults to false, and every change runs OnIsBusyChanged, which also keeps the visual
        /// state in step.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, OnIsBusyChanged));

        public static readonly DependencyProperty BusyIndicatorRadiusProperty = DependencyProperty.Register("BusyIndicatorRadius", typeof(double), typeof(BusyIndicator), new PropertyMetadata(24.0));

        /// <summary>
        /// Defaults to the BusyIndicatorContent resource, so an overlay shows waiting content
        /// without any setting.
        /// </summary>
        public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata(Properties.Resources.BusyIndicatorContent));

        public static readonly DependencyProperty BusyIndicatorForegroundProperty = DependencyProperty.Register("BusyIndicatorForeground", typeof(Brush), typeof(BusyIndicator), new PropertyMetadata(null));

        static BusyIndicator()
        {
            // Makes WPF look up the default style keyed by this type in the theme resources, which
            // supplies the template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BusyIndicator), new FrameworkPropertyMetadata(typeof(BusyIndicator)));
        }

        /// <summary>
        /// Set each time IsBusy turns true and read when it turns false; the element is read back
        /// through Target, which may be null.
        /// </summary>
        private DaldaVia.Common.WeakReference<UIElement> focusedElement;

        /// <summary>
        /// Raised in both directions, after any focus handling, with null event args.
        /// </summary>
        public event EventHandler BusyChanged;

        public bool IsBusy
        {
            get
            {
                return (bool)GetValue(IsBusyProperty);
            }
            set
            {
                SetValue(IsBusyProperty, value);
            }
        }

        public double BusyIndicatorRadius
        {
            get
            {
                return (double)GetValue(BusyIndicatorRadiusProperty);
            }
            set
            {
                SetValue(BusyIndicatorRadiusProperty, value);
            }
        }

        public object BusyContent
        {
            get
            {
                return GetValue(BusyContentProperty);
            }
            set
            {
                SetValue(BusyContentProperty, value);
            }
        }

        public Brush BusyIndicatorForeground
        {
            get
            {
                return (Brush)GetValue(BusyIndicatorForegroundProperty);
            }
            set
            {
                SetValue(BusyIndicatorForegroundProperty, value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // IsBusy may already be true before the template exists, so the state is applied again
            // once the template is in place.
            this.ChangeVisualState();
        }

        private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BusyIndicator BI = d as BusyIndicator;
            if (BI == null)
            {
                return;
            }
            if (BI.IsBusy)
            {
                // Reads focus within the indicator's own focus scope, not the application-wide
                // keyboard focus.
                var element = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(BI)) as UIElement;
                BI.focusedElement = new DaldaVia.Common.WeakReference<UIElement>(element);

                BI.ChangeVisualState();
            }
            else
            {
                BI.ChangeVisualState();
                var window = BI.ParentOfType<RadWindow>();
                // The active form is a NamedForm inside the content or, failing that, an enclosing
                // FilterForm; it only widens the condition below.
                var activeForm = BI.FindChildByType<NamedForm>() ?? BI.ParentOfType<DaldaVia.Windows.Controls.ModelEntityControls.FilterForm>();
                if (BI != null && !BI.IsBusy)
                {
                    var focused = BI.focusedElement;
                    // Focus is restored when a form is present, the enclosing RadWindow is active,
                    // or an element was recorded while busy; otherwise focus is left alone.
                    bool resetFocusNeeded = activeForm != null || (window != null && window.IsActiveWindow) || focused != null;

                    if (resetFocusNeeded)
                    {
                        var content = BI.Content as UIElement;
                        if (content != null)
                        {
                            UIElement focusedElement = BI.focusedElement != null ? BI.focusedElement.Target : null;


                            // A missing element or a container (list, modal window, pane group,
                            // document view) is not a useful input, so the first input control in
                            // the content is used instead.
                            if (focusedElement == null || focusedElement is NamedList || focusedElement is ModalWindow || focusedElement is RadPaneGroup || focusedElement is DocumentView)
                            {
                                var firstControl = content.GetFirstInputControl<UIElement>();
                                if (firstControl != null)
                                {
                                    var element = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(firstControl)) as UIElement;


                                    // Only takes focus when the scope holds nothing, a container
                                    // or a grid cell, so focus already placed on a real input is
                                    // not overridden.
                                    if (element == null || element == null || element is NamedList || element is NamedForm || element is ModalWindow || element is RadPaneGroup || element is DocumentView || element is GridViewCell)
                                    {
                                        // Subscribed before the focus call so that, if the control
                                        // is still disabled, the handler repeats the attempt once
                                        // IsEnabled changes.
                                        firstControl.IsEnabledChanged += SetFocusAsync;
                                        firstControl.SetFocusToControl();
                                    }
                                }
                            }
                            else
                            {
                                // Same pattern for the recorded element: plain Focus now, and a
                                // retry through SetFocus on its next enabled change.
                                focusedElement.IsEnabledChanged += SetFocus;
                                focusedElement.Focus();
                            }
                        }
                    }
                }

            }

            if (BI.BusyChanged != null)
            {
                BI.BusyChanged(BI, null);
            }
        }

        /// <summary>
        /// One-shot: removes itself on the first IsEnabled change, whichever way it goes, and
        /// refocuses only when that change enabled the control; a change to disabled ends the retry
        /// without focusing.
        /// </summary>
        private static void SetFocusAsync(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as UIElement;
            if (control != null)
            {
                control.IsEnabledChanged -= SetFocusAsync;
                if (control.IsEnabled)
                {
                    control.SetFocusToControl();
                }
            }
        }

        /// <summary>
        /// One-shot like SetFocusAsync; an element inside a NamedList gets plain Focus, any other
        /// goes through SetFocusToControl.
        /// </summary>
        private static void SetFocus(object sender, DependencyPropertyChangedEventArgs e)
        {
            var control = sender as UIElement;
            if (control != null)
            {
                control.IsEnabledChanged -= SetFocus;
                if (control.IsEnabled)
                {
                    if (control.ParentOfType<NamedList>() != null)
                    {
                        control.Focus();
                    }
                    else
                    {
                        control.SetFocusToControl();
                    }
                }
            }

        }
        private void ChangeVisualState()
        {
            VisualStateManager.GoToState(this, IsBusy ? "Busy" : "Idle", true);
        }
    }
}
