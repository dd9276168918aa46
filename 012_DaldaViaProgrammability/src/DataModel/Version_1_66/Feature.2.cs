/*
 * Provides two batches for 1.66. The first adds a whole-number field to the global settings
 * entity, refreshes its form and list view definitions, and re-applies entity localizations. The
 * second makes APP_Description the default display property of the vacation, compensatory time and
 * sick leave entities. CreateBatches returns them in that order.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Install;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Version;
using DaldaVia.UI.Common;

namespace DaldaVia.Programmability.DataModel.Version_1_66
{
    using System;
    using DaldaVia.Constraints;
    using DaldaVia.Data;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Formatting;
    using DaldaVia.Data.Install;
    using DaldaVia.Data.Localization;
    using DaldaVia.Data.Localization.Default;
    using DaldaVia.Localization.Constraints;
    using DaldaVia.Localization.Expressions;
    using DaldaVia.Metadata;
    using DaldaVia.Programmability.DataModel.EntityViews;
    using DaldaVia.Programmability.DataModel.Localization;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.DataModel;
    using DaldaVia.UI.Common.DataModel.EntityViews;
    using DaldaVia.UI.Common.Version;
    
    
    [DaldaVia.UI.Common.Version.FeatureAttribute("2CBAF400-F5EE-4204-BB0C-F2D9F540C467", "Features/Fixes for 1.66", false)]
    public class Feature
    {
        [DaldaVia.UI.Common.Version.BatchAttribute("A7ACB437-044D-41CA-A993-797B4DD1B1DD", DaldaVia.UI.Common.Version.BatchMode.NextPatch)]
        public static void AddFieldsInGlobalSettings(DaldaVia.Data.Install.BatchParameters parameters)
        {
        	DataContext db = parameters.DataContext;
        	DaldaVia.Data.DataModel.Model model = parameters.Model;


            ModelEntityBase entity = model.Entities["APP_GlobalSettings"];

            // The check uses the same APP_ name the property is created with, so a rerun skips the
            // addition. Precision 10 with scale 0 holds integers of up to ten digits, such as 25
            // items per page. Because the property is nullable, settings rows may leave it empty.
            if (!entity.Properties.Contains("APP_NumberOfItemsPerPageEditableLists"))
                entity.Properties.Add(new NumericProperty()
                {
                    Ownership = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific,
                    Name = "APP_NumberOfItemsPerPageEditableLists",
                    Precision = 10,
                    Scale = 0,
                    IsNullable = true,
                    IsDefaultDisplayProperty = false,
                    ElementGuid = new Guid("2BD0F8B6-5857-4CD4-A91A-5596E5B885F4"),
                }
            );
			// Both refreshes run after the property is added, so they work against the changed
			// entity.
			EntityViews.EntityViewDefinitions.UpdateDefinition( model, "APP_GlobalSettingsForm" );
			EntityViews.EntityViewDefinitions.UpdateDefinition( model, "APP_DefaultGlobalSettingsList" );
			// Loads the application localizations, lets the entity localization code write into
			// them, and then saves them through SaveDirtyApplicationLocalizations. The model save
			// after this is a separate step.
			DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
			DaldaVia.Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
			db.SaveModel( model );
        }   

        [DaldaVia.UI.Common.Version.BatchAttribute("8FDA8C6A-FFB1-4EE9-BC3E-443ACAE82E74", DaldaVia.UI.Common.Version.BatchMode.NextPatch)]
        public static void ChangeDefaultDisplayProperty(DaldaVia.Data.Install.BatchParameters parameters)
        {
    		DataContext db = parameters.DataContext;
    	    DaldaVia.Data.DataModel.Model model = parameters.Model;

            // Each line looks up the entity and the property by name and only then sets the flag.
            // The single SaveModel after all three lines persists the changes together.
            model.Entities["APP_Vacation"].Properties["APP_Description"].IsDefaultDisplayProperty = true;
            model.Entities["APP_CompensatoryTime"].Properties["APP_Description"].IsDefaultDisplayProperty = true;
            model.Entities["APP_SickLeave"].Properties["APP_Description"].IsDefaultDisplayProperty = true;

            db.SaveModel(model);
        }
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[]{AddFieldsInGlobalSettings, ChangeDefaultDisplayProperty};
        }
    }
}
