/*
 * Defines a feature of two model-update batches, which CreateBatches returns in order. The first
 * adds a nullable boolean property to the import log entity, then refreshes a list view definition
 * and saves the application localizations. The second sets the default form of the import
 * definition entity.
 */
using System;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.Programmability.DataModel.Localization;


namespace DaldaVia.Programmability.DataModel.Version_1_10 {

  [Feature("0FE712FC-4E7E-4709-A5EA-8595894F40EB", "Adds APP_IsTestImport to ImportLog entity", true)]
  public class ImporterIsTestImport {

    [Batch("D8C17787-46FE-4A5A-9009-76ADD10A66DE", 0, true)]
    public static void CreateIsTestImport(BatchParameters parameters) {
      ModelEntityBase entity = null;
      // This step is skipped when the entity is missing or already has the property, but the view
      // and localization steps below still run.
      if (parameters.Model.Entities.TryGetValue("APP_ImportLog", out entity) && !entity.Properties.Contains("APP_IsTestImport")) {
        entity.Properties.Add(
          new BooleanProperty {
            Name                      = "IsTestImport",
            InvariantFriendlyName     = "IsTestImport",
            DefaultValueExpression    = "True",
            IsDefaultDisplayProperty  = false,
            Ownership                 = DaldaVia.Data.DataModel.Ownership.ApplicationSpecific,
            IsNullable                = true,
            ElementGuid               = new Guid("3CA5FAD6-1358-47C2-992B-6D2245784C43")
          }
        );
      }
      EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultImportLogList");
      // The localizations are loaded, filled by SetLocalizations, then saved, in that order, so
      // the save must come after the fill for the filled texts to be written.
      DefaultLocalizer localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
      Entities.SetLocalizations(localizer);
      DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
    }

    [Batch("313584E5-7CB6-462E-A681-D1F3E6F304D1", 0, true)]
    public static void SetDefaultFormNameOnImportDefinition(BatchParameters parameters) {
      ModelEntityBase entity = null;
      // Assigns only when the form name differs, and skips a missing entity.
      if (parameters.Model.Entities.TryGetValue("APP_ImportDefinition", out entity) && entity.DefaultFormName != "DaldaVia.UI.Import.ImportDefinitionView") {
        entity.DefaultFormName = "DaldaVia.UI.Import.ImportDefinitionView";
      }      
    }

    public static BatchDelegate[] CreateBatches() {
      return new BatchDelegate[] {
        CreateIsTestImport,
        SetDefaultFormNameOnImportDefinition
      };
    }

  }

}
