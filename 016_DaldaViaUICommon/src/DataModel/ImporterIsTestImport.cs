/*
 * Adds an APP_IsTestImport flag to the import log and points the import definition entity at its
 * dedicated form. Each step first looks up its entity and property, so a missing entity or an
 * existing property leaves that part unchanged.
 */
namespace DaldaVia.UI.Common.DataModel
{
  using DaldaVia.Data.DataModel;
  using DaldaVia.Data.Install;
  using DaldaVia.Data.Localization.Default;
  using DaldaVia.UI.Common.DataModel.EntityViews;
  using DaldaVia.UI.Common.DataModel.Localization;
  using DaldaVia.UI.Common.Version;

  [Feature("0FE712FC-4E7E-4709-A5EA-8595894F40EB", "Adds APP_IsTestImport to ImportLog entity", true)]
  public class ImporterIsTestImport
  {
    [Batch("D8C17787-46FE-4A5A-9009-76ADD10A66DE", BatchMode.Install, true)]
    public static void CreateIsTestImport(BatchParameters parameters)
    {
      var model = parameters.Model;
      ModelEntityBase importLog = null;
      // If APP_ImportLog is missing, nothing is added, but the list update and the localization
      // refresh below still run.
      if (model.Entities.TryGetValue("APP_ImportLog", out importLog))
      {
        if (!importLog.Properties.Contains("APP_IsTestImport"))
        {
          // New import logs default to being test imports (True).
          var newProp = new BooleanProperty
          {
            Name = "IsTestImport",
            InvariantFriendlyName = "IsTestImport",
            DefaultValueExpression = "True",
            IsDefaultDisplayProperty = false,
            Ownership = Ownership.ApplicationSpecific,
            IsNullable = true,
            ElementGuid = new System.Guid("3CA5FAD6-1358-47C2-992B-6D2245784C43")
          };
          importLog.Properties.Add(newProp);
        }
      }

      // Runs unconditionally, even when the property already existed.
      EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultImportLogList");

      var localizations = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
      Entities.SetLocalizations(localizations);
      DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizations);
    }

    [Batch("313584E5-7CB6-462E-A681-D1F3E6F304D1", BatchMode.Install, true)]
    public static void SetDefaultFormNameOnImportDefinition(BatchParameters parameters)
    {
      var model = parameters.Model;
      ModelEntityBase importDefinition = null;
      // Assigns the form name only when it differs, so a matching value is left untouched.
      if (model.Entities.TryGetValue("APP_ImportDefinition", out importDefinition))
      {
        if (importDefinition.DefaultFormName != "DaldaVia.UI.Import.ImportDefinitionView")
        {
          importDefinition.DefaultFormName = "DaldaVia.UI.Import.ImportDefinitionView";
        }
      }
    }

    /// <summary>
    /// Both batches are returned in declaration order for the feature provider.
    /// </summary>
    public static BatchDelegate[] CreateBatches()
    {
      return new BatchDelegate[]
      {
        CreateIsTestImport,
        SetDefaultFormNameOnImportDefinition
      };
    }
  }
}
