/*
 * Holds the upgrade batches for one model version. They refresh the user-detail views, set up
 * formatting-profile color views with entity defaults, and add a print-time-reports parameter
 * entity with its action and views. They also apply user-management improvements and update the
 * stored configuration of the time-report navigation command. Most methods change only
 * parameters.Model and the application translations; UpdateTimeReportNavigationCommand instead
 * edits a stored record through the data context and saves it. The methods share no state beyond
 * the model and context they are given, and CreateBatches returns the delegates handed to the
 * installer.
 */
#region Using Directives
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
#endregion

namespace DaldaVia.Programmability.DataModel.Version_1_77
{
    #region Feature
    /// <summary>
    /// Container class for all version 1.77 batch methods.
    /// </summary>
    [Feature("0A5D221E-0187-45EC-8A77-47775C1A4CB5", "Features/Fixes for 1.77", false)]
    public class Feature
    {
        #region ViewUpdateOnce
        /// <summary>
        /// The batch method(s) for the ViewUpdateOnce feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the ViewUpdateOnce feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("7563C278-52E7-4464-A3CC-980DD44D0E83", BatchMode.Once)]
        public static void ViewUpdateOnce(BatchParameters parameters)
        {

        }
        #endregion
        #region ViewUpdateTwice
        /// <summary>
        /// The batch method(s) for the ViewUpdateTwice feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the ViewUpdateTwice feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("A2F5D521-E2ED-4C21-BB16-CAFC8C4677D9", BatchMode.Once)]
        public static void ViewUpdateTwice(BatchParameters parameters)
        {
            // Rebuilds the user-detail form and then its default list from their current view
            // definitions. No entity or stored record is changed.
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailForm");
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultUserDetailList");
        }
        #endregion
        #region FormattingProfile
        /// <summary>
        /// The batch method(s) for the FormattingProfile feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the FormattingProfile feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("C661A15D-A0A0-459D-87EC-9CFB4127AA79", BatchMode.Once)]
        public static void FormattingProfile(BatchParameters parameters)
        {
            // The formatting-profile list and form are refreshed first, and the color views are
            // created next. Only then are the entity defaults below filled in.
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultFormattingProfileList");
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_FormattingProfileForm");

            // Runs before the defaults below, which set the color entity's default form and list
            // names.
            Programmability.DataModel.EntityViews.EntityViewDefinitions.CreateFormattingProfileColorViews(parameters.Model);

            // some default parameters
            if (string.IsNullOrEmpty(parameters.Model.Entities["APP_FormattingProfileColor"].DefaultFormName))
            {
                // Each default is set only when it is null or empty. A form name, list name or
                // default expression already present in the model is kept, and a second run
                // changes nothing.
                parameters.Model.Entities["APP_FormattingProfileColor"].DefaultFormName = "APP_FormattingProfileColorForm";
            }
            if (string.IsNullOrEmpty(parameters.Model.Entities["APP_FormattingProfileColor"].DefaultListName))
            {
                parameters.Model.Entities["APP_FormattingProfileColor"].DefaultListName = "APP_FormattingProfileColorList";
            }
            // The APP_UserDetail relation of a formatting profile receives
            // Environment.CurrentUser.Me as its default value expression, but only if none was
            // set.
            if (string.IsNullOrEmpty(parameters.Model.Entities["APP_FormattingProfile"].Relations["APP_UserDetail"].DefaultValueExpression))
            {
                parameters.Model.Entities["APP_FormattingProfile"].Relations["APP_UserDetail"].DefaultValueExpression = "Environment.CurrentUser.Me";
            }

            // localizations
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Programmability.DataModel.Localization.Entities.SetLocalizations(localizer); // ModelEntity Names
            Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);  // Properties & Headers on NavigationSection & SelectionParameters

            // Only entries changed by the two SetLocalizations calls are written back to the
            // stored translations.
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }
        #endregion

        #region PrintTimeReports
        /// <summary>
        /// The batch method(s) for the PrintTimeReports feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the PrintTimeReports feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("78AACCAC-F4DD-40DF-9813-F1BF890769A4", BatchMode.Once)]
        public static void PrintTimeReports(BatchParameters parameters)
        {
            var model = parameters.Model;

            //backend
            var entityName = "APP_PrintTimeReportActionParam";
            ModelEntityBase entity;
            // TryGetValue guards the whole backend block. When the entity already exists, its
            // properties and default form are left as they are, and only the frontend steps below
            // run again.
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {
                // The new entity is system-owned and carries a fixed ElementGuid. It is added to
                // the model first, and its three properties are attached afterwards.
                entity = new ModelEntity
                {
                    ElementGuid = new Guid("549C1C0C-46EA-49D5-87CF-7FB153BA96DE"),
                    Name = entityName,
                    InvariantFriendlyName = "Print time reports",
                    Ownership = Ownership.ApplicationSpecific,
                };
                parameters.Model.Entities.Add(entity);

                // The start defaults to one month before the first of the current month, which is
                // the first day of the previous month. The end on the next line is one day before
                // the first of the current month, the last day of the previous month. So for any
                // day in month M the default range covers all of month M-1, and both dates are
                // required.
                entity.Properties.Add(new DateProperty { ElementGuid = new Guid("7FA5F6BE-3366-442B-88E5-7AF925BBCF9E"), Name = "APP_StartDate", InvariantFriendlyName = "Start Date", DefaultValueExpression = ":AddMonths(:FirstOfMonth(:Today()), -1)", IsNullable = false });
                entity.Properties.Add(new DateProperty { ElementGuid = new Guid("0561BBD0-A722-4421-88E6-03269AA80395"), Name = "APP_EndDate", InvariantFriendlyName = "End Date", DefaultValueExpression = ":AddDays(:FirstOfMonth(:Today()), -1)", IsNullable = false });
                // APP_IsPdf is required and starts as True for every new parameter record.
                entity.Properties.Add(new BooleanProperty { ElementGuid = new Guid("1587B3A9-16C8-4CCA-907C-E568E3C007EE"), Name = "APP_IsPdf", InvariantFriendlyName = "Is Pdf", DefaultValueExpression = "True", IsNullable = false });
                // Sets the default form of the entity only when it is first created, together with
                // the properties above.
                entity.DefaultFormName = "APP_PrintTimeReportActionParamForm";
            }

            //frontend
            Programmability.DataModel.Actions.ActionDefinitions.CreatePrintTimeReportsActions(model);
            Programmability.DataModel.Actions.ActionDefinitions.UpdatePythonCode(parameters.Model, "APP_PrintTimeReportAction");
            Programmability.DataModel.EntityViews.EntityViewDefinitions.CreateOrUpdatePrintTimeReportActionViews(model);

            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            // The Actions and Entities localizations go into one localizer and are saved in a
            // single SaveDirtyApplicationLocalizations call.
            Programmability.DataModel.Localization.Actions.SetLocalizations(localizer);
            Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }
        #endregion
        #region Improvements
        /// <summary>
        /// The batch method(s) for the Improvements feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the Improvements feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("3DFD27F5-9076-42D2-902E-D02D7E67868D", BatchMode.Once)]
        public static void Improvements(BatchParameters parameters)
        {
            // The user-detail form is rebuilt before UserManagement.ImprovementsTrigger receives
            // the same parameters.
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailForm");
            UserManagement.ImprovementsTrigger(parameters);
        }
        #endregion
        #region UpdateTimeReportNavigationCommand
        /// <summary>
        /// The batch method(s) for the UpdateTimeReportNavigationCommand feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the UpdateTimeReportNavigationCommand feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("F8BA7D42-3F39-427C-B62C-2F882425D411", BatchMode.Once)]
        public static void UpdateTimeReportNavigationCommand(BatchParameters parameters)
        {
            var context = parameters.DataContext;

            // The query matches the command named TimeReport only inside a navigation section
            // belonging to the UserManagement UI module. The null check below covers the case
            // where no such command exists.
            var navigationCommand = context.SelectSingle("From U In SYS_NavigationCommand Where U.SYS_NavigationCommandName = 'TimeReport' And U.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'UserManagement' Select U");
            // Because of the exact string comparison, only a command still holding the old
            // configuration is rewritten. A customised configuration, a non-string value (the as
            // cast yields null) or an already updated one is left alone, so running again changes
            // nothing.
            if (navigationCommand != null && navigationCommand.GetMember("Configuration") as string == @"<NamedListConfiguration ListName=""APP_DefaultTimeReportList"" ModelEntityNameSelected=""False"" xmlns=""http://www.daldavia.com/2009/ui/controls"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" />")
            {
                // The new XML keeps ListName and ModelEntityNameSelected and adds web:View set to
                // APP_TimeReport and web:Format set to pdf. It also declares the
                // markup-compatibility namespace and lists the web prefix under mc:Ignorable, so a
                // XAML reader that does not know that prefix can skip those attributes. SaveObject
                // on the next line stores the record.
                navigationCommand.SetMember("Configuration", @"<NamedListConfiguration ListName=""APP_DefaultTimeReportList"" ModelEntityNameSelected=""False"" web:View=""APP_TimeReport"" web:Format=""pdf"" xmlns=""http://www.daldavia.com/2009/ui/controls"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:mc=""http://schemas.openxmlformats.org/markup-compatibility/2006"" mc:Ignorable=""web"" xmlns:web=""http://www.daldavia.com/2016/web/controls"" />");
                context.SaveObject(navigationCommand);
            }
        }
        #endregion
        #region UpdateViews
        /// <summary>
        /// The batch method(s) for the UpdateViews feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the UpdateViews feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("E4635FE3-305A-424B-81B3-C1879BDAB92F", BatchMode.Once)]
        public static void UpdateViews(BatchParameters parameters)
        {
            // Rebuilds the user-detail form from its current view definition.
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailForm");
        }
        #endregion
        public static BatchDelegate[] CreateBatches()
        {
            // In this array, Improvements is placed before PrintTimeReports, which differs from
            // the order of the methods in the class.
            return new[] { new BatchDelegate(ViewUpdateOnce), new BatchDelegate(ViewUpdateTwice), new BatchDelegate(FormattingProfile), new BatchDelegate(Improvements), new BatchDelegate(PrintTimeReports), new BatchDelegate(UpdateTimeReportNavigationCommand) };
        }
    }
    #endregion
}
