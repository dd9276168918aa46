/*
 * Credentials dialog that asks the user to re-enter the service username and password, and saves
 * them once the view model's online check passes. The static entry point builds a fresh dialog
 * through the composition catalog, seeds it from the application settings and shows it modally on
 * the given dispatcher. It returns the new credentials, or null when the dialog is not confirmed.
 * The submit command validates, writes the settings and sets the dialog result.
 */
using System.Windows;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Threading;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.Windows.Controls.Sync
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class UpdateCredentialsView : Dialog
    {
        [ImportingConstructor]
        public UpdateCredentialsView(UpdateCredentialsViewModel model)
        {
            this.Model = model;
            // Assigned before DataContext and InitializeComponent because SubmitDialogCommand
            // raises no change notification, so bindings must find it when they are first
            // evaluated.
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => { return true; }, o =>
            {
                this.Model.ValidateModel();
                if (string.IsNullOrEmpty(this.Model.Error))
                {
                    // Written into whichever settings object is current at submit time, which
                    // ShowChangePasswordDialog has already replaced.
                    DaldaViaApplication.Current.ApplicationSettings.ServiceUser = this.Model.Username;
                    DaldaViaApplication.Current.ApplicationSettings.ServicePassword = this.Model.Password;

                    DaldaViaApplication.Current.ApplicationSettings.Save();

                    this.SetDialogResult(true);
                }
            });

            this.DataContext = model;
            this.InitializeComponent();

            this.NewPasswordTextBox.Focus();
        }

        public UpdateCredentialsViewModel Model { get; private set; }

        public static Credentials ShowChangePasswordDialog(IRoutingService routingService, Dispatcher dispatcher)
        {
            // Runs on the given dispatcher so any thread can call this; the caller blocks until
            // the dialog closes.
            return dispatcher.Invoke<Credentials>(() =>
            {
                var dialog = CompositionCatalog.Current.GetExportedValue<UpdateCredentialsView>();
                dialog.Model.RoutingService = routingService;
                dialog.Model.Username = DaldaViaApplication.Current.ApplicationSettings.ServiceUser;
                dialog.Model.AccountId = DaldaViaApplication.Current.ApplicationSettings.UserAccountId;
                ModalWindow window = new ModalWindow { Width = 500, Height = 300, Content = dialog };
                window.Title = dialog.HeaderTitle;

                DaldaViaApplication.Current.ExecuteService(s =>
                {
                    s.OnApplicationConfigurationRequired();
                });

                // Settings are replaced after Username and AccountId were copied from the old
                // object, so a submit saves into the new one.
                DaldaViaApplication.Current.ApplicationSettings = new DaldaViaApplicationSettings();
                if (Application.Current.MainWindow != null)
                {
                    Application.Current.MainWindow.Activate();
                }
                window.ShowDialog();

                SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);

                // DialogResult is null when the window closes without a result; only true returns
                // credentials.
                if ((window.DialogResult != null) && (bool)window.DialogResult)
                {
                    DaldaViaApplication.Current.ExecuteService(s =>
                    {
                        s.OnApplicationConfigurationChanged();
                    });

                    return new Credentials(dialog.Model.Username, dialog.Model.Password);
                }
                else
                {
                    return null;
                }
            });
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(System.IntPtr windowHandle);

        private void NewPasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // PasswordBox.Password is not a dependency property and can't be bound, so each change
            // is copied into the model here.
            this.Model.Password = this.NewPasswordTextBox.Password;
        }
    }
}
