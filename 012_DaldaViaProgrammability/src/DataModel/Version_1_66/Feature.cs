/*
 * Holds two batches for the global settings and the leave entities. AddFieldsInGlobalSettings adds
 * a whole-number setting named for items per page in editable lists when it is missing. It then
 * refreshes the settings form and list, saves the entity translations, and finally saves the
 * model. ChangeDefaultDisplayProperty makes the description the default display property of the
 * vacation, compensatory-time and sick-leave entities and saves the model. Each method persists
 * parameters.Model itself through SaveModel.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Programmability.DataModel.Triggers;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_66
{
    #region Feature
    /// <summary>
    /// Container class for all version 1.66 batch methods.
    /// </summary>
    [Feature("2CBAF400-F5EE-4204-BB0C-F2D9F540C467", "Features/Fixes for 1.66", false)]
    public class Feature
    {

        #region AddFieldsInGlobalSettings
        /// <summary>
        /// The batch method(s) for the AddFieldsInGlobalSettings feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the AddFieldsInGlobalSettings feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("A7ACB437-044D-41CA-A993-797B4DD1B1DD", BatchMode.Once)]
        public static void AddFieldsInGlobalSettings(BatchParameters parameters)
        {
            var context = parameters.DataContext;
            var model = parameters.Model;


            var globalSettings = model.Entities["APP_GlobalSettings"];
            // On a rerun the Contains check skips the Add rather than adding the same property
            // name twice. The view, translation and save steps below run either way.
            if (!globalSettings.Properties.Contains("APP_NumberOfItemsPerPageEditableLists"))
            {
                // Precision 10 with Scale 0 allows whole numbers of up to ten digits with no
                // decimal places: 25 fits, while 2.5 does not. IsNullable leaves existing settings
                // rows without a value, and no default expression is given.
                var numberOfItemsPerPage = new NumericProperty
                {
                    Ownership = Ownership.ApplicationSpecific,
                    Name = "APP_NumberOfItemsPerPageEditableLists",
                    Precision = 10,
                    Scale = 0,
                    IsNullable = true,
                    IsDefaultDisplayProperty = false,
                    ElementGuid = new Guid("2BD0F8B6-5857-4CD4-A91A-5596E5B885F4")
                };

                globalSettings.Properties.Add(numberOfItemsPerPage);
            }
            
            // The settings views are refreshed after the property is in the model, so both are
            // rebuilt against the extended entity.
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_GlobalSettingsForm");
            Programmability.DataModel.EntityViews.EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultGlobalSettingsList");

            // localizations
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
            
            // SaveModel runs last and persists the model changes made above; the translations were
            // already saved separately.
            context.SaveModel(model);
        }
        #endregion
        #region ChangeDefaultDisplayProperty
        /// <summary>
        /// The batch method(s) for the ChangeDefaultDisplayProperty feature for installation or update of the model.
        /// DaldaVia will automatically invoke this method when any entity/property in the ChangeDefaultDisplayProperty feature is added/changed/removed from the model.
        /// </summary>
        /// <param name="parameters">The batch parameters that are passed by DaldaVia.</param>
        [Batch("8FDA8C6A-FFB1-4EE9-BC3E-443ACAE82E74", BatchMode.Once)]
        public static void ChangeDefaultDisplayProperty(BatchParameters parameters)
        {
            var context = parameters.DataContext;
            var model = parameters.Model;

            // Each entity's APP_Description becomes its default display property. The flag is set
            // without reading its current value, so running again leaves the same result.
            model.Entities["APP_Vacation"].Properties["APP_Description"].IsDefaultDisplayProperty = true;
            model.Entities["APP_CompensatoryTime"].Properties["APP_Description"].IsDefaultDisplayProperty = true;
            model.Entities["APP_SickLeave"].Properties["APP_Description"].IsDefaultDisplayProperty = true;


            // Persists the three flag changes through the data context.
            context.SaveModel(model);
        }
        #endregion

        public static BatchDelegate[] CreateBatches()
        {
            return new[] { new BatchDelegate(AddFieldsInGlobalSettings), new BatchDelegate(ChangeDefaultDisplayProperty) };
        }
    }
    #endregion
}
