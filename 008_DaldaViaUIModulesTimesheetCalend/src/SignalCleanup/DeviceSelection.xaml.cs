/*
 * Code-behind for the wizard page holding a device combo box and a signal summary list; the
 * constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.SignalCleanup
{
    /// <summary>
    /// Interaction logic for DeviceSelection.xaml
    /// </summary>
    public partial class DeviceSelection : UserControl
    {
        public DeviceSelection()
        {
            InitializeComponent();
        }
    }
}
