using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewNamedSetDefinitionViewModel : ViewModel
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
        /// Gets or sets the data context connection.
        /// </summary>
        /// <value>The data context connection.</value>
        public DataContextConnection DataContextConnection { get; set; }

        #region Custom IValidatable implementation

        /// <summary>
        /// A null or empty property name validates every field. An empty return string means the
        /// field is valid.
        /// </summary>
        protected override string Validate(string property)
        {
            string error = string.Empty;

            if (string.IsNullOrEmpty(property) || property == "Name")
            {
                // Checks run in order and the first failure wins: a missing name, then an invalid
                // identifier, then the lookup in the model. DataContextConnection must be set
                // before a valid name reaches that lookup.
                if (string.IsNullOrEmpty(Name))
                    error = Resources.NewNamedSetDefinition_NameRequired;
                else if (Name.IsValidIdentifier() == false)
                    error = Resources.NewNamedSetDefinition_NameNotValid;
                else if (this.DataContextConnection.DataContext.Model.NamedSetDefinitions.Contains(this.Name))
                    error = Resources.NewNamedSetDefinition_NamedSetDefinitionAlreadyExists;
            }

            return error;
        }

        #endregion
    }
}
