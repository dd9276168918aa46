/*
 * Version 1.48 upgrade steps for the data model, written as two batch methods that CreateBatches
 * returns as delegates. The first brings entity views and application localizations up to date. It
 * then finds or creates the "BudgetaryControlOfTasks" navigation command under the BaseData
 * Accounting section and points it at a named list. The second adds a nullable APP_Closed boolean
 * to APP_Task when it is missing, then refreshes changed views and entity localizations. Each
 * batch takes its model and data context from the BatchParameters it receives, and a rerun updates
 * what it finds rather than adding a second command or property.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_48
{
    [DaldaVia.UI.Common.Version.FeatureAttribute("B931AD52-7811-44A1-8CAD-D27D28D314AC", "Features/Fixes for 1.48", false)]
    public class Feature
    {
        [DaldaVia.UI.Common.Version.Batch("5DA6164B-41A9-498F-8A6F-A47BBF62885C", DaldaVia.UI.Common.Version.BatchMode.Version, false)]
        public static void BudgetaryControlOfTasksList(DaldaVia.Data.Install.BatchParameters parameters)
        {
            DaldaVia.Data.DataModel.Model model = parameters.Model;
            DaldaVia.Data.DataContext dataContext = parameters.DataContext;

            // Missing views are created before changed ones are updated, so the update pass runs
            // over every defined view.
            DaldaVia.Programmability.DataModel.EntityViews.EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
            DaldaVia.Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateAllChanged(model);

            // The localizer is loaded once and filled by the three setters below. Only its dirty
            // entries are saved afterwards, so any setter moved after the save would have its
            // changes lost.
            DaldaVia.Data.Localization.Default.DefaultLocalizer localizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
            DaldaVia.Programmability.DataModel.Localization.EntityViews.SetLocalizations(localizer);
            DaldaVia.Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);
            DaldaVia.Programmability.DataModel.Localization.NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizer);
            DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);

            #region Navigation Command "Budgetary Control of Tasks"

            DaldaVia.Data.EntityObject navigationSectionAccounting = dataContext.SelectSingle("From U In SYS_NavigationSection Where U.SYS_NavigationSectionName = 'Accounting' And U.SYS_UIModule.SYS_UIModuleName = 'BaseData' Select U");

            // The lookup matches on command name, section and module, so a rerun finds the command
            // saved earlier and overwrites its fields. Declaring it dynamic lets the fields be set
            // by name.
            dynamic navigationCommandBudgetaryControlOfTimes = dataContext.SelectSingle("From U In SYS_NavigationCommand Where U.SYS_NavigationCommandName = 'BudgetaryControlOfTasks' And U.SYS_NavigationSection.SYS_NavigationSectionName = 'Accounting' And U.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'BaseData' Select U");

            // When no command matches, a new entity object is created and filled in exactly like
            // an existing one.
            if (navigationCommandBudgetaryControlOfTimes == null)
                navigationCommandBudgetaryControlOfTimes = model.Entities["SYS_NavigationCommand"].CreateEntityObject<DaldaVia.Data.EntityObject>();

            navigationCommandBudgetaryControlOfTimes.NavigationCommandName = "BudgetaryControlOfTasks";
            // The friendly name is an expression that resolves a translation key, not literal
            // text.
            navigationCommandBudgetaryControlOfTimes.NavigationCommandInvariantFriendlyName = "=:Translate('Navigation.BaseData.Accounting.BudgetaryControlOfTasks')";
            navigationCommandBudgetaryControlOfTimes.SortOrder = 35;
            navigationCommandBudgetaryControlOfTimes.ApplicationPartTypeName = "DaldaVia.Windows.Controls.ModelEntityControls.NamedList";
            navigationCommandBudgetaryControlOfTimes.NavigationSection = navigationSectionAccounting;
            // The XAML configuration tells the NamedList control which list to open, here
            // APP_BudgetaryControlOfTasksList.
            navigationCommandBudgetaryControlOfTimes.Configuration = @"<NamedListConfiguration ListName=""APP_BudgetaryControlOfTasksList"" ModelEntityNameSelected=""False"" xmlns=""http://www.daldavia.com/2009/ui/controls"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" />";

            // A single save covers both cases, the newly created command and the updated existing
            // one.
            dataContext.SaveObject(navigationCommandBudgetaryControlOfTimes);

            #endregion

        }


        [DaldaVia.UI.Common.Version.Batch("CDF4641C-819A-4DB6-9949-AEAFA1ED557B", DaldaVia.UI.Common.Version.BatchMode.Version, false)]
        public static void AddClosedFlagTo(DaldaVia.Data.Install.BatchParameters parameters)
        {
            DaldaVia.Data.DataModel.Model model = parameters.Model;
            DaldaVia.Data.DataContext dataContext = parameters.DataContext;

            DaldaVia.Data.DataModel.ModelEntityBase entityTask = model.Entities["APP_Task"];

            // If the property already exists, it is left as it is, even if its settings differ
            // from the ones below.
            if (!entityTask.Properties.Contains("APP_Closed"))
            {
                // The fixed ElementGuid gives the property the same identity in every database
                // this batch runs against.
                entityTask.Properties.Add(new DaldaVia.Data.DataModel.BooleanProperty { Name = "APP_Closed", InvariantFriendlyName = "Closed", IsNullable = true, DefaultValueExpression = "False", Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific, ElementGuid = new System.Guid("A1E1D0C7-EA40-40AC-B93A-DF06B1FC58A5") });
            }

            // Views are refreshed only after the property change, so they can pick up the new
            // column.
            DaldaVia.Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateAllChanged(model);

            DaldaVia.Data.Localization.Default.DefaultLocalizer localizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
            DaldaVia.Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
            DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);
        }


        /// <summary>
        /// Lists both batches, with the navigation batch before the closed-flag batch.
        /// </summary>
        public static DaldaVia.UI.Common.Version.BatchDelegate[] CreateBatches()
        {
            return new DaldaVia.UI.Common.Version.BatchDelegate[]
            {
                BudgetaryControlOfTasksList,
                AddClosedFlagTo
            };
        }

    }
}
