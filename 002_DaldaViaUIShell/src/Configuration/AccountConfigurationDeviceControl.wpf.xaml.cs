using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Common;
using DaldaVia.UI.Common.Theming.ApplicationThemes;
using DaldaVia.Data;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Configuration
{
    /// <summary>
    /// Interaction logic for AccountConfigurationDeviceControl.xaml
    /// </summary>
    public partial class AccountConfigurationDeviceControl : UserControl
    {
        public AccountConfigurationDeviceControl()
        {
            this.InitializeComponent();
            // Focus is deferred to Loaded because the text box cannot take focus before the
            // control is in a visual tree.
            this.Loaded += (sender, e) =>
                               {
                                   this.NewDeviceTextBox.Focus();
                               };
            this.GotFocus += (sender, e) =>
                               {
                                   // GotFocus is a routed event, so it also fires when a child
                                   // inside gets focus; refocusing only when the control itself
                                   // is the source keeps a click on a radio button or the list
                                   // from being pulled back.
                                   if (e.OriginalSource == this)
                                       this.NewDeviceTextBox.Focus();
                               };
        }
    }
}
