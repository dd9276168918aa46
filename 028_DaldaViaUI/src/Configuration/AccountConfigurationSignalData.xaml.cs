/*
 * Pushes both signal data passwords into the wizard's underlying view model as they change, and
 * puts focus on the first password box on load or when focus lands nowhere.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Windows.Controls.Wizard;

namespace DaldaVia.UI.Configuration
{
    public partial class AccountConfigurationSignalData : UserControl
    {
        public AccountConfigurationSignalData()
        {
            InitializeComponent();

            // WPF cannot data-bind the Password property, so each edit is copied by hand; the cast
            // throws unless DataContext is a WizardViewModel of AccountConfigurationViewModel.
            SignalDataPasswordTextBox.PasswordChanged += (c, d) => ((WizardViewModel<AccountConfigurationViewModel>) DataContext).UnderlyingViewModel.SignalDataPassword = SignalDataPasswordTextBox.Password;
            RepeatedSignalDataPasswordTextBox.PasswordChanged += (c, d) => ((WizardViewModel<AccountConfigurationViewModel>)DataContext).UnderlyingViewModel.RepeatedSignalDataPassword = RepeatedSignalDataPasswordTextBox.Password;
            Loaded += (sender, e) => SignalDataPasswordTextBox.Focus();
            GotFocus += (sender, e) =>
            {
                if (FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) == null)
                {
                    SignalDataPasswordTextBox.Focus();
                }
            };
        }
    }
}
