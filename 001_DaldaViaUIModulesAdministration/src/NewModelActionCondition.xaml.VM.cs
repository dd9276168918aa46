/*
 * View model for the dialog that adds a named condition to an existing model action. The
 * constructor offers ModelEntityTypeCondition as the only condition type and preselects it.
 * Validate checks the name first and checks the selected type only if the name passed, so at most
 * one message comes back. Action must be assigned before a non-empty, valid name is validated,
 * because the duplicate-name check reads Action.Conditions.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.ConditionReporting;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.UI.Common;
using System.Linq;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelActionConditionModel : ViewModel
    {
        public NewModelActionConditionModel()
        {
            // Only one type is listed, so the preselection passes the type-membership check unless
            // the binding puts in some other value.
            this.ConditionTypes = new ObservableCollection<Type>();
            this.ConditionTypes.Add(typeof(ModelEntityTypeCondition));
            this.SelectedConditionType = typeof(ModelEntityTypeCondition);
        }

        public string Name { get; set; }
        public ICommand SubmitDialogCommand { get; set; }
        public ObservableCollection<Type> ConditionTypes { get; private set; }
        public Type SelectedConditionType { get; set; }
        public ModelAction Action { get; set; }

        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;
            if (property == "Name" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.Name))
                {
                    errorMessage = Properties.Resources.NewModelActionCondition_NameRequired;
                }
                else if (!this.Name.IsValidIdentifier())
                {
                    errorMessage = Properties.Resources.NewModelActionCondition_NameNotValid;
                }
                else if (this.Action.Conditions.Contains(this.Name))
                {
                    errorMessage = Properties.Resources.NewModelActionCondition_ConditionAlreadyExists;
                }
            }
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (property == "SelectedConditionType" || string.IsNullOrEmpty(property))
                {
                    // Contains on a null selection returns false, so clearing the selection
                    // produces the type-required message.
                    if (!this.ConditionTypes.Contains(this.SelectedConditionType))
                    {
                        errorMessage = Properties.Resources.NewModelActionCondition_TypeRequired;
                    }
                   
                    // An action may hold at most one ModelEntityTypeCondition, so choosing that
                    // type for an action that already has one is rejected. The null checks matter
                    // when only SelectedConditionType is validated, because the name checks that
                    // would touch Action are then skipped.
                    if (this.SelectedConditionType != null && this.Action != null && this.SelectedConditionType == typeof(ModelEntityTypeCondition))
                    {
                        if (this.Action.Conditions.Any(ac => ac is ModelEntityTypeCondition))
                        {
                            errorMessage = Properties.Resources.NewModelActionCondition_SingleModelEntityTypeCondition;
                        }
                    }
                }
            }

            return errorMessage;
        }

    }
}
