/*
 * Extends the model with home-office data in two batches. AddHomeOfficeInfo adds a nullable
 * Boolean flag, defaulting to False, to the global settings entity and another to the timesheet
 * entity. It then refreshes the settings form and list and writes the entity and generic-key
 * translations. UpdateHomeOfficeViews refreshes the timesheet and time-report views and replaces
 * the stored definition of one report record. CreateBatches hands both methods to the installer,
 * AddHomeOfficeInfo first.
 */
using System;

using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Install;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Programmability.DataModel.Triggers;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common.DataModel;

namespace DaldaVia.Programmability.DataModel.Version_1_73
{
    #region Feature
    /// <summary>
    /// Container class for all version 1.73 batch methods.
    /// </summary>
    [Feature("73ED14E0-1B15-4C5F-B8BD-37ABDC5A66E8", "Features/Fixes for 1.73", false)]
    public class Feature
    {
        #region AddHomeOfficeInfo
        /// <summary>
        /// The batch method(s) for the AddHomeOfficeInfo feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the AddHomeOfficeInfo feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("0958505E-33D0-40AB-B698-D00A61BBCD82", BatchMode.Once)]
        public static void AddHomeOfficeInfo(BatchParameters parameters)
        {
            var context = parameters.DataContext;
            var model = parameters.Model;

            //global settings
            var globalSettings = model.Entities["APP_GlobalSettings"];
            // IsNullable lets existing settings rows hold no value, while the False default
            // expression supplies the value for new rows. The fixed ElementGuid gives the property
            // the same identity in every model this batch runs against.
            globalSettings.Properties.Add(new BooleanProperty() { Ownership = Ownership.ApplicationSpecific, Name = "APP_ShowHomeOfficeInfo", InvariantFriendlyName = "Show Home Office Info", IsNullable = true, IsDefaultDisplayProperty = false, DefaultValueExpression = "False", ElementGuid = new Guid("9D2C2DE5-6CEC-4146-8AA2-71CBB5E15B99") });
            // The two view definitions are updated after the Add, so the model already contains
            // the new property when they are rebuilt.
            EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_GlobalSettingsForm");
            EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultGlobalSettingsList");

            //time sheet
            var timeSheet = model.Entities["APP_Timesheet"];
            // Same pattern as the settings flag: nullable, default False and a fixed ElementGuid.
            // The timesheet views that present it are refreshed in UpdateHomeOfficeViews, not
            // here.
            timeSheet.Properties.Add(new BooleanProperty() { Ownership = Ownership.ApplicationSpecific, Name = "APP_IsHomeOffice", InvariantFriendlyName = "Home Office", IsNullable = true, IsDefaultDisplayProperty = false, DefaultValueExpression = "False", ElementGuid = new Guid("F27B3839-1399-4773-81E5-BD4A5284D131") });

            //localizations
            DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            // The application's stored translations are loaded into one localizer, and the
            // Entities and GenericKeys helpers write their keys into it.
            // SaveDirtyApplicationLocalizations then writes back only the entries marked as
            // changed.
            Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
            Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }
        #endregion
        #region UpdateHomeOfficeViews
        /// <summary>
        /// The batch method(s) for the AddHomeOfficeInfo feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the AddHomeOfficeInfo feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("F3896242-E2EE-4D3A-B5CC-28E737804EA0", BatchMode.Once)]
        public static void UpdateHomeOfficeViews(BatchParameters parameters)
        {
            var context = parameters.DataContext;
            var model = parameters.Model;
            // Rebuilds the two timesheet forms and the timesheet and time-report lists from their
            // current definitions. No entity is changed in this method.
            EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_TimesheetForm");
            EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_TimesheetAdminForm");
            EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTimesheetList");
            EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTimeReportList");

            // Looks up the report record by its fixed Uuid, passed as a query parameter. The null
            // check below skips the update when no such record is stored.
            var report = context.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", new[] { new QueryParameter("@Rid", new Guid("7DD35F33-D2C1-49ED-B341-D2C2250E7A49")) });
            byte[] definition;
            // The report is rewritten only when the record exists and GetDefinition returns true
            // with the APP_TimeReport bytes; otherwise the stored definition is kept. Because &&
            // short-circuits, GetDefinition is not called when report is null.
            if (report != null && Programmability.DataModel.Reports.ReportDefinitions.GetDefinition("APP_TimeReport", out definition))
            {
                // The new bytes replace the ReportDefinition member, and SaveObject writes the
                // record back through the data context.
                report.SetMember("ReportDefinition", definition);
                context.SaveObject(report);
            }
        }
        #endregion

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(AddHomeOfficeInfo), new BatchDelegate(UpdateHomeOfficeViews) };
        }
    }
    #endregion
}
