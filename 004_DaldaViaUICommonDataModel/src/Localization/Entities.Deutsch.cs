/*
 * Fills the German ("de") texts of an entity localization model: captions for entities, properties
 * and relations, plus captions and error messages for permissions and validation rules.
 * SetLocalizations is the entry point. It looks up each entity's EntityLocalizer in a
 * DefaultLocalizer by its APP_ key and passes it to one helper per entity. Each helper only
 * assigns strings into the localizer it receives, always under the shared Lang key. Every lookup
 * goes by string key, so the keys here have to be kept in step with the names the data model uses.
 */
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel.Localization
{
    /// <summary>
    /// Holds no state besides the language key. Every method is a plain sequence of string
    /// assignments into the localizer passed to it.
    /// </summary>
    public static class Entities_de
    {

        /// <summary>
        /// Language key used by every assignment in this class. Changing it would move all of these
        /// German texts into another language slot.
        /// </summary>
        private static readonly string Lang = "de";

        /// <summary>
        /// Labels the calendar week rule entity and its code and name properties. The write
        /// permission gets its own key as its caption, plus a German message saying the week rules
        /// may not be changed.
        /// </summary>
        public static void SetCalendarWeekRuleLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Regel für erste Jahreswoche";
            target.Properties["APP_CalendarWeekRuleCode"].FriendlyName[Lang] = "Code";
            target.Properties["APP_CalendarWeekRuleName"].FriendlyName[Lang] = "Name";
            target.Permissions["APP_WriteCalendarWeekRule"].FriendlyName[Lang] = "APP_WriteCalendarWeekRule";
            target.Permissions["APP_WriteCalendarWeekRule"].ErrorMessage[Lang] = "Die Regeln für die erste Jahreswoche dürfen nicht verändert werden.";
        }

        /// <summary>
        /// Labels the culture entity and its properties. Unlike the other helpers, it attaches
        /// permission texts at two levels: on the entity, and through each property's own
        /// Permissions collection. Both levels use the key APP_WriteCultureInfo.
        /// </summary>
        public static void SetCultureInfoLocalization(EntityLocalizer target)
        {
            // One message and one permission key are shared by the entity-level permission and
            // every property-level permission, so all of them show the same text.
            var errorMessage = "Kulturen dürfen nicht verändert werden.";
            var permissionFriendlyName = "APP_WriteCultureInfo";
            target.FriendlyName[Lang] = "Kultur";
            target.Properties["APP_CultureInfoEnglishName"].FriendlyName[Lang] = "Kulturname";
            // Property-level permission entry. It sits under this property's Permissions
            // collection, separate from the entity's Permissions set further down.
            target.Properties["APP_CultureInfoEnglishName"].Permissions[permissionFriendlyName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_CultureInfoEnglishName"].Permissions[permissionFriendlyName].FriendlyName[Lang] = permissionFriendlyName;
            target.Properties["APP_CultureInfoName"].FriendlyName[Lang] = "Kulturcode";
            target.Properties["APP_CultureInfoName"].Permissions[permissionFriendlyName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_CultureInfoName"].Permissions[permissionFriendlyName].FriendlyName[Lang] = permissionFriendlyName;
            target.Properties["APP_PredefinedDataModelLocalization"].FriendlyName[Lang] = "Vordefinierte Datenmodell-Lokalisierungen";
            target.Properties["APP_PredefinedDataModelLocalization"].Permissions[permissionFriendlyName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_PredefinedDataModelLocalization"].Permissions[permissionFriendlyName].FriendlyName[Lang] = permissionFriendlyName;
            target.Properties["APP_UserDefinedDataModelLocalization"].FriendlyName[Lang] = "Benutzerdefinierte Datenmodell-Lokalisierungen";
            target.Properties["APP_IsSpecific"].FriendlyName[Lang] = "Spezifisch";
            target.Properties["APP_IsSpecific"].Permissions[permissionFriendlyName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_IsSpecific"].Permissions[permissionFriendlyName].FriendlyName[Lang] = permissionFriendlyName;
            target.Properties["APP_IsRelevant"].FriendlyName[Lang] = "Relevant";
            target.Properties["APP_IsRelevant"].Permissions[permissionFriendlyName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_IsRelevant"].Permissions[permissionFriendlyName].FriendlyName[Lang] = permissionFriendlyName;
            // Entity-level copy of the same permission texts, in addition to the per-property
            // entries above.
            target.Permissions[permissionFriendlyName].ErrorMessage[Lang] = errorMessage;
            target.Permissions[permissionFriendlyName].FriendlyName[Lang] = permissionFriendlyName;
        }

        /// <summary>
        /// Labels the global settings entity, its support address and the two properties that turn
        /// off tenant and user management. It also sets the write-permission message, which says
        /// only administrators may change settings.
        /// </summary>
        public static void SetGlobalSettingsLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Einstellungen";
            target.Properties["APP_SupportEmailAddress"].FriendlyName[Lang] = "Support E-Mail-Adresse";
            // The relation caption repeats the week rule entity's name from
            // SetCalendarWeekRuleLocalization. The back-reference caption repeats this entity's
            // own name, so each end of the relation reads as the entity it points to.
            target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Regel für erste Jahreswoche";
            target.Relations["APP_CalendarWeekRule"].BackReferenceFriendlyName[Lang] = "Einstellungen";
            target.Permissions["APP_GlobalSettingsWrite"].FriendlyName[Lang] = "APP_GlobalSettingsWrite";
            target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Einstellungen verändern.";
            target.Properties["APP_DisableTenantManagement"].FriendlyName[Lang] = "Tenantverwaltung deaktivieren";
            target.Properties["APP_DisableUserManagement"].FriendlyName[Lang] = "Benutzerverwaltung deaktivieren";
        }

        /// <summary>
        /// Labels the import definition entity, its name and definition, and the properties
        /// describing its template: content, file name, size and MIME type.
        /// </summary>
        public static void SetImportDefinitionLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Importdefinition";
            target.Properties["APP_Definition"].FriendlyName[Lang] = "Definition";
            target.Properties["APP_ImportDefinitionName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_TemplateFile"].FriendlyName[Lang] = "Vorlage";
            target.Properties["APP_TemplateFileName"].FriendlyName[Lang] = "Vorlagedateiname";
            target.Properties["APP_TemplateFileSize"].FriendlyName[Lang] = "Vorlagedateigröße";
            target.Properties["APP_TemplateMimeType"].FriendlyName[Lang] = "Vorlage Mime Type";
        }

        /// <summary>
        /// Labels the import log entity. Its properties form two parallel groups, report file and
        /// source file, each with content, name, size and MIME type captions. Status, success, test
        /// and completion captions follow.
        /// </summary>
        public static void SetImportLogLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Importprotokoll";
            target.Properties["APP_ImportDateTime"].FriendlyName[Lang] = "Importzeitpunkt";
            target.Properties["APP_ImportTaskId"].FriendlyName[Lang] = "ImportTaskId";
            target.Properties["APP_ReportFile"].FriendlyName[Lang] = "Berichtsdatei";
            target.Properties["APP_ReportFileName"].FriendlyName[Lang] = "Berichtsdateiname";
            target.Properties["APP_ReportFileSize"].FriendlyName[Lang] = "Berichtsgröße";
            target.Properties["APP_ReportMimeType"].FriendlyName[Lang] = "Bericht Mime Type";
            target.Properties["APP_Source"].FriendlyName[Lang] = "Quelldatei";
            target.Properties["APP_SourceFileName"].FriendlyName[Lang] = "Quelldateiname";
            target.Properties["APP_SourceFileSize"].FriendlyName[Lang] = "Quelldateigröße";
            target.Properties["APP_SourceMimeType"].FriendlyName[Lang] = "Quelldatei Mime Type";
            target.Properties["APP_StatusMessage"].FriendlyName[Lang] = "Status";
            target.Properties["APP_Succeeded"].FriendlyName[Lang] = "Erfolgreich beendet";
            target.Properties["APP_IsTestImport"].FriendlyName[Lang] = "Testimport";
            target.Properties["APP_Completed"].FriendlyName[Lang] = "Abgeschlossen";
            // The caption matches the import definition entity name, and the back reference uses
            // the plural of this entity's name. The key APP_Definition also names a property on
            // the import definition entity, but that key belongs to a different collection of a
            // different entity.
            target.Relations["APP_Definition"].FriendlyName[Lang] = "Importdefinition";
            target.Relations["APP_Definition"].BackReferenceFriendlyName[Lang] = "Importprotokolle";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Importprotokolle";
            // Logical relations are a collection separate from Relations. Here they get only a
            // caption, with no back-reference caption.
            target.LogicalRelations["APP_ImportTaskState"].FriendlyName[Lang] = "Status";
        }

        /// <summary>
        /// Labels the import task state entity: start and end times, position within the workbook
        /// (row, worksheet, row limit), result, report data, cancellation flag, warning and error
        /// counts, and last update.
        /// </summary>
        public static void SetImportTaskStateLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Importtask";
            target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Beginnzeit";
            target.Properties["APP_CurrentRow"].FriendlyName[Lang] = "Aktuelle Zeile";
            target.Properties["APP_CurrentWorksheet"].FriendlyName[Lang] = "Aktuelles Arbeitsblatt";
            target.Properties["APP_EndTime"].FriendlyName[Lang] = "Endzeit";
            target.Properties["APP_ImportResult"].FriendlyName[Lang] = "Ergebnis";
            target.Properties["APP_MaxWorksheetRows"].FriendlyName[Lang] = "Maximale Anzahl der Zeilen";
            target.Properties["APP_ReportData"].FriendlyName[Lang] = "Bericht";
            target.Properties["APP_CancellationRequested"].FriendlyName[Lang] = "Abbruch";
            target.Properties["APP_WarningMessageCount"].FriendlyName[Lang] = "Warnungen";
            target.Properties["APP_ErrorMessageCount"].FriendlyName[Lang] = "Fehler";
            target.Properties["APP_LastUpdate"].FriendlyName[Lang] = "Letzte Aktualisierung";
        }

        /// <summary>
        /// Labels the user detail entity with its name, visibility, activation and tenant-admin
        /// properties, and its relations to culture and user account. It also sets the message for
        /// the rule that restricts which language may be chosen.
        /// </summary>
        public static void SetUserDetailLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Benutzer";
            target.Properties["APP_Firstname"].FriendlyName[Lang] = "Vorname";
            target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Ausgeblendet";
            target.Properties["APP_Lastname"].FriendlyName[Lang] = "Nachname";
            target.Properties["APP_Username"].FriendlyName[Lang] = "Benutzername";
            target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";
            // Gets the same caption as APP_Username, so both properties carry identical German
            // text.
            target.Properties["APP_ReadOnlyUsername"].FriendlyName[Lang] = "Benutzername";
            target.Properties["APP_IsEnabled"].FriendlyName[Lang] = "Aktiv";
            target.Properties["APP_IsTenantAdmin"].FriendlyName[Lang] = "Tenant Admin";
            // The culture relation is captioned Sprache, not the Kultur name that the culture
            // entity itself receives.
            target.Relations["APP_CultureInfo"].FriendlyName[Lang] = "Sprache";
            target.Relations["APP_CultureInfo"].BackReferenceFriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserAccount"].FriendlyName[Lang] = "Benutzerkonto";
            target.Relations["APP_UserAccount"].BackReferenceFriendlyName[Lang] = "Benutzerdetails";
            // For validation rules, the caption is set to an empty string and only the error
            // message carries text. The message speaks of specific languages, matching the
            // Spezifisch caption given to APP_IsSpecific on the culture entity.
            target.ValidationRules["APP_OnlySpecificLanguage"].FriendlyName[Lang] = string.Empty;
            target.ValidationRules["APP_OnlySpecificLanguage"].ErrorMessage[Lang] = "Die ausgewählte Sprache ist nicht erlaubt. Nur spezifische Sprachen sind gültig.";
        }

        /// <summary>
        /// Labels the entity that links users to roles, with captions for both relation ends. It
        /// also sets the message for the permission that stops users from giving themselves the
        /// administrator role, or deleting or editing an existing one.
        /// </summary>
        public static void SetUserDetailRoleLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Benutzerrollenzuordnung";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Zugeordnete Rollen";
            target.Relations["APP_UserRole"].FriendlyName[Lang] = "Benutzerrolle";
            target.Relations["APP_UserRole"].BackReferenceFriendlyName[Lang] = "Zugeordnete Benutzer";
            // Same Name caption as APP_Fullname on the user detail entity.
            target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";
            target.Permissions["APP_PreventUserDeletingOwnAdminRole"].FriendlyName[Lang] = "APP_PreventUserDeletingOwnAdminRole";
            target.Permissions["APP_PreventUserDeletingOwnAdminRole"].ErrorMessage[Lang] = "Benutzer dürfen sich nicht selbst die Administratorenrolle geben bzw. eine bestehende löschen oder editieren.";
        }

        /// <summary>
        /// Labels the user role entity with its code, description and name. It also sets the
        /// message shown when a default role would be edited or deleted.
        /// </summary>
        public static void SetUserRoleLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Benutzerrolle";
            target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
            target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
            target.Properties["APP_RoleName"].FriendlyName[Lang] = "Rollenname";
            target.Permissions["APP_PreventModificationOfDefaultRoles"].FriendlyName[Lang] = "APP_PreventModificationOfDefaultRoles";
            target.Permissions["APP_PreventModificationOfDefaultRoles"].ErrorMessage[Lang] = "Die Standardrollen dürfen nicht editiert oder gelöscht werden.";
        }

        /// <summary>
        /// Labels the report entity attached to an entity view, including its visibility formula,
        /// sort order and definition. It also sets the message for the rule that the report
        /// definition may not be empty.
        /// </summary>
        public static void SetEntityViewReportLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Bericht";
            target.Properties["APP_EntityViewReportName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_EntityViewReportInvariantFriendlyName"].FriendlyName[Lang] = "Anzeigename";
            target.Properties["APP_IsVisibleExpression"].FriendlyName[Lang] = "Formel für Sichtbarkeit";
            target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sortierreihenfolge";
            target.Properties["APP_ReportDefinition"].FriendlyName[Lang] = "Berichtsdefinition";
            // Both this helper and SetEntityViewProfileLocalization caption the entity view
            // relation Liste. Only the back-reference captions differ, Berichte here and
            // Ansichtsprofile there.
            target.Relations["APP_EntityView"].FriendlyName[Lang] = "Liste";
            target.Relations["APP_EntityView"].BackReferenceFriendlyName[Lang] = "Berichte";
            target.ValidationRules["APP_ReportDefinitionMustBeSet"].FriendlyName[Lang] = string.Empty;
            target.ValidationRules["APP_ReportDefinitionMustBeSet"].ErrorMessage[Lang] = "Die Berichtsdefinition darf nicht leer sein.";
        }

        /// <summary>
        /// Labels the view profile entity, its default flag and configuration, and its relations to
        /// an entity view and a user. Being private, it is reached only through SetLocalizations.
        /// </summary>
        private static void SetEntityViewProfileLocalization(EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Ansichtsprofil";
            target.Properties["APP_EntityViewProfileName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_IsDefault"].FriendlyName[Lang] = "Standardprofil";
            target.Properties["APP_Configuration"].FriendlyName[Lang] = "Konfiguration";
            target.Relations["APP_EntityView"].FriendlyName[Lang] = "Liste";
            target.Relations["APP_EntityView"].BackReferenceFriendlyName[Lang] = "Ansichtsprofile";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Ansichtsprofile";
        }

        /// <summary>
        /// Fetches each entity's localizer from the DefaultLocalizer by its APP_ key and passes it
        /// to the matching helper, eleven calls in a fixed sequence. If any lookup or helper
        /// throws, the helpers after it do not run, and the German texts already written stay in
        /// place.
        /// </summary>
        public static void SetLocalizations(DefaultLocalizer targetLocalizer)
        {
            SetCalendarWeekRuleLocalization(targetLocalizer.Entities["APP_CalendarWeekRule"]);
            SetCultureInfoLocalization(targetLocalizer.Entities["APP_CultureInfo"]);
            SetGlobalSettingsLocalization(targetLocalizer.Entities["APP_GlobalSettings"]);
            SetImportDefinitionLocalization(targetLocalizer.Entities["APP_ImportDefinition"]);
            SetImportLogLocalization(targetLocalizer.Entities["APP_ImportLog"]);
            SetImportTaskStateLocalization(targetLocalizer.Entities["APP_ImportTaskState"]);
            SetUserDetailLocalization(targetLocalizer.Entities["APP_UserDetail"]);
            SetUserDetailRoleLocalization(targetLocalizer.Entities["APP_UserDetailRole"]);
            SetUserRoleLocalization(targetLocalizer.Entities["APP_UserRole"]);
            SetEntityViewReportLocalization(targetLocalizer.Entities["APP_EntityViewReport"]);
            SetEntityViewProfileLocalization(targetLocalizer.Entities["APP_EntityViewProfile"]);
        }
    }
}
