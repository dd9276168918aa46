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
            // If the page receives focus but no element in its focus scope is focused, focus moves
            // back to the new-device name box.
            GotFocus += (sender, e) =>
            {
                if (FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) == null)
                {
                    NewDeviceTextBox.Focus();
                }
            };
        }
    }
}
