/*
 * Code-behind for an empty UserControl in the signal cleanup wizard; the constructor only loads
 * its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.TimesheetCalendar.SignalCleanup
{
    /// <summary>
    /// Interaction logic for Confirmation.xaml
    /// </summary>
    public partial class Confirmation : UserControl
    {
        public Confirmation()
        {
            InitializeComponent();
        }
    }
}
