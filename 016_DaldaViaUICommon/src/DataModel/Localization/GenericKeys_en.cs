/*
 * Sets English and German texts for generic UI keys that are not tied to an entity.
 * GenericKeys.SetLocalizations passes the localizer's GenericKeys collection to the English setter
 * and then to the German one. Each setter indexes the collection by a dotted key and stores the
 * text under its own Lang code. The two setters assign the same eleven keys in the same order, so
 * every key gets text in both languages.
 */
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel.Localization {
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;

  using DaldaVia.Data.Localization;


  [ExcludeFromCodeCoverage]
  public static class GenericKeys {
    public static void SetLocalizations(DefaultLocalizer localizer) {
      GenericKeys_en.SetLocalizations(localizer.GenericKeys);
      GenericKeys_de.SetLocalizations(localizer.GenericKeys);
    }
  }

  [ExcludeFromCodeCoverage]
  public static class GenericKeys_en {
    private static readonly string Lang = "en";

    public static void SetLocalizations(GenericKeysCollection target) {
      // Keys follow the pattern Form or List, then a view name (or General for shared items), then
      // the item. For example, "List.APP_DefaultImportLogList.Cancel" names the Cancel text of the
      // import log list.
      target["Form.General.GeneralSection"][Lang] = "General";
      target["List.General.FilterTab"][Lang] = "Filter";
      target["List.General.ShowHiddenUsers"][Lang] = "Include Hidden Users";
      target["List.APP_DefaultImportDefinitionList.Import"][Lang] = "Import";
      target["Form.APP_ImportLogForm.ImportLogDownloads"][Lang] = "Import Data";
      target["List.APP_DefaultImportLogList.Cancel"][Lang] = "Cancel";
      target["List.APP_DefaultImportLogList.CancellationRequested"][Lang] = "Cancellation Requested";
      target["List.APP_DefaultImportLogList.Warnings"][Lang] = "Warnings";
      target["List.APP_DefaultImportLogList.Errors"][Lang] = "Errors";
      target["List.APP_DefaultImportLogList.LastUpdate"][Lang] = "Last Update";
      target["Form.APP_GlobalSettingsForm.SupportSection"][Lang] = "Support Settings";
    }
  }

  [ExcludeFromCodeCoverage]
  public static class GenericKeys_de {
    private static readonly string Lang = "de";

    public static void SetLocalizations(GenericKeysCollection target) {
      // Each German line uses the same key as the English line at the same position. A key added
      // to only one setter gets text in just that language.
      target["Form.General.GeneralSection"][Lang] = "Allgemein";
      target["List.General.FilterTab"][Lang] = "Filter";
      target["List.General.ShowHiddenUsers"][Lang] = "Inkl. ausgeblendeter Benutzer";
      target["List.APP_DefaultImportDefinitionList.Import"][Lang] = "Importieren";
      target["Form.APP_ImportLogForm.ImportLogDownloads"][Lang] = "Importdaten";
      target["List.APP_DefaultImportLogList.Cancel"][Lang] = "Abbrechen";
      target["List.APP_DefaultImportLogList.CancellationRequested"][Lang] = "Import wird abgebrochen";
      target["List.APP_DefaultImportLogList.Warnings"][Lang] = "Warnungen";
      target["List.APP_DefaultImportLogList.Errors"][Lang] = "Fehler";
      target["List.APP_DefaultImportLogList.LastUpdate"][Lang] = "Letzte Aktualisierung";
      target["Form.APP_GlobalSettingsForm.SupportSection"][Lang] = "Einstellungen für Support";
    }
  }
}
