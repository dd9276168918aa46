/*
 * Extends the data model with a nullable boolean IsBreak flag on APP_WorkingTimeWeight and two
 * validation rules built on it: a weight marked as break must be 0, and a duration timesheet entry
 * must not use a weight marked as break. The single batch method edits the model taken from its
 * parameters, and CreateBatches returns that method as the file's only batch delegate. Each entity
 * is only touched when the model already contains it.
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
    [Feature("4E38CA4A-C048-4A7B-9364-787A47323AC2", "Add break to working time weight.", true)]
    public class AddBreakToWorkingTimeWeight
    {
        /// <summary>
        /// Changes the model from the parameters in place and returns nothing. Each addition sits
        /// behind a Contains check on the target collection, so an element is only created when
        /// that key is absent.
        /// </summary>
        [Batch("E43B50B5-E79D-45D8-8A1B-4AC0672D05D4", BatchMode.ProcessModel, true)]
        public static void AddBreakProperty(BatchParameters parameters)
        {
             Model model = parameters.Model;
             IDataContext context = parameters.DataContext;

             #region APP_WorkingTimeWeight
            if (model.Entities.Contains("APP_WorkingTimeWeight"))
            {
                var entity = model.Entities["APP_WorkingTimeWeight"];
                
                #region APP_IsBreak
                if (entity.Properties.Contains("APP_IsBreak") == false)
                {
                    // The Timesheet rule further down reads IsBreak through the weight relation,
                    // so it depends on this property. The property is nullable with a default
                    // expression of False, and both rules accept Null and False alike.
                    DaldaVia.Data.DataModel.BooleanProperty propertyIsBreak = new DaldaVia.Data.DataModel.BooleanProperty();

                    propertyIsBreak.Name = "IsBreak";
                    propertyIsBreak.InvariantFriendlyName = "IsBreak";
                    propertyIsBreak.IsNullable = true;
                    propertyIsBreak.DefaultValueExpression = "False";
                    propertyIsBreak.Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific;
                    // A fixed GUID, so every run creates the property with the same element
                    // identity.
                    propertyIsBreak.ElementGuid = new Guid("60C007C6-450F-4D83-9FF4-6E6922A11458");

                    entity.Properties.Add(propertyIsBreak);
                }
                #endregion
                #region APP_ValidateBreak
                if (entity.ValidationRules.Contains("APP_ValidateBreak") == false)
                {
                    DaldaVia.Data.DataModel.ValidationRule validationRuleValidateBreak = new ValidationRule();

                    validationRuleValidateBreak.Name = "ValidateBreak";
                    validationRuleValidateBreak.InvariantFriendlyName = "ValidateBreak";
                    // The rule holds for any non-break and for a break with weight 0. Example:
                    // with IsBreak True and Weight 5, all three parts are false, so the message is
                    // shown.
                    validationRuleValidateBreak.Condition = "Current.IsBreak = Null Or Current.IsBreak = False Or Current.Weight = 0";
                    validationRuleValidateBreak.Message = "The weight must be 0 for breaks.";
                    validationRuleValidateBreak.Ownership = Ownership.ApplicationSpecific;
                    validationRuleValidateBreak.ElementGuid = new Guid("BF2DA625-2162-4C4E-A692-1023D5EC3143");

                    ValidationRule validationRule = validationRuleValidateBreak;
                    entity.ValidationRules.Add(validationRule);
                }
                #endregion
            }
            #endregion
            #region APP_Timesheet
            // This runs independently of the block above, whenever the model contains
            // APP_Timesheet.
            if (model.Entities.Contains("APP_Timesheet"))
            {
                var entity = model.Entities["APP_Timesheet"];
                #region APP_ValidateBreak
                if (entity.ValidationRules.Contains("APP_ValidateBreak") == false)
                {
                    DaldaVia.Data.DataModel.ValidationRule validationRuleValidateBreak = new ValidationRule();

                    validationRuleValidateBreak.Name = "ValidateBreak";
                    validationRuleValidateBreak.InvariantFriendlyName = "ValidateBreak";
                    // Example: a duration timesheet whose weight has IsBreak True makes every part
                    // false, so the rule fails. It passes when IsDurationTimesheet is False, when
                    // no weight is set, or when the weight's IsBreak is Null or False.
                    validationRuleValidateBreak.Condition = "Current.IsDurationTimesheet = False Or Current.APP_WorkingTimeWeight = Null Or Current.APP_WorkingTimeWeight.IsBreak = Null Or Current.APP_WorkingTimeWeight.IsBreak = False";
                    validationRuleValidateBreak.Message = "Duration time sheet entries must not use working time weights, that are marked as break.";
                    validationRuleValidateBreak.Ownership = Ownership.ApplicationSpecific;
                    validationRuleValidateBreak.ElementGuid = new Guid("8933C2D3-9458-4D71-88B9-C13C8E1E1BED");

                    ValidationRule validationRule = validationRuleValidateBreak;
                    entity.ValidationRules.Add(validationRule);
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Returns the batch method as a delegate array with exactly one entry.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] { AddBreakProperty };
        }
    }
}
