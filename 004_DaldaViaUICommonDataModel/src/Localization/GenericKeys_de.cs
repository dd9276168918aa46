/*
 * Stores German strings for generic UI keys that are not tied to an entity property, such as
 * section headings, list buttons, filter options and trigger error messages. Each key is a dotted
 * path naming the kind of element, the form, list or entity it belongs to, and the item. Its value
 * is written under 'de' into the collection that GenericKeys passes in.
 */
namespace DaldaVia.UI.Common.DataModel.Localization
{
    using System.Collections.Generic;


    public static class GenericKeys_de
    {
        private static readonly string Lang = "de";

        public static void SetLocalizations(DaldaVia.Data.Localization.Default.GenericKeysCollection target)
        {
            // Form keys name the form or entity and then the section. List keys name the list and
            // then the control or column caption.
            target["Form.APP_UserDetail.AccountInformation"][Lang] = "Kontoinformation";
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
            target["List.APP_DefaultUserDetailList.IncludeDisabledUsers"][Lang] = "Inkl. deaktivierter Benutzer";
            // Trigger keys add the trigger name as a segment after the entity, so each message of
            // APP_UserProvisioning has its own key, for example NoTenantAdmin or
            // DuplicateUsername.
            target["Trigger.APP_UserDetail.APP_UserProvisioning.NoTenantAdmin"][Lang] = "Nur Tenant Admins dürfen Benutzerstammdaten ('Aktiv', 'Tenant Admin', 'Vorname', 'Nachname' und 'Benutzername') verändern.";
            target["Trigger.APP_UserDetail.APP_UserProvisioning.DeleteForbidden"][Lang] = "Benutzer können nicht gelöscht werden.";
            target["Trigger.APP_UserDetail.APP_UserProvisioning.NoSelfDisable"][Lang] = "Benutzer können sich nicht selbst deaktivieren oder die Tenant Admin Berechtigung entfernen.";
            target["Trigger.APP_UserDetail.APP_UserProvisioning.DuplicateUsername"][Lang] = "Ein Benutzer mit dem gewählten Benutzernamen existiert bereits.";
            target["Trigger.APP_UserDetail.APP_UserProvisioning.AccountInfoChangesInWebClientOnly"][Lang] = "Account Informationen können nur im Web Client verändert werden.";
            target["Trigger.APP_UserDetail.APP_UserProvisioning.NoAccountInfoChangesInSandbox"][Lang] = "Account Informationen können in der Sandbox/Testumgebung nicht verändert werden.";
            target["Trigger.APP_UserDetail.APP_UserProvisioning.InvalidUsername"][Lang] = "Der Benutzername ist ungültig.";
            // Key for a trigger on view profiles, whose message allows only one default view per
            // user and list.
            target["Trigger.APP_EntityViewProfile.APP_EnsureSingleProfilePerUserAndEntityView"][Lang] = "Pro Benutzer und Liste darf es nur eine Standardansicht geben.";
        }
    }
}
