/*
 * Holds the input for a new entity validation rule: a name, a condition expression and a message,
 * each raising PropertyChanged when set. Validate checks these fields in that order and returns
 * the first error found, compiling the condition against WriteableEntity to catch bad expressions.
 * CreateValidationRuleInstance copies the three values into a new ValidationRule and does not
 * validate them itself.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityValidationModel : ViewModel
    {
        #region Members

        private string validationName;
        private string condition;
        private string message;

        /// <summary>
        /// The entity the condition expression is compiled against during validation; it is not
        /// copied into the created rule.
        /// </summary>
        private ModelEntityBase writeableEntity;

        #endregion

        /// <summary>
        /// Gets or sets the submit dialog command.
        /// </summary>
        /// <value>The submit dialog command.</value>
        public ICommand SubmitDialogCommand { get; set; }


        /// <summary>
        /// Gets or sets the Validation name.
        /// </summary>
        /// <value>The Validation name.</value>
        public string ValidationName
        {
            get
            {
                return this.validationName;
            }
            set
            {
                this.validationName = value;
                this.OnPropertyChanged("ValidationName");
            }
        }


        /// <summary>
        /// Gets or sets the condition.
        /// </summary>
        /// <value>The condition.</value>
        public string Condition
        {
            get
            {
                return this.condition;
            }
            set
            {
                this.condition = value;
                this.OnPropertyChanged("Condition");
            }
        }


        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return this.message;
            }
            set
            {
                this.message = value;
                this.OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Gets or sets the ModelEntityBase.
        /// </summary>
        /// <value>The ModelEntityBase.</value>
        public ModelEntityBase WriteableEntity
        {
            get
            {
                return this.writeableEntity;
            }
            set
            {
                this.writeableEntity = value;
                this.OnPropertyChanged("WriteableEntity");
            }
        }

        /// <summary>
        /// Creates the ValidationRule instance.
        /// </summary>
        public ValidationRule CreateValidationRuleInstance()
        {
            // A fresh rule is built on each call from the current values, so later edits to this
            // view model do not touch rules already returned.
            ValidationRule rule = new ValidationRule();
            rule.Name = this.ValidationName;
            rule.Condition = this.Condition;
            rule.Message = this.Message;
            return rule;
        }

        #region Custom IValidatable implementation

        /// <summary>
        /// A null or empty property name means validate everything, while a named property checks
        /// only its own field. The blocks run in order, and each later block is skipped once error
        /// is set. For example, with a ValidationName that passes both name checks, an empty
        /// Condition and an empty Message, the whole-object check returns the formula-required
        /// message and never looks at Message.
        /// </summary>
        protected override string Validate(string property)
        {
            string error = string.Empty;

            if (string.IsNullOrEmpty(property) || property == "ValidationName")
            {
                if (string.IsNullOrEmpty(ValidationName))
                    error = Resources.NewModelEntityValidation_NameRequired;
                else if (ValidationName.IsValidIdentifier() == false)
                    error = Resources.NewModelEntityValidation_NameNotValid;
            }

            if (string.IsNullOrEmpty(error))
            {
                if (string.IsNullOrEmpty(property) || property == "Condition")
                {
                    if (string.IsNullOrEmpty(Condition))
                        error = Resources.NewModelEntityValidation_ValidationRuleFormulaRequired;

                    else
                    {
                        try
                        {
                            // The compiled result is discarded; the call only serves to find out
                            // whether the expression compiles for the current WriteableEntity.
                            ExpressionCompiler.CompileExpression<object>(this.Condition, this.WriteableEntity);
                        }
                        catch (Exception ex)
                        {
                            // Any exception from compiling becomes the error text as is, so the
                            // user sees the compiler's own message.
                            error = ex.Message;
                        }
                    }
                }
            }
            if (string.IsNullOrEmpty(error))
            {
                if (string.IsNullOrEmpty(property) || property == "Message")
                {
                    if (string.IsNullOrEmpty(Message))
                        error = Resources.NewModelEntityValidation_ErrorMessageRequired;
                }
            }
            // An empty string means no error.
            return error;
        }

        #endregion
    }
}
