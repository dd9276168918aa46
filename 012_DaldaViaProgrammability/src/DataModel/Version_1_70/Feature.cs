/*
 * Adds a before-save object trigger to the weekly-hours-of-work entity in one batch and fills in
 * its IronPython code. The user role form is refreshed first, and the trigger is created only when
 * it is missing. Its Python code is then written whether it was just created or already existed.
 * Finally the generic translations are saved, followed by the whole model through the data
 * context.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Programmability.DataModel.Triggers;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_70
{
    // The model trigger, not the namespace DaldaVia.Programmability.Trigger.
    using Trigger = DaldaVia.Data.DataModel.Triggers.Trigger;

    #region Feature
    /// <summary>
    /// Container class for all version 1.70 batch methods.
    /// </summary>
    [Feature("BB72FA6E-1EE5-40E5-B549-A18CD154C39C", "Features/Fixes for 1.70", false)]
    public class Feature
    {
        #region WeeklyHoursOfWorkOverlapTrigger
        /// <summary>
        /// The batch method(s) for the WeeklyHoursOfWorkOverlapTrigger feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the WeeklyHoursOfWorkOverlapTrigger feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("719B58B0-262F-4431-A99D-1B39AE4C62D7", BatchMode.Once)]
        public static void WeeklyHoursOfWorkOverlapTrigger(BatchParameters parameters)
        {
            var context = parameters.DataContext;
            var model = parameters.Model;

            // Update EntityView with new property
            EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_UserRoleForm");

            //Add new trigger to model and set python code 
            var weeklyHoursOfWorkEntityName = "APP_WeeklyHoursOfWork";
            var weeklyHoursOfWorkEntity = model.Entities[weeklyHoursOfWorkEntityName];

            // The same string names the trigger, names its IronPython binding and is passed to
            // UpdatePythonCode. All three refer to one name.
            string preventOverlappingPropName = "APP_PreventOverlapping";
            // On a rerun the Contains check leaves an existing trigger in place instead of adding
            // a second trigger with the same name.
            if (!weeklyHoursOfWorkEntity.Triggers.Contains(preventOverlappingPropName))
            {
                // An ObjectTrigger timed BeforeCreateUpdateOrDelete is placed ahead of each
                // create, update or delete of a weekly-hours record. ExecutionMode is set to
                // Manual.
                weeklyHoursOfWorkEntity.Triggers.Add(
                   new Trigger()
                   {
                       Name = preventOverlappingPropName,
                       InvariantFriendlyName = "Prevent overlapping weekly hours of work entry",
                       TriggerType = TriggerType.ObjectTrigger,
                       ExecutionMode = TriggerExecutionMode.Manual,
                       ExecutionTime = TriggerExecutionTime.BeforeCreateUpdateOrDelete,
                       Binding = new IronPythonBinding() { Name = preventOverlappingPropName }
                   }
                   );
            }

            // This call sits outside the Contains check, so the Python body is written from the
            // current definitions on every run, including for a trigger that already existed.
            Programmability.DataModel.Triggers.TriggerDefinitions.UpdatePythonCode(model, weeklyHoursOfWorkEntityName, preventOverlappingPropName);

            // Applying Localization for trigger message
            DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);
            // Translations are saved here, before the model; the SaveModel call that follows
            // persists the trigger together with its code.
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);

            // Save model with the new trigger
            context.SaveModel(model);
        }
        #endregion

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(WeeklyHoursOfWorkOverlapTrigger) };
        }
    }
    #endregion
}
