/*
 * Stores an expression for a timesheet calendar's default form, raising change notifications when
 * it changes, checking it against the parent's entity during validation, and saving through the
 * shared serializer. The expression is checked when the whole object is validated (null or empty
 * property name) or when only this property is; an empty expression skips the check.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.Serialization;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// The non-shared creation policy gives each import its own instance, so edits in one don't
    /// show up in another.
    /// </summary>
    [Export]
    [DataContract]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TimesheetCalendarConfiguration : ConfigurationViewModel
    {
        private string defaultTimesheetFormExpression;

        [DataMember]
        public string DefaultTimesheetFormExpression
        {
            get { return defaultTimesheetFormExpression; }
            set
            {
                // Assigning the same string again raises no notification.
                if (defaultTimesheetFormExpression != value)
                {
                    defaultTimesheetFormExpression = value;
                    this.OnPropertyChanged("DefaultTimesheetFormExpression");
                }
            }
        }

        public override void Save()
        {
            // Serialize 
            ConfigurationViewModel.SerializeUIModuleConfiguration(this.Parent, this);
        }

        protected override string Validate(string property)
        {
            if (string.IsNullOrEmpty(property) || property == nameof(DefaultTimesheetFormExpression))
            {
                if (!string.IsNullOrEmpty(DefaultTimesheetFormExpression))
                {
                    // Check formula
                    IList<PropertyValidationMessage> errors = new List<PropertyValidationMessage>();
                    // Only the first collected error is returned, so later problems appear only
                    // after earlier ones are fixed.
                    ExpressionCompiler.Validate<CompiledExpression<object>, object>(ref errors, nameof(DefaultTimesheetFormExpression), DefaultTimesheetFormExpression, this.Parent.Entity, typeof(string), true);
                    if (errors.Any())
                        return errors.First().ErrorMessage;
                }
            }

            // Base rules run only when the expression check found nothing.
            return base.Validate(property);
        }
    }
}
