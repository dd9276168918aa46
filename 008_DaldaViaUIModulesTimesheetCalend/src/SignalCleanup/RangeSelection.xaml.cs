/*
 * Code-behind for the wizard page with range options and a delete-device check box; the
 * constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.SignalCleanup
{
    /// <summary>
    /// Interaction logic for RangeSelection.xaml
    /// </summary>
    public partial class RangeSelection : UserControl
    {
        public RangeSelection()
        {
            InitializeComponent();
        }
    }
}
