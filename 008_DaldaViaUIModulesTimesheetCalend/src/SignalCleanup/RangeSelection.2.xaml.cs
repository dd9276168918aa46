/*
 * Code-behind for a WPF user control; its constructor just builds the layout declared in markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.SignalCleanup {
    /// <summary>
    /// Interaction logic for RangeSelection.xaml
    /// </summary>
    public partial class RangeSelection : UserControl {
        public RangeSelection() {
            // Without this call the elements declared in the XAML markup are never created or
            // connected.
            this.InitializeComponent();
        }
    }
}
