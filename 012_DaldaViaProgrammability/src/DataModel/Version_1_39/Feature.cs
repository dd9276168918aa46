/*
 * Two upgrade batches extend an application data model and seed data for working-time checks and
 * report names. AddWorkingTimeViolation builds or completes the APP_WorkingTimeLimit entity with
 * its fields, country relation, validation rule and views. It saves the model once so that records
 * of the new entity can be created, and seeds two preconfigured limits. It then extends global
 * settings and user details, refreshes view definitions, creates or updates two navigation
 * commands, registers localizations and saves the model again. AddReportNames gives three existing
 * reports a fixed name, and CreateBatches returns both batches in the order they are meant to run.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_39
{
    /// <summary>
    /// Feature description.
    /// </summary>
    [Feature("76EABA2E-EBE1-4184-A86D-F52802EA8D09", "Introduce working time violation feature.", false)]
    public class Feature
    {
        /// <summary>
        /// Implements added and updated model elements.
        /// </summary>
        [Batch("34755AB0-ACA7-4559-8237-D18898C8DEA5")]
        public static void AddWorkingTimeViolation(BatchParameters parameters)
        {
            // The model is edited in place and only reaches the data context through SaveModel,
            // which is called twice below: once midway, before seeding records, and once at the
            // end.
            var model = parameters.Model;
            var dataContext = parameters.DataContext;

            // Create entity APP_WorkingTimeLimit
            ModelEntityBase workingTimeLimitEntity = null;

            // An existing entity is reused rather than replaced, so a rerun keeps its data and
            // customizations and still falls through to the per-member checks below.
            if (model.Entities.Contains("APP_WorkingTimeLimit")) {
                workingTimeLimitEntity = model.Entities["APP_WorkingTimeLimit"];
            }
            else {
                workingTimeLimitEntity = new ModelEntity { Name = "APP_WorkingTimeLimit", InvariantFriendlyName = "Working Time Limit" };
                model.Entities.Add(workingTimeLimitEntity);
            }

            // Each member is added only when its name is absent, so running the batch again adds
            // nothing new and leaves existing definitions untouched, even if their settings differ
            // from those written here.
            if (!workingTimeLimitEntity.Properties.Contains("APP_Code")) {
                workingTimeLimitEntity.Properties.Add(new TextProperty { Name = "APP_Code", InvariantFriendlyName = "Name", MaxStorageSize = 50, IsNullable=false });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_WorkingTimeLimitName")) {
                workingTimeLimitEntity.Properties.Add(new TextProperty { Name = "APP_WorkingTimeLimitName", InvariantFriendlyName = "Name", MaxStorageSize = 50, IsNullable = false });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_Description")) {
                workingTimeLimitEntity.Properties.Add(new TextProperty { Name = "APP_Description", InvariantFriendlyName = "Description", MaxStorageSize = 250 });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_InfoUrl1")) {
                workingTimeLimitEntity.Properties.Add(new TextProperty { Name = "APP_InfoUrl1", InvariantFriendlyName = "Info Url 1", MaxStorageSize = 500 });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_InfoUrl2")) {
                workingTimeLimitEntity.Properties.Add(new TextProperty { Name = "APP_InfoUrl2", InvariantFriendlyName = "Info Url 2", MaxStorageSize = 500 });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_IsPreConfigured")) {
                workingTimeLimitEntity.Properties.Add(new BooleanProperty { Name = "APP_IsPreConfigured", InvariantFriendlyName = "Is Preconfigured", DefaultValueExpression = "False", IsNullable = false });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_MaxDailyWorkingHours")) {
                // The declared defaults are 8, 50, 6 and 30 for daily hours, weekly hours,
                // break-after hours and break minutes.
                workingTimeLimitEntity.Properties.Add(new NumericProperty { Name = "APP_MaxDailyWorkingHours", InvariantFriendlyName = "Max working time per day [h]", DefaultValueExpression = "8", Scale = 0, Precision = 2 });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_MaxWeeklyWorkingHours")) {
                workingTimeLimitEntity.Properties.Add(new NumericProperty { Name = "APP_MaxWeeklyWorkingHours", InvariantFriendlyName = "Max working time per week [h]", DefaultValueExpression = "50", Scale = 0, Precision = 2 });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_BreakAfterHours")) {
                workingTimeLimitEntity.Properties.Add(new NumericProperty { Name = "APP_BreakAfterHours", InvariantFriendlyName = "Break after [h]", DefaultValueExpression = "6", Scale = 0, Precision = 2 });
            }

            if (!workingTimeLimitEntity.Properties.Contains("APP_MinBreakLengthInMinutes")) {
                workingTimeLimitEntity.Properties.Add(new NumericProperty { Name = "APP_MinBreakLengthInMinutes", InvariantFriendlyName = "Min break length [m]", DefaultValueExpression = "30", Scale = 0, Precision = 2 });
            }

            // Create relation APP_Country
            if (!workingTimeLimitEntity.Relations.Contains("APP_Country")) {
                // The APP_Country entity must already be in the model, since it is looked up by
                // name. The relation is non-nullable, so every limit record has to name a country,
                // and each country gets a WorkingTimeLimits back reference.
                workingTimeLimitEntity.Relations.Add(new Relation { Name = "APP_Country", Target = model.Entities["APP_Country"], BackReferenceName = "WorkingTimeLimits", BackReferenceInvariantFriendlyName = "Working Time Limits", IsNullable = false });
            }

            if(!workingTimeLimitEntity.ValidationRules.Contains("APP_ValidateValidation")) {
                // The rule passes when a record is preconfigured, or when all four numeric limits
                // are filled. For example, a record with IsPreConfigured false and only daily and
                // weekly hours set fails with the message given.
                workingTimeLimitEntity.ValidationRules.Add(new ValidationRule { Name = "APP_ValidateValidation", InvariantFriendlyName = "Validate Working Time Validation Info", Condition = "Current.APP_IsPreConfigured = True Or (Current.APP_MaxDailyWorkingHours <> Null And Current.APP_MaxWeeklyWorkingHours <> Null And Current.APP_BreakAfterHours <> Null And Current.APP_MinBreakLengthInMinutes <> Null)", Message = "If the working time limit is not preconfigured you need to specify all configuration parameters." });
            }

            // Create predefined list and form for working time limit entity
            DataModel.EntityViews.EntityViewDefinitions.CreateWorkingTimeLimitForm(model);
            // The form and list are built only after all properties exist, so the views can refer
            // to them.
            DataModel.EntityViews.EntityViewDefinitions.CreateWorkingTimeLimitList(model);

            // These defaults refer to views and a property by name. The display property is the
            // name field added above, so related records show that text.
            workingTimeLimitEntity.DefaultFormName = "APP_WorkingTimeLimitForm";
            workingTimeLimitEntity.DefaultListName = "APP_DefaultWorkingTimeLimitList";
            workingTimeLimitEntity.DefaultDisplayPropertyName = "APP_WorkingTimeLimitName";

            // Save the model so that instances of the new entity can be created below.
            dataContext.SaveModel(model);

            // Create preconfigured working time limits for Austria and Germany
            var hasPreconfiguredLimits = dataContext.SelectSingle("From W In APP_WorkingTimeLimit Select W");

            // Seeding happens only when the table has no rows at all. A single existing record,
            // even a user-created one, skips both presets, and a rerun after seeding does not
            // duplicate them.
            if (hasPreconfiguredLimits == null) {

                // Countries are matched by their ISO code field through the Country entity.
                var at = dataContext.SelectSingle("From C In Country Where C.APP_IsoCode = 'AT' Select C");
                var de = dataContext.SelectSingle("From C In Country Where C.APP_IsoCode = 'DE' Select C");
                // Both countries must be found. If either one is missing, neither preset is
                // created.
                if (at != null && de != null) {

                    // The entity is fetched from the model again here; creating instances of it
                    // depends on the model having been saved just above.
                    var entity = model.Entities["APP_WorkingTimeLimit"].NewInstance();

                    // The code value is the key that the deletion permission further down matches
                    // against.
                    entity.SetMember("APP_Code", "DefaultAustria");
                    entity.SetMember("APP_WorkingTimeLimitName", "Default Working Time Limit Austria");
                    // The limits for presets are kept only as readable text in the description,
                    // joined with newline characters into three bulleted lines.
                    entity.SetMember("APP_Description", "- Max. Daily Working Time: 10h" + "\n" +
                                                        "- Max. Weekly Working Time: 50h" + "\n" +
                                                        "- Breaks: 30m after 6h, split options 2x15m/3x10m");
                    entity.SetMember("APP_InfoUrl1", @"https://www.wko.at/Content.Node/Service/Arbeitsrecht-und-Sozialrecht/Arbeitsrecht/Arbeitszeit/Ueberstunden_-_Hoechstgrenzen.html");
                    entity.SetMember("APP_InfoUrl2", @"https://www.wko.at/Content.Node/Service/Arbeitsrecht-und-Sozialrecht/Arbeitsrecht/Arbeitszeit/Ruhepause.html");
                    entity.SetMember("APP_Country", at);
                    entity.SetMember("IsPreConfigured", true);
                    // The four numeric parameters are written as explicit nulls, so the preset
                    // carries no numeric limits.
                    entity.SetMember("APP_MaxDailyWorkingHours", null);
                    entity.SetMember("APP_MaxWeeklyWorkingHours", null);
                    entity.SetMember("APP_MinBreakLengthInMinutes", null);
                    entity.SetMember("APP_BreakAfterHours", null);

                    // Each preset is saved on its own before the next instance is created, reusing
                    // the same variable.
                    dataContext.SaveObject(entity);

                    entity = model.Entities["APP_WorkingTimeLimit"].NewInstance();

                    entity.SetMember("APP_Code", "DefaultGermany");
                    entity.SetMember("APP_WorkingTimeLimitName", "Default Working Time Limit Germany");
                    entity.SetMember("APP_Description", "- Max. Daily Working Time: 10h" + "\n" +
                                                        "- Max. Weekly Working Time: 48h" + "\n" +
                                                        "- Breaks: 30m after 6h, split options 2x15m. 45m after 9h, split options 3x15m");
                    // The German preset sets only one info URL, so APP_InfoUrl2 stays unset.
                    entity.SetMember("APP_InfoUrl1", @"http://www.bmas.de/SharedDocs/Downloads/DE/PDF-Publikationen/a120-arbeitszeitgesetz.pdf?__blob=publicationFile");
                    entity.SetMember("APP_Country", de);
                    entity.SetMember("IsPreConfigured", true);
                    entity.SetMember("APP_MaxDailyWorkingHours", null);
                    entity.SetMember("APP_MaxWeeklyWorkingHours", null);
                    entity.SetMember("APP_MinBreakLengthInMinutes", null);
                    entity.SetMember("APP_BreakAfterHours", null);

                    dataContext.SaveObject(entity);
                }
            }

            // The permission is added after seeding. It allows write access only when the record's
            // code is neither of the two preset codes, and the message names deletion.
            if (!workingTimeLimitEntity.Permissions.Contains("APP_PreventDeletionOfPreConfigured")) {
                workingTimeLimitEntity.Permissions.Add(new Permission { Name = "APP_PreventDeletionOfPreConfigured", InvariantFriendlyName = "Prevent Deletion of Preconfigured Working Time Limits.", AccessType = PermissionType.Write, Condition = "Current.Code <> 'DefaultAustria' And Current.Code <> 'DefaultGermany'", Message = "Preconfigured working time limits cannot be deleted." });
            }            
            
            // Extend entity APP_GlobalSettings
            var globalSettingsEntity = model.Entities["APP_GlobalSettings"];

            // All three check switches and the travel-time flag default to False, so the checks
            // stay off until they are enabled in global settings.
            if (!globalSettingsEntity.Properties.Contains("APP_DailyWorkingTimeCheckIsActive")) {
                globalSettingsEntity.Properties.Add(new BooleanProperty { Name = "APP_DailyWorkingTimeCheckIsActive", InvariantFriendlyName = "Is Active", DefaultValueExpression = "False" });
            }

            if (!globalSettingsEntity.Properties.Contains("APP_WeeklyWorkingTimeCheckIsActive")) {
                globalSettingsEntity.Properties.Add(new BooleanProperty { Name = "APP_WeeklyWorkingTimeCheckIsActive", InvariantFriendlyName = "Is Active", DefaultValueExpression = "False" });
            }

            if (!globalSettingsEntity.Properties.Contains("APP_BreakCheckIsActive")) {
                globalSettingsEntity.Properties.Add(new BooleanProperty { Name = "APP_BreakCheckIsActive", InvariantFriendlyName = "Is Active", DefaultValueExpression = "False" });
            }

            if (!globalSettingsEntity.Properties.Contains("APP_TravelTimeIsWorkingTime")) {
                globalSettingsEntity.Properties.Add(new BooleanProperty { Name = "APP_TravelTimeIsWorkingTime", InvariantFriendlyName = "Travel Time is Working Time", DefaultValueExpression = "False" });
            }

            if (!globalSettingsEntity.Relations.Contains("APP_WorkingTimeLimit")) {
                // Global settings point to one working-time limit, and each limit gets a
                // GlobalSettings back reference.
                globalSettingsEntity.Relations.Add(new Relation { Name = "APP_WorkingTimeLimit", Target = model.Entities["APP_WorkingTimeLimit"], BackReferenceName = "GlobalSettings", BackReferenceInvariantFriendlyName = "Global Settings" });
            }

            // Extend entity UserDetail with new property APP_IgnoreWorkingTimeViolations
            var userDetailsEntity = model.Entities["APP_UserDetail"];
            if (!userDetailsEntity.Properties.Contains("APP_IgnoreWorkingTimeViolations")) {
                // This flag defaults to True, unlike the global switches.
                userDetailsEntity.Properties.Add(new BooleanProperty { Name = "APP_IgnoreWorkingTimeViolations", InvariantFriendlyName = "Ignore working time violations", DefaultValueExpression = "True" });
            }

            // Create list for working time violations
            DataModel.EntityViews.EntityViewDefinitions.CreateWorkingTimeViolationList(model);

            // Update form UserDetails to support new property
            DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_UserDetailForm");

            // Update form GlobalSettings to support new properties
            DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_GlobalSettingsForm");

            // Update form WorkingTimeLimit
            DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_WorkingTimeLimitForm");

            // Update list WorkingTimeLimit
            DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultWorkingTimeLimitList");

            // Update list WorkingTimeViolation for Caption
            DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultWorkingTimeViolationList");

            // Create navigation command WorkingTimeLimits and WorkingTimeViolations
            var navSection1 = dataContext.SelectSingle("From N In NavigationSection Where	N.NavigationSectionName = 'Overtime' And N.UIModule.UIModuleName = 'UserManagement' Select N");
            // Each command is looked up by its name together with its section and module name. If
            // it is found it is updated in place, and otherwise a new instance is created, so
            // reruns do not add duplicates.
            var navCommand1 = dataContext.SelectSingle("From N In NavigationCommand.Include('NavigationSection') Where N.NavigationCommandName = 'WorkingTimeValidations' And N.NavigationSection.NavigationSectionName = 'Overtime' And N.NavigationSection.UIModule.UIModuleName = 'UserManagement' Select N");
            if (navCommand1 == null) {
                navCommand1 = model.Entities["NavigationCommand"].NewInstance();
            }
            // All fields are overwritten on both new and existing commands. A SortOrder of 100
            // against 200 places the limits command before the violations command in the section.
            navCommand1.SetMember("SortOrder", 100);
            // This configuration opens a named list by entity name, so that entity's default list
            // is used. The violations command at 216 names its list explicitly instead.
            navCommand1.SetMember("Configuration", @"<NamedListConfiguration ModelEntityName=""APP_WorkingTimeLimit"" xmlns=""http://www.daldavia.com/2009/ui/controls"" xmlns:tddv=""clr-namespace:DaldaVia.Data.DataModel.View;assembly=DaldaVia.Data""><NamedListConfiguration.Parameters><tddv:ParameterCollection /></NamedListConfiguration.Parameters></NamedListConfiguration>");
            navCommand1.SetMember("NavigationCommandName", "WorkingTimeValidations");
            // The caption is an expression resolved from the entity's friendly name, while the
            // second command uses a translation key.
            navCommand1.SetMember("NavigationCommandInvariantFriendlyName", "=:FriendlyName('APP_WorkingTimeLimit')");
            // Both commands attach to the same section found by the first query.
            navCommand1.SetMember("NavigationSection", navSection1);
            navCommand1.SetMember("ApplicationPartTypeName", "DaldaVia.Windows.Controls.ModelEntityControls.NamedList");
            // Command records are saved through the data context as data, separate from the model
            // save at the end.
            dataContext.SaveObject(navCommand1);

            var navCommand2 = dataContext.SelectSingle("From N In NavigationCommand.Include('NavigationSection') Where N.NavigationCommandName = 'WorkingTimeViolations' And N.NavigationSection.NavigationSectionName = 'Overtime' And N.NavigationSection.UIModule.UIModuleName = 'UserManagement' Select N");
            if (navCommand2 == null) {
                navCommand2 = model.Entities["NavigationCommand"].NewInstance();
            }
            navCommand2.SetMember("SortOrder", 200);
            navCommand2.SetMember("Configuration", @"<NamedListConfiguration ListName=""APP_DefaultWorkingTimeViolationList"" xmlns=""http://www.daldavia.com/2009/ui/controls"" xmlns:tddv=""clr-namespace:DaldaVia.Data.DataModel.View;assembly=DaldaVia.Data""><NamedListConfiguration.Parameters><tddv:ParameterCollection /></NamedListConfiguration.Parameters></NamedListConfiguration>");
            navCommand2.SetMember("NavigationCommandName", "WorkingTimeViolations");
            navCommand2.SetMember("NavigationCommandInvariantFriendlyName", "=:Translate('General.WorkingTimeViolations')");
            navCommand2.SetMember("NavigationSection", navSection1);
            navCommand2.SetMember("ApplicationPartTypeName", "DaldaVia.Windows.Controls.ModelEntityControls.NamedList");
            dataContext.SaveObject(navCommand2);

            // Register new entity/entity views/navigation items (model changes) for localization
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);

            // The four registration steps run after all entities, views and navigation items above
            // exist, so their names can be registered.
            Localization.Entities.SetLocalizations(localizer);
            Localization.EntityViews.SetLocalizations(localizer);
            Localization.GenericKeys.SetLocalizations(localizer);
            Localization.NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizer);

            // Save models language information
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);

            // This second save persists every model change made after the first one: the
            // permission, the global-settings and user-detail members, and the updated views.
            dataContext.SaveModel(model);            
        }

        /// <summary>
        /// Sets names of predefined entity view reports.
        /// </summary>
        [Batch("70D19E7B-4208-496D-8908-D0288F7F8402")]
        public static void AddReportNames(BatchParameters parameters)
        {
            // Only the data context is used here. The model variable is read but the batch changes
            // only report records.
            var model = parameters.Model;
            var dataContext = parameters.DataContext;

            // set name for Sales Trend report
            var report = dataContext.SelectSingle("From R In EntityViewReport Where R.EntityViewReportInvariantFriendlyName = \"=:Translate('Report.APP_SalesTrend.Name')\" Select R");
            // Reports are found by the exact translation expression stored as their invariant
            // friendly name, quotes included. When no match is found, that report is skipped
            // without error.
            if (report != null) {
                // A fixed report name gives later code a key that stays the same regardless of
                // translation.
                report.SetMember("APP_EntityViewReportName", "APP_SalesTrend");
                dataContext.SaveObject(report);
            }

            // set name for Time report
            report = dataContext.SelectSingle("From R In EntityViewReport Where R.EntityViewReportInvariantFriendlyName = \"=:Translate('Report.APP_TimeReport.Name')\" Select R");
            // The time report follows the same find, set and save steps as the sales trend report.
            if (report != null) {
                report.SetMember("APP_EntityViewReportName", "APP_TimeReport");
                dataContext.SaveObject(report);
            }

            // set name for Revenue per customer report
            report = dataContext.SelectSingle("From R In EntityViewReport Where R.EntityViewReportInvariantFriendlyName = \"=:Translate('Report.APP_RevenuePerCustomer.Name')\" Select R");
            // The revenue-per-customer report is handled the same way, and each match is saved
            // right after it is set.
            if (report != null) {
                report.SetMember("APP_EntityViewReportName", "APP_RevenuePerCustomer");
                dataContext.SaveObject(report);
            }
        }

        /// <summary>
        /// Creates set of batches
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            // The array order sets the order the batches run in: the model and seed batch first,
            // then the report names.
            return new BatchDelegate[] { AddWorkingTimeViolation, AddReportNames };
        }
    }
}
