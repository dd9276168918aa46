/*
 * Corrects the begin/end validation of leave records in one batch. It sets one shared condition on
 * the vacation, sick-leave and compensatory-time begin/end rules and replaces three rule messages.
 * It then rewrites the entity translations through the localizer. CreateBatches exposes this
 * single batch.
 */
using System.Linq;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization.Default;
namespace DaldaVia.Programmability.DataModel.Version_1_76
{
    #region Feature
    /// <summary>
    /// Container class for all version 1.76 batch methods.
    /// </summary>
    [Feature("0DA4E52B-F4CC-4C76-8AA6-CE48EFA99677", "Features/Fixes for 1.76", false)]
    public class Feature
    {
        #region ValidateLeaveDurationFixes
        /// <summary>
        /// The batch method(s) for the ValidateLeaveDurationFixes feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the ValidateLeaveDurationFixes feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("2BF48A98-B390-4398-BC52-B41E6C889A8D", BatchMode.Once)]
        public static void ValidateLeaveDurationFixes(BatchParameters parameters)
        {
            // Updating vacation & sick leave validation rule condition for both ValidateVacationBeginEndTime validation rules
            var fixedCondition = ":Iif(Current.IsWholeDay, Current.EndTime >= Current.BeginTime, Current.EndTime > Current.BeginTime)";
            // Iif chooses the test by IsWholeDay: a whole-day entry passes when end equals begin,
            // while any other entry needs an end strictly later than its begin. Example: begin
            // 08:00 and end 08:00 passes with IsWholeDay true and fails with it false, and end
            // 12:00 passes either way. The sick-leave and compensatory-time rules on the next two
            // lines receive the identical string.
            parameters.Model.Entities["APP_Vacation"].ValidationRules["APP_ValidateVacationBeginEndTime"].Condition = fixedCondition;
            parameters.Model.Entities["APP_SickLeave"].ValidationRules["APP_ValidateVacationBeginEndTime"].Condition = fixedCondition;
            parameters.Model.Entities["APP_CompensatoryTime"].ValidationRules["APP_ValidateCompensatoryTimeBeginEndTime"].Condition = fixedCondition;

            //New error messages for existing validation rules
            parameters.Model.Entities["APP_Vacation"].ValidationRules["APP_ValidateVacationBeginEndTime"].Message = "The end time has to be after the begin time.";
            // These assignments set the invariant message texts on the model's rules. The
            // translated texts come from the localization step that follows.
            parameters.Model.Entities["APP_SickLeave"].ValidationRules["APP_ValidateBeginTimeEndTimeSameDay"].Message = "Begin and end have to be within the same calendar day if 'All-Day' is not selected.";
            parameters.Model.Entities["APP_SickLeave"].ValidationRules["APP_ValidateVacationBeginEndTime"].Message = "The end time has to be after the begin time.";

            // Also changed the Localization for the implies error messages
            DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            // Entities.SetLocalizations writes its keys into the loaded localizer, and
            // SaveDirtyApplicationLocalizations persists only the changed entries, so stored
            // translations are replaced where they differ.
            Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }
        #endregion

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(ValidateLeaveDurationFixes) };
        }
    }
    #endregion
}
