/*
 * Adds a ProjectMustNotBeClosed validation rule to APP_Timesheet through a single model batch,
 * which CreateBatches returns as a one-element delegate array. The rule is added whenever the
 * model contains that entity.
 */
using System;
using DaldaVia.Data;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xaml;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Security;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    [Feature("97E29762-2A36-4CC0-9A25-9AEA56514D77", "Add break to working time weight.", true)]
    public class AddValidationRuleToTimeSheet
    {
        [Batch("F378B092-D5DC-4550-BC07-1B48DFDD0C7E", BatchMode.ProcessModel, true)]
        public static void AddValidationRule(BatchParameters parameters)
        {
            Model model = parameters.Model;
            IDataContext context = parameters.DataContext;

            #region APP_Timesheet
            if (model.Entities.Contains("APP_Timesheet"))
            {
                var entity = model.Entities["APP_Timesheet"];

                ValidationRule validationRule = new ValidationRule();
                validationRule.Name = "ProjectMustNotBeClosed";
                validationRule.InvariantFriendlyName = "ProjectMustNotBeClosed";
                // Example: a timesheet whose Project has Closed True fails the rule, and one whose
                // Project has Closed False passes. The message is the rule name rather than a
                // sentence.
                validationRule.Condition = "Current.Project.Closed <> True";
                validationRule.Message = "ProjectMustNotBeClosed";
                validationRule.Ownership = Ownership.ApplicationSpecific;
                validationRule.ElementGuid = new Guid("A0B8D920-0810-4FDA-AE62-6BDB420863DE");
                entity.ValidationRules.Add(validationRule);
            }
            #endregion
        }

        /// <summary>
        /// Returns the batch method as the only delegate in the array.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { AddValidationRule };
        }
    }
}
