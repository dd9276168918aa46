using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewActionViewModel : ViewModel
    {
        /// <summary>
        /// Gets or sets the submit dialog command.
        /// </summary>
        /// <value>The submit dialog command.</value>
        public ICommand SubmitDialogCommand { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the invariant friendly name.
        /// </summary>
        /// <value>The invariant friendly name.</value>
        public string InvariantFriendlyName { get; set; }

        /// <summary>
        /// Gets or sets the data context connection.
        /// </summary>
        /// <value>The data context connection.</value>
        public DataContextConnection DataContextConnection { get; set; }

        #region Custom IValidatable implementation

        /// <summary>
        /// A null or empty property validates all fields and returns the first error found. An
        /// empty string means valid.
        /// </summary>
        protected override string Validate(string property)
        {
            string error = string.Empty;

            if (string.IsNullOrEmpty(property) || property == "Name")
            {
                // A missing name is reported before an invalid identifier, and only a valid
                // identifier is looked up in the model's Actions. That lookup requires
                // DataContextConnection to be set.
                if (string.IsNullOrEmpty(Name))
                    error = Resources.NewAction_NameRequired;
                else if (Name.IsValidIdentifier() == false)
                    error = Resources.NewAction_NameNotValid;
                else if (this.DataContextConnection.DataContext.Model.Actions.Contains(this.Name))
                    error = Resources.NewAction_ActionAlreadyExists;
            }
            // If the name already has an error, InvariantFriendlyName is not checked, so
            // validating the whole object shows one message at a time.
            if (string.IsNullOrEmpty(error))
            {
                if (string.IsNullOrEmpty(property) || property == "InvariantFriendlyName")
                {
                    if (string.IsNullOrEmpty(InvariantFriendlyName))
                        error = Resources.NewAction_InvariantFriendlyNameRequired;
                }
            }

            return error;
        }

        #endregion
    }
}
