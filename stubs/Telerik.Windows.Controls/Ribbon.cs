// Stand-in for Telerik's ribbon: a tab control of tabs holding groups of buttons.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public class RadRibbonView : TabControl
    {
        /// <summary>
        /// No code in this stub raises HelpRequested, while Telerik's ribbon view raises it when
        /// its help button is clicked.
        /// </summary>
        public event RoutedEventHandler HelpRequested;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (item is RadRibbonTab tab) ((TabItem)element).Header = tab.Header;
        }
    }

    /// <summary>Holds ribbon groups or buttons; shown as the content of a tab of the ribbon view.</summary>
    public class RadRibbonTab : HeaderedItemsControl { }

    public class RadRibbonGroup : HeaderedItemsControl { }

    public class RadRibbonButton : Button
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RadRibbonButton),
            new PropertyMetadata(null, (d, e) => ((ContentControl)d).Content = e.NewValue));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }

    public class RadRibbonSplitButton : RadRibbonButton { }

    public class RadRibbonToggleButton : ToggleButton
    {
        public static readonly DependencyProperty TextProperty = RadRibbonButton.TextProperty.AddOwner(typeof(RadRibbonToggleButton),
            new PropertyMetadata(null, (d, e) => ((ContentControl)d).Content = e.NewValue));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
