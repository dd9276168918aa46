/*
 * Shows a modal dialog where the user enters the service password, and saves it to the application
 * settings once the model reports no error. ShowChangePasswordDialog builds the view through the
 * composition catalog on the dispatcher's thread, gives the model its routing service and user
 * name, and waits for the window to close. The view's submit command runs the check and the save.
 * The password box handler keeps the model's Password in step with the typed text. The caller gets
 * the new password, or null when the dialog ends without a true result.
 */
namespace DaldaVia.Windows.Controls.Sync
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;
    using DaldaVia.Data.RoutingService;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.Windows.Controls.Properties;

    /// <summary>
    /// Interaction logic for ChangePasswordView.xaml
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ChangePasswordView : Dialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordView" /> class.
        /// </summary>
        /// <param name="model">The model.</param>
        [ImportingConstructor]
        public ChangePasswordView(ChangePasswordViewModel model)
        {
            this.Model = model;

            // Submit can always run. It raises Error on the model first, so the check uses the
            // current Password. Only a null or empty error saves the password and closes the
            // dialog with true.
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
            {
                this.Model.ValidateModel();

                var error = this.Model.Error;
                if (string.IsNullOrEmpty(error))
                {
                    DaldaViaApplication.Current.ApplicationSettings.ServicePassword = this.Model.Password;
                    DaldaViaApplication.Current.ApplicationSettings.Save();
                    this.SetDialogResult(true);
                }
            });

            this.DataContext = model;
            InitializeComponent();
            NewPasswordTextBox.Focus();
        }

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public ChangePasswordViewModel Model { get; private set; }

        public static string ShowChangePasswordDialog(IRoutingService routingService, System.Windows.Threading.Dispatcher dispatcher)
        {
            // Invoke runs the delegate on the dispatcher's thread and waits for it, because the
            // view and window are UI objects. The result comes back as an object and is cast with
            // as, so null passes through unchanged.
            return dispatcher.Invoke(new Func<string>(() =>
            {
                var changePassword = DaldaVia.UI.Common.Composition.CompositionCatalog.Current.GetExportedValue<ChangePasswordView>();
                changePassword.Model.RoutingService = routingService;
                // The user name is read here, before the settings object is replaced below.
                changePassword.Model.UserName = DaldaViaApplication.Current.ApplicationSettings.ServiceUser;

                var window = new ModalWindow()
                    {
                        Width = 500,
                        Height = 300,
                        Content = changePassword,
                        Title = changePassword.HeaderTitle
                    };

                DaldaViaApplication.Current.ExecuteService<IApplicationMessageService>(s => s.OnApplicationConfigurationRequired());
                DaldaViaApplication.Current.ApplicationSettings = new DaldaViaApplicationSettings();
                DaldaViaApplication.Current.ApplicationSettings.Reload();
                DaldaViaApplication.Current.ApplicationSettings.LoadSettings();

                window.ShowDialog();
                // DialogResult is nullable, so closing the window without submitting leaves it
                // empty and the method returns null.
                if (window.DialogResult.HasValue && window.DialogResult == true)
                {
                    DaldaViaApplication.Current.ExecuteService<IApplicationMessageService>(s => s.OnApplicationConfigurationChanged());
                    return changePassword.Model.Password;
                }

                return null;
            }), null) as string;
        }

        private void NewPasswordTextBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The model's Password is set only from here, so each keystroke updates what the
            // submit check validates.
            Model.Password = NewPasswordTextBox.Password;
        }
    }
}
