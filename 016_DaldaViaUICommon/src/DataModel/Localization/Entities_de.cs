/*
 * Writes German display texts into a localizer tree, storing every string under the language key
 * held in Lang. Each Set…Localization method takes one EntityLocalizer and assigns texts for that
 * entity's name, properties, relations, logical relations, permissions and validation rules.
 * SetLocalizations is the entry point: it looks up ten entities by key in a DefaultLocalizer and
 * passes each one to its matching method. The methods share no state apart from Lang, and they do
 * not check that a key exists before using it.
 */
namespace DaldaVia.UI.Common.DataModel.Localization
{
    using System;
    using System.Globalization;
    using DaldaVia.Data.Common;
    using DaldaVia.Data.Localization.Default;

    /// <summary>
    /// Lokalisierung in Deutsch
    /// </summary>
    public static class Entities_de
    {
        /// <summary>
        /// Every assignment in this class goes through this key, so changing it moves all of these
        /// texts to a different language slot at once.
        /// </summary>
        private static readonly string Lang = "de";

        /// <summary>
        /// (De-)Lokalisierung der Regel für die erste Jahreswoche
        /// </summary>
        public static void SetCalendarWeekRuleLocalization(EntityLocalizer target)
        {
        #region Calendar week rule
            // Sets texts for one entity; the entity and member keys used below must match those
            // the localizer already holds, and nothing here checks them.
            target.FriendlyName[Lang] = "Regel für erste Jahreswoche";
            target.Properties["APP_CalendarWeekRuleCode"].FriendlyName[Lang] = "Code";
            target.Properties["APP_CalendarWeekRuleName"].FriendlyName[Lang] = "Name";
            // The permission's friendly name is set to its own identifier rather than a German
            // phrase, and only the error message is translated. The same pattern is used for every
            // permission in this class.
            target.Permissions["APP_WriteCalendarWeekRule"].FriendlyName[Lang] = "APP_WriteCalendarWeekRule";
            target.Permissions["APP_WriteCalendarWeekRule"].ErrorMessage[Lang] = "Die Regeln für die erste Jahreswoche dürfen nicht verändert werden.";
        #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung der CultureInfo
        /// </summary>
        public static void SetCultureInfoLocalization(EntityLocalizer target)
        {
        #region Culture info
            // These two locals are reused for the entity-level permission and for the permissions
            // of five properties, so they all show the same identifier and message.
            var errorMsg = "Kulturen dürfen nicht verändert werden.";
            // This is the permission key, and it is also stored as that permission's friendly
            // name.
            var indenticon = "APP_WriteCultureInfo";

            target.FriendlyName[Lang] = "Kultur";
            target.Properties["APP_CultureInfoEnglishName"].FriendlyName[Lang] = "Kulturname";
            // Here the permission sits under a property's own Permissions collection, not the
            // entity's, so each protected property needs its own pair of assignments.
            target.Properties["APP_CultureInfoEnglishName"].Permissions[indenticon].ErrorMessage[Lang] = errorMsg;
            target.Properties["APP_CultureInfoEnglishName"].Permissions[indenticon].FriendlyName[Lang] = indenticon;
            target.Properties["APP_CultureInfoName"].FriendlyName[Lang] = "Kulturcode";
            target.Properties["APP_CultureInfoName"].Permissions[indenticon].ErrorMessage[Lang] = errorMsg;
            target.Properties["APP_CultureInfoName"].Permissions[indenticon].FriendlyName[Lang] = indenticon;
            target.Properties["APP_PredefinedDataModelLocalization"].FriendlyName[Lang] = "Vordefinierte Datenmodell-Lokalisierungen";
            target.Properties["APP_PredefinedDataModelLocalization"].Permissions[indenticon].ErrorMessage[Lang] = errorMsg;
            target.Properties["APP_PredefinedDataModelLocalization"].Permissions[indenticon].FriendlyName[Lang] = indenticon;
            // Only this property gets a friendly name and no permission texts, unlike the five
            // properties around it.
            target.Properties["APP_UserDefinedDataModelLocalization"].FriendlyName[Lang] = "Benutzerdefinierte Datenmodell-Lokalisierungen";
            target.Properties["APP_IsSpecific"].FriendlyName[Lang] = "Spezifisch";
            target.Properties["APP_IsSpecific"].Permissions[indenticon].ErrorMessage[Lang] = errorMsg;
            target.Properties["APP_IsSpecific"].Permissions[indenticon].FriendlyName[Lang] = indenticon;
            target.Properties["APP_IsRelevant"].FriendlyName[Lang] = "Relevant";
            target.Properties["APP_IsRelevant"].Permissions[indenticon].ErrorMessage[Lang] = errorMsg;
            target.Properties["APP_IsRelevant"].Permissions[indenticon].FriendlyName[Lang] = indenticon;
            // The entity-level permission gets the same key and message as the property-level ones
            // above.
            target.Permissions[indenticon].ErrorMessage[Lang] = errorMsg;
            target.Permissions[indenticon].FriendlyName[Lang] = indenticon;
        #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung GlobalSettings
        /// </summary>
        public static void SetGlobalSettingsLocalization(EntityLocalizer target)
        {
        #region General settings
            target.FriendlyName[Lang] = "Einstellungen";
            target.Properties["APP_SupportEmailAddress"].FriendlyName[Lang] = "Support E-Mail-Adresse";
            // A relation carries two names: FriendlyName for the relation as seen from this
            // entity, and BackReferenceFriendlyName for the reverse direction, set on the next
            // line.
            target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Regel für erste Jahreswoche";
            target.Relations["APP_CalendarWeekRule"].BackReferenceFriendlyName[Lang] = "Einstellungen";
            target.Permissions["APP_GlobalSettingsWrite"].FriendlyName[Lang] = "APP_GlobalSettingsWrite";
            // The permission's error message is the only German text shown when that permission
            // blocks a write.
            target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Nur Administratoren dürfen Einstellungen verändern.";
        #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung ImportDefinition
        /// </summary>
        public static void SetImportDefinitionLocalization(EntityLocalizer target)
        {
        #region Import definition
            // Import definitions get names only, with no permission or relation texts.
            target.FriendlyName[Lang] = "Importdefinition";
            target.Properties["APP_Definition"].FriendlyName[Lang] = "Definition";
            target.Properties["APP_ImportDefinitionName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_TemplateFile"].FriendlyName[Lang] = "Vorlage";
            target.Properties["APP_TemplateFileName"].FriendlyName[Lang] = "Vorlagedateiname";
            target.Properties["APP_TemplateFileSize"].FriendlyName[Lang] = "Vorlagedateigröße";
            target.Properties["APP_TemplateMimeType"].FriendlyName[Lang] = "Vorlage Mime Type";
        #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung ImportLog
        /// </summary>
        public static void SetImportLogLocalization(EntityLocalizer target)
        {
        #region Import log
            target.FriendlyName[Lang] = "Importprotokoll";
            target.Properties["APP_ImportDateTime"].FriendlyName[Lang] = "Importzeitpunkt";
            // This label repeats the property key without its prefix instead of giving a German
            // phrase.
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
            // Relations and Properties are separate collections, so APP_Definition can be a
            // relation here and a property on the import definition entity without a clash.
            target.Relations["APP_Definition"].FriendlyName[Lang] = "Importdefinition";
            target.Relations["APP_Definition"].BackReferenceFriendlyName[Lang] = "Importprotokolle";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Importprotokolle";
            // Logical relations are set with a friendly name only; unlike the relations above, no
            // back-reference name is assigned.
            target.LogicalRelations["APP_ImportTaskState"].FriendlyName[Lang] = "Status";
        #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung ImportTaskState
        /// </summary>
        public static void SetImportTaskStateLocalization(EntityLocalizer target)
        {
        #region Import task
            // The import task state gets labels for its progress fields only; no relations or
            // permissions are set for it.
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
        #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung UserDetail
        /// </summary>
        public static void SetUserDetailLocalization(EntityLocalizer target)
        {
            #region User
            target.FriendlyName[Lang] = "Benutzer";
            target.Properties["APP_Firstname"].FriendlyName[Lang] = "Vorname";
            target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Ausgeblendet";
            target.Properties["APP_Lastname"].FriendlyName[Lang] = "Nachname";
            // This property and APP_ReadOnlyUsername below both get "Benutzername", so the two
            // look the same in German.
            target.Properties["APP_Username"].FriendlyName[Lang] = "Benutzername";
            target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";
            target.Properties["APP_ReadOnlyUsername"].FriendlyName[Lang] = "Benutzername";
            // The relation to the culture entity is labelled "Sprache" from the user's side and
            // "Benutzer" from the culture's side.
            target.Relations["APP_CultureInfo"].FriendlyName[Lang] = "Sprache";
            target.Relations["APP_CultureInfo"].BackReferenceFriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserAccount"].FriendlyName[Lang] = "Benutzerkonto";
            target.Relations["APP_UserAccount"].BackReferenceFriendlyName[Lang] = "Benutzerdetails";
            #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung UserDetailRole
        /// </summary>
        public static void SetUserDetailRoleLocalization(EntityLocalizer target)
        {
            #region User role detail
            // The role-assignment entity uses two relations, so each side gets a name and a
            // reverse name; for example, a user shows its roles as "Zugeordnete Rollen".
            target.FriendlyName[Lang] = "Benutzerrollenzuordnung";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "Benutzer";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Zugeordnete Rollen";
            target.Relations["APP_UserRole"].FriendlyName[Lang] = "Benutzerrolle";
            target.Relations["APP_UserRole"].BackReferenceFriendlyName[Lang] = "Zugeordnete Benutzer";
            // A property with the same key and label is also set on the user entity, so both
            // entities show "Name" for it.
            target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";
            // Only the error message is translated; it covers both assigning the administrator
            // role to oneself and deleting or editing an existing one.
            target.Permissions["APP_PreventUserDeletingOwnAdminRole"].FriendlyName[Lang] = "APP_PreventUserDeletingOwnAdminRole";
            target.Permissions["APP_PreventUserDeletingOwnAdminRole"].ErrorMessage[Lang] = "Benutzer dürfen sich nicht selbst die Administratorenrolle geben bzw. eine bestehende löschen oder editieren.";
            #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung UserRole
        /// </summary>
        public static void SetUserRoleLocalization(EntityLocalizer target)
        {
            #region User role
            target.FriendlyName[Lang] = "Benutzerrolle";
            target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
            target.Properties["APP_Description"].FriendlyName[Lang] = "Beschreibung";
            target.Properties["APP_RoleName"].FriendlyName[Lang] = "Rollenname";
            // The friendly name is again the permission key, and the German message covers both
            // editing and deleting the administrator role.
            target.Permissions["APP_PreventDeletionOfAdminRole"].FriendlyName[Lang] = "APP_PreventDeletionOfAdminRole";
            target.Permissions["APP_PreventDeletionOfAdminRole"].ErrorMessage[Lang] = "Die Administratorrolle darf nicht editiert oder gelöscht werden.";
            #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung EntityViewReport
        /// </summary>
        public static void SetEntityViewReportLocalization(EntityLocalizer target)
        {
            #region Report
            // Report texts include names for a visibility formula and a sort order, plus one
            // validation rule.
            target.FriendlyName[Lang] = "Bericht";
            target.Properties["APP_EntityViewReportName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_EntityViewReportInvariantFriendlyName"].FriendlyName[Lang] = "Anzeigename";
            target.Properties["APP_IsVisibleExpression"].FriendlyName[Lang] = "Formel für Sichtbarkeit";
            target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sortierreihenfolge";
            target.Properties["APP_ReportDefinition"].FriendlyName[Lang] = "Berichtsdefinition";
            // The relation to the entity view is labelled "Liste" from the report's side and
            // "Berichte" from the other side.
            target.Relations["APP_EntityView"].FriendlyName[Lang] = "Liste";
            target.Relations["APP_EntityView"].BackReferenceFriendlyName[Lang] = "Berichte";
            // The validation rule's friendly name is set to an empty string, so the rule's German
            // text is carried only by its error message on the next line.
            target.ValidationRules["APP_ReportDefinitionMustBeSet"].FriendlyName[Lang] = string.Empty;
            target.ValidationRules["APP_ReportDefinitionMustBeSet"].ErrorMessage[Lang] = "Die Berichtsdefinition darf nicht leer sein.";
            #endregion
        }

        /// <summary>
        /// (De-)Lokalisierung aller Inhalte
        /// </summary>
        /// <param name="targetLocalizer">Lokalisierer</param>
        public static void SetLocalizations(DefaultLocalizer targetLocalizer)
        {
            // Each call looks up its entity by a separate key from the localizer's Entities
            // collection, and the ten keys are all different. A new entity needs both its own Set
            // method and a line here, or its German texts are never assigned.
            SetCalendarWeekRuleLocalization(targetLocalizer.Entities["APP_CalendarWeekRule"]);
            SetCultureInfoLocalization(targetLocalizer.Entities["APP_CultureInfo"]);
            SetGlobalSettingsLocalization(targetLocalizer.Entities["APP_GlobalSettings"]);
            SetImportDefinitionLocalization(targetLocalizer.Entities["APP_ImportDefinition"]);
            SetImportLogLocalization(targetLocalizer.Entities["APP_ImportLog"]);
            SetImportTaskStateLocalization(targetLocalizer.Entities["APP_ImportTaskState"]);
            SetUserDetailLocalization(targetLocalizer.Entities["APP_UserDetail"]);
            SetUserDetailRoleLocalization(targetLocalizer.Entities["APP_UserDetailRole"]);
            SetUserRoleLocalization(targetLocalizer.Entities["APP_UserRole"]);
            // This is the last of the ten calls; the method returns nothing and all results stay
            // in the passed localizer.
            SetEntityViewReportLocalization(targetLocalizer.Entities["APP_EntityViewReport"]);
        }
    }
}
