/*
 * Code-behind for a WPF user control whose constructor only loads the content defined in its XAML,
 * with no further logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.UI.Shell.Configuration
{
    /// <summary>
    /// Interaction logic for AccountConfigurationWelcomeControl.wpf.xaml
    /// </summary>
    public partial class AccountConfigurationWelcomeControl : UserControl
    {
        public AccountConfigurationWelcomeControl()
        {
            InitializeComponent();
        }
    }
}
