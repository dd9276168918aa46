/*
 * Holds and validates the name typed into the new-action dialog, along with the submit command
 * that the view installs. Validate takes a property name, or null or empty to mean every property.
 * For Name it returns the first failing rule: the name is required, must be a valid identifier,
 * and must not already be among the model's actions. It returns an empty string when all rules
 * pass. DataContextConnection has to be set before a non-empty, valid name is validated, because
 * the duplicate check reads the actions through it.
 */
using System.ComponentModel.Composition;
using System.Windows.Threading;
using System.Windows.Input;
using System;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Dialogs;
using DaldaVia.Data.DataModel.Actions;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Data.DataModel.ConditionReporting;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewActionViewModel : ViewModel
    {
        public NewActionViewModel()
        {
        }

        public ICommand SubmitDialogCommand { get; set; }
        public string Name { get; set; }
        public DataContextConnection DataContextConnection { get; set; }

        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;
            // Other property names fall through and return an empty string.
            if (property == "Name" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.Name))
                {
                    errorMessage = Properties.Resources.NewAction_NameRequired;
                }
                else if (!this.Name.IsValidIdentifier())
                {
                    errorMessage = Properties.Resources.NewAction_NameNotValid;
                }
                else if (this.DataContextConnection.DataContext.Model.Actions.Contains(this.Name))
                {
                    errorMessage = Properties.Resources.NewAction_ActionAlreadyExists;
                }
            }
            return errorMessage;
        }
    }
}
