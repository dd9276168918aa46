/*
 * Puts keyboard focus in the full file name box when the page loads, and again whenever the page
 * gets focus while nothing is focused.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Configuration
{
    public partial class AccountConfigurationFileLocationControl : UserControl
    {
        public AccountConfigurationFileLocationControl()
        {
            InitializeComponent();

            Loaded += (sender, e) => FullFileNameTextBox.Focus();
            GotFocus += (sender, e) =>
            {
                // A null focused element in the focus scope that holds this control means no child
                // kept focus.
                if (FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) == null)
                {
                    FullFileNameTextBox.Focus();
                }
            };
        }
    }
}
