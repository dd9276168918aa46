using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelActionConditionModel : ViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewModelActionConditionModel"/> class.
        /// </summary>
        public NewModelActionConditionModel()
        {
            // ModelEntityTypeCondition is the only type offered and is preselected, so
            // SelectedConditionType starts out as a member of ConditionTypes.
            ConditionTypes = new ObservableCollection<Type>();
            ConditionTypes.Add(typeof(ModelEntityTypeCondition));
            SelectedConditionType = typeof(ModelEntityTypeCondition);
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the submit dialog command.
        /// </summary>
        /// <value>The submit dialog command.</value>
        public ICommand SubmitDialogCommand { get; set; }

        /// <summary>
        /// Gets the condition types.
        /// </summary>
        /// <value>The condition types.</value>
        public ObservableCollection<Type> ConditionTypes { get; private set; }

        /// <summary>
        /// Gets or sets the type of the selected condition.
        /// </summary>
        /// <value>The type of the selected condition.</value>
        public Type SelectedConditionType { get; set; }

        /// <summary>
        /// Gets or sets the action.
        /// </summary>
        /// <value>The action.</value>
        public ModelAction Action { get; set; }

        #region Custom IValidatable implementation

        /// <summary>
        /// A null or empty property validates every field. An error in the name skips the type
        /// checks. Action must be assigned before a valid name is checked, because its Conditions
        /// are searched for the name.
        /// </summary>
        protected override string Validate(string property)
        {
            string error = string.Empty;

            if (string.IsNullOrEmpty(property) || property == "Name")
            {
                if (string.IsNullOrEmpty(Name))
                    error = Resources.NewModelActionCondition_NameRequired;
                else if (Name.IsValidIdentifier() == false)
                    error = Resources.NewModelActionCondition_NameNotValid;
                else if (Action.Conditions.Contains(Name))
                    error = Resources.NewModelActionCondition_ConditionAlreadyExists;
            }

            if (string.IsNullOrEmpty(error))
            {
                if (string.IsNullOrEmpty(property) || property == "SelectedConditionType")
                {
                    // Any type outside ConditionTypes, including null, is rejected.
                    if (!ConditionTypes.Contains(SelectedConditionType))
                        error = Resources.NewModelActionCondition_TypeRequired;

                    // An action may hold at most one ModelEntityTypeCondition, so choosing that
                    // type is refused when the action already has one.
                    if (SelectedConditionType != null && Action != null)
                    {
                        if (SelectedConditionType == typeof(ModelEntityTypeCondition) &&
                            Action.Conditions.Any(ac => ac is ModelEntityTypeCondition))
                        {
                            error = Resources.NewModelActionCondition_SingleModelEntityTypeCondition;
                        }
                    }
                }
            }
            return error;
        }

        #endregion
    }
}
