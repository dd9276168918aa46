namespace DaldaVia.Windows.Controls.Sync
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using DaldaVia.UI.Common;
    using DaldaVia.Data.RoutingService;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.Windows.Controls.Properties;

    /// <summary>
    /// Model for the change password view
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ChangePasswordViewModel : ViewModel
    {
        private string password;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangePasswordViewModel" /> class.
        /// </summary>
        public ChangePasswordViewModel()
        {
        }

        public IRoutingService RoutingService { get; set; }

        /// <summary>
        /// Gets or sets the submit dialog command.
        /// </summary>
        /// <value>The submit dialog command.</value>
        public ICommand SubmitDialogCommand { get; set; }

        public string Password
        {
            get
            {
                return this.password;
            }

            set
            {
                this.password = value;
                this.OnPropertyChanged("Password");
            }
        }

        public string UserName { get; set; }

        /// <summary>
        /// Triggers update of <see cref="ViewModel.Error" /> property.
        /// </summary>
        public void ValidateModel()
        {
            this.OnPropertyChanged("Error");
        }

        /// <summary>
        /// Validates the model.
        /// </summary>
        /// <param name="property">Check property.</param>
        /// <returns>Error in model otherwise an empty string.</returns>
        protected override string Validate(string property)
        {
            // A null or empty property name means the whole model is validated, so the password
            // check runs then as well.
            var isValidated = string.IsNullOrEmpty(property);
            string error = string.Empty;
            
            if (property == "Password" || isValidated)
            {
                if (string.IsNullOrEmpty(this.Password))
                {
                    error = Resources.ChangePassword_PasswordRequired;
                }
                else if(this.RoutingService != null)
                {
                    // Every validation of the password calls the routing service with the entered
                    // credentials; without a service only the empty check applies.
                    try
                    {
                        RoutingService.GetConnectionInformation(this.UserName, this.Password, false);
                    }
                    catch (System.Exception ex)
                    {
                        // Only an inner message starting with one of these texts counts as a wrong
                        // password. Any other failure leaves the error empty, so the password is
                        // accepted and saved.
                        if (ex.InnerException != null)
                        {
                            if (ex.InnerException.Message.StartsWith("Incorrect Password for Username") ||
                                ex.InnerException.Message.StartsWith("Invalid credentials for user"))
                            {
                                error = Resources.ChangePassword_PasswordWrong;
                            }
                        }
                    }
                }
            }

            return error;
        }
    }
}
