/*
 * View model behind the new-entity dialog, holding the typed entity name and invariant friendly
 * name. Validate returns one error message per call, with an empty string meaning valid.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewEntityViewModel : DocumentViewModel
    {
        public ICommand SubmitDialogCommand { get; set; }

        public string EntityName { get; set; }

        public string InvariantFriendlyName { get; set; }

        protected override string Validate(string property)
        {
            string message = string.Empty;

            // A null or empty property name means a whole-object check, so both field blocks run;
            // a named property runs only its own block.
            if (property == "EntityName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(EntityName))
                {
                    message = Properties.Resources.NewEntity_NameRequired;
                }
                else
                {
                    if (!EntityName.IsValidIdentifier())
                    {
                        message = Properties.Resources.NewEntity_NameNotValid;
                    }
                    else if (DataContextConnection.DataContext.Model.Entities.Contains(EntityName))
                    {
                        message = Properties.Resources.NewEntity_EntityAlreadyExists;
                    }
                }
            }

            // The friendly-name check runs only when the name raised nothing, so a whole-object
            // check with both fields empty reports only the name-required message.
            if (string.IsNullOrEmpty(message))
            {
                if (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(InvariantFriendlyName))
                    {
                        message = Properties.Resources.NewEntity_InvariantFriendlyNameRequired;
                    }
                }
            }

            return message;
        }
    }
}
