/*
 * Hosts modal content in a Telerik RadWindow that the constructor sets up: it sizes to content by
 * default, is capped to the primary screen, opens centered and wires its own handlers. On load,
 * the hosting WPF Window is shown in the taskbar and takes the header text as its title. Focus
 * moves to the content's first input control, and a WindowsChangedEvent is published; closing
 * publishes it again. While the height is automatic, a SizeChanged handler pins MinHeight to the
 * content height and recenters vertically. The Title property writes into a TextBlock header,
 * Escape or Ctrl+W close the window, and the template's minimize button is hidden.
 */
namespace DaldaVia.Windows.Controls
{
    using System;
    using Telerik.Windows.Controls;
    using Telerik.Windows;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Events;

    /// <summary>
    /// Modal window.
    /// </summary>
    public class ModalWindow : RadWindow
    {
        /// <summary>
        /// Bound to the window's own Height in the constructor; its change callback is empty, so
        /// the property only mirrors Height.
        /// </summary>
        public static readonly DependencyProperty HeightChangeTrackingProperty = DependencyProperty.Register("HeightChangeTracking", typeof(double), typeof(ModalWindow), new PropertyMetadata(new PropertyChangedCallback(OnHeightChangeTrackingChanged)));
        /// <summary>
        /// Setting Title goes through OnTitleChanged, which updates or creates the TextBlock
        /// header.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ModalWindow), new PropertyMetadata(new PropertyChangedCallback(OnTitleChanged)));

        public ModalWindow() : this(true) { }

        public ModalWindow(bool sizeToContent)
            : base()
        {
            SizeToContent = sizeToContent;
            this.OpeningTime = DateTime.Now;
            this.MaxWidth = SystemParameters.MaximizedPrimaryScreenWidth;
            // Leaves 40 units below the maximized primary screen height; the SizeChanged handler
            // compares ActualHeight against this cap.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight - 40;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            Loaded += (sender, e) =>
            {
                RadWindow radWindow = sender as RadWindow;

                // The taskbar entry and title belong to the WPF Window that hosts this RadWindow,
                // if there is one.
                Window window = radWindow.ParentOfType<Window>();
                if (window != null)
                {
                    window.ShowInTaskbar = true;
                    // A header built by OnTitleChanged is a TextBlock, so its Text is used; any
                    // other header is converted to a string.
                    if (radWindow.Header is TextBlock)
                        window.Title = ((TextBlock)radWindow.Header).Text;
                    else
                        window.Title = Convert.ToString(radWindow.Header);
                }

                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(this), (this.Content as Control).GetFirstInputControl());
                // Publishes with a null payload, so subscribers learn only that the set of windows
                // changed.
                DaldaVia.UI.Common.Events.EventAggregator.Instance.GetEvent<DaldaVia.UI.Common.Events.WindowsChangedEvent>().Publish(null);
            };

            Closed += (sender, e) =>
            {
                DaldaVia.UI.Common.Events.EventAggregator.Instance.GetEvent<DaldaVia.UI.Common.Events.WindowsChangedEvent>().Publish(null);
            };

            SetBinding(HeightChangeTrackingProperty, new System.Windows.Data.Binding("Height") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self) });

            SizeChanged += new SizeChangedEventHandler((sender, e) =>
                {
                    var window = sender as ModalWindow;
                    //check if window's height is fixed
                    if (!double.IsNaN(window.Height))
                    {
                        //if window is being resized by the user, then do nothing
                        window.MinHeight = 0;
                        return;
                    }

                    //resizing by the user has finished, do not allow the window to be resized to be smaller than its content
                    //but if the window is already at has max height, then do not change it
                    if (window.ActualHeight == this.MaxHeight)
                        window.MinHeight = 0;
                    else
                        window.MinHeight = Math.Ceiling(e.NewSize.Height);

                    //center the window if it only relies its size on its content (dynamically!)
                    if (!window.IsResizing)
                        window.Top = (SystemParameters.VirtualScreenHeight - window.ActualHeight) / 2;
                }
            );

            KeyDown += (o, e) =>
            {
                // Modifiers must be exactly Control, so Ctrl+Shift+W does not close the window.
                if (e.Key == Key.Escape || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.W))
                    this.Close();
            };
        }

        /// <summary>
        /// Gets the time the window is opened.
        /// Used to detect keyboard input errors (like Caps Lock)
        /// </summary>
        public DateTime OpeningTime { get; private set; }

        public double HeightChangeTracking
        {
            get { return (double)GetValue(HeightChangeTrackingProperty); }
            set { SetValue(HeightChangeTrackingProperty, value); }
        }

        public static void OnHeightChangeTrackingChanged(DependencyObject o, DependencyPropertyChangedEventArgs ea)
        {
        }// OnHeightChangeTrackingChanged

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static void OnTitleChanged(DependencyObject o, DependencyPropertyChangedEventArgs ea)
        {
            var radWindow = o as ModalWindow;
            var header = radWindow.Header as TextBlock;
            // A null title becomes an empty string, so the header is cleared rather than left
            // stale.
            var value = ea.NewValue != null ? ea.NewValue.ToString() : string.Empty;

            if (header != null)
            {
                //renew header
                header.Text = value;
            }
            else
            {
                // Only happens when the header is not already a TextBlock; the new one gets a
                // 5-unit left margin.
                radWindow.Header = new TextBlock { Text = value, Margin = new Thickness(5, 0, 0, 0) };
            }
        }

        /// <summary>
        /// OnApplyTemplate
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Hide minimize button
            var minimizeButton = GetTemplateChild("PART_MinimizeButton") as RadButton;
            // If the template has no such part, the button is left alone.
            if (minimizeButton != null)
            {
                minimizeButton.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
