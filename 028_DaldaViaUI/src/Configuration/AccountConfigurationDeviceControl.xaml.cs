using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DaldaVia.UI.Configuration
{
    public partial class AccountConfigurationDeviceControl : UserControl
    {
        public AccountConfigurationDeviceControl()
        {
            InitializeComponent();

            Loaded += (sender, e) => NewDeviceTextBox.Focus();
            // If the page itself receives focus, not an element inside it, focus moves on to the
            // new-device name box.
            GotFocus += (sender, e) =>
            {
                if (e.OriginalSource == this)
                {
                    NewDeviceTextBox.Focus();
                }
            };
        }
    }
}
