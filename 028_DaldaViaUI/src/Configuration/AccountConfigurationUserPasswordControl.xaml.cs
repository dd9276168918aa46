/*
 * Copies the password box into the wizard's underlying view model on each change, and puts focus
 * on the user name box on load or when focus lands nowhere.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Windows.Controls.Wizard;

namespace DaldaVia.UI.Configuration
{
    public partial class AccountConfigurationUserPasswordControl : UserControl
    {
        public AccountConfigurationUserPasswordControl()
        {
            InitializeComponent();

            // The cast throws unless DataContext is a WizardViewModel wrapping
            // AccountConfigurationViewModel.
            PasswordTextBox.PasswordChanged += (c, d) => ((WizardViewModel<AccountConfigurationViewModel>) DataContext).UnderlyingViewModel.Password = PasswordTextBox.Password;
            Loaded += (sender, e) => UserNameTextBox.Focus();
            GotFocus += (sender, e) =>
                {
                    if (FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) == null)
                    {
                        UserNameTextBox.Focus();
                    }
                };
        }
    }
}
