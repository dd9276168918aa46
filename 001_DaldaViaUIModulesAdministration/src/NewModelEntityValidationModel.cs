/*
 * Holds a new validation rule for a model entity: a name, a condition formula and a message, each
 * raising change notification when set. Validate checks the name, then the condition, then the
 * message, and returns the first failure or an empty string. The condition is checked by compiling
 * it against WriteableEntity, so when compilation throws, the exception's own message becomes the
 * validation error.
 */
using System;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Dialogs;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityValidationModel : ViewModel
    {
        private string validationName;
        private string condition;
        private string message;
        /// <summary>
        /// The entity the condition formula is compiled against; within this class only Validate
        /// reads it.
        /// </summary>
        private ModelEntityBase writeableEntity;

        public ICommand SubmitDialogCommand { get; set; }
        public string ValidationName 
        { 
            get { return this.validationName; }
            set
            {
                this.validationName = value;
                this.OnPropertyChanged("ValidationName");
            }
        }
        public string Condition 
        {
            get { return this.condition; }
            set
            {
                this.condition = value;
                this.OnPropertyChanged("Condition");
            }
        }
        public string Message
        {
            get { return this.message; }
            set
            {
                this.message = value;
                this.OnPropertyChanged("Message");
            }
        }
        public ModelEntityBase WriteableEntity
        {
            get { return this.writeableEntity; }
            set
            {
                this.writeableEntity = value;
                this.OnPropertyChanged("WriteableEntity");
            }
        }

        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;
            if (property == "ValidationName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.ValidationName))
                {
                    errorMessage = Properties.Resources.NewModelEntityValidation_NameRequired;
                }
                else if (!this.ValidationName.IsValidIdentifier())
                {
                    errorMessage = Properties.Resources.NewModelEntityValidation_NameNotValid;
                }
            }
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (property == "Condition" || string.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(this.Condition))
                    {
                        errorMessage = Properties.Resources.NewModelEntityValidation_ValidationRuleFormulaRequired;
                    }
                    else
                    {
                        // The compiled result is thrown away, since compiling serves only as a
                        // check. It runs again every time Condition or the whole object is
                        // validated, and any exception type is caught and turned into error text.
                        try
                        {
                            // Compile the Condition to check for errors
                            ExpressionCompiler.CompileExpression<object>(this.Condition, this.WriteableEntity, false);
                        }
                        catch (Exception e)
                        {
                            errorMessage = e.Message;
                        }
                    }
                }
            }
            // When the condition has failed, this check is skipped, so an empty Message is
            // reported only once the formula compiles.
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (property == "Message" || string.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(this.Message))
                    {
                        errorMessage = Properties.Resources.NewModelEntityValidation_ErrorMessageRequired;
                    }
                }
            }
            return errorMessage;
        }
    }
}
