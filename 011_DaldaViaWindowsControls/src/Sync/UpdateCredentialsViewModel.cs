/*
 * Holds the username and password entered in the credentials dialog and validates them. It first
 * checks that both are present, then signs in through the routing service and requires the
 * returned account id to match AccountId. Errors come back as localized text, with service
 * exceptions mapped to a wrong-password message or passed through.
 */
using System;
using System.Data.SqlClient;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.RoutingService;
using DaldaVia.UI;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Commands;
using System.ComponentModel.Composition;

namespace DaldaVia.Windows.Controls.Sync
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class UpdateCredentialsViewModel : ViewModel
    {
        private string password;
        private string username;

        public IRoutingService RoutingService { get; set; }

        public ICommand SubmitDialogCommand { get; set; }

        public string Password
        {
            get { return this.password; }
            set
            {
                this.password = value;
                this.OnPropertyChanged("Password");
            }
        }
        public string Username
        {
            get { return this.username; }
            set
            {
                if (this.username != value)
                {
                    this.username = value;
                    this.OnPropertyChanged("Username");
                }
            }
        }

        public Guid AccountId { get; set; }

        public UpdateCredentialsViewModel()
        {
        }

        /// <summary>
        /// Raises a change for Error; the submit handler calls this and then treats an empty Error
        /// as valid.
        /// </summary>
        public void ValidateModel()
        {
            this.OnPropertyChanged("Error");
        }

        protected override string Validate(string property)
        {
            string result = string.Empty;
            // An empty property name means a whole-object check, which runs the same tests as
            // either field.
            if (property == "Password" ||
                property == "Username" ||
                string.IsNullOrEmpty(property))
            {
                // Password is checked first, so with both fields empty only the password message
                // is returned.
                if (string.IsNullOrEmpty(this.Password))
                {
                    result = Properties.Resources.UpdateCredentials_PasswordRequired;
                }
                else if (string.IsNullOrEmpty(this.Username))
                {
                    result = Properties.Resources.UpdateCredentials_UsernameRequired;
                }
                else if (this.RoutingService != null)
                {
                    try
                    {
                        WebManagementService.ConnectionInformation connectionInfo =
                        this.RoutingService.GetConnectionInformation(this.Username, this.Password, false);

                        // Credentials that sign in but belong to another account are rejected.
                        if (connectionInfo.UserAccountId != this.AccountId)
                        {
                            result = Properties.Resources.UpdateCredentials_UserDoesNotMatchAccount;
                        }
                    }
                    catch (Exception e)
                    {
                        // Inner-exception messages starting with either of two known prefixes are
                        // reported as a wrong password.
                        if (e.InnerException != null &&
                            e.InnerException.Message != null &&
                            (e.InnerException.Message.StartsWith("Incorrect Password for Username") ||
                             e.InnerException.Message.StartsWith("Invalid credentials for user")))
                        {
                            result = Properties.Resources.UpdateCredentials_PasswordWrong;
                        }
                        else
                        {
                            // Otherwise the inner exception's message is preferred, then the outer
                            // one, then the wrong-password text when the message is empty.
                            Exception reported = e.InnerException ?? e;
                            result = string.IsNullOrEmpty(reported.Message)
                                ? Properties.Resources.UpdateCredentials_PasswordWrong
                                : reported.Message;
                        }
                    }
                }

            }
            return result;
        }
    }
}
