/*
 * Fills in English labels and error messages for eleven built-in entities of the data model.
 * SetLocalizations is the entry point: it looks up each entity's localizer by its APP_ key and
 * passes it to a per-entity method. That method writes, under the shared Lang key, the entity's
 * own friendly name and then those of its properties, relations, permissions and validation rules.
 * The per-entity methods share no state beyond Lang and touch only the entity handed to them, so
 * the order in which they are called does not change the result.
 */
namespace DaldaVia.UI.Common.DataModel.Localization
{
    using System;
    using System.Collections.Generic;


    public static class Entities_en
    {
        /// <summary>
        /// Key under which every value in this class is stored; all writes go through it, so this
        /// class never touches entries for another language.
        /// </summary>
        private static readonly string Lang = "en";

        /// <summary>
        /// Gives the calendar week rule entity, its code and name fields, and its write permission
        /// their English text. As with every permission in this class, the permission's friendly
        /// name is set to its own internal key, so the label equals the key.
        /// </summary>
        public static void SetCalendarWeekRuleLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Calendar Week Rule";
            target.Properties["APP_CalendarWeekRuleCode"].FriendlyName[Lang] = "Code";
            target.Properties["APP_CalendarWeekRuleName"].FriendlyName[Lang] = "Name";
            target.Permissions["APP_WriteCalendarWeekRule"].FriendlyName[Lang] = "APP_WriteCalendarWeekRule";
            target.Permissions["APP_WriteCalendarWeekRule"].ErrorMessage[Lang] = "Calendar week rules must not be modified.";
        }

        /// <summary>
        /// Labels the culture info entity and attaches one English error message to the
        /// APP_WriteCultureInfo permission, both at entity level and on five of its six labeled
        /// properties. APP_UserDefinedDataModelLocalization gets a label only, with no permission
        /// text.
        /// </summary>
        public static void SetCultureInfoLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            // Kept in locals so that every permission write below uses identical text; changing
            // them here updates all occurrences at once.
            string errorMessage = "Cultures must not be changed.";
            string appWriteCultureInfoPermissionName = "APP_WriteCultureInfo";
            target.FriendlyName[Lang] = "Culture Info";

            target.Properties["APP_CultureInfoEnglishName"].FriendlyName[Lang] = "Culture Info Name";
            target.Properties["APP_CultureInfoEnglishName"].Permissions[appWriteCultureInfoPermissionName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_CultureInfoEnglishName"].Permissions[appWriteCultureInfoPermissionName].FriendlyName[Lang] = appWriteCultureInfoPermissionName;
            target.Properties["APP_CultureInfoName"].FriendlyName[Lang] = "Culture Info Code";
            target.Properties["APP_CultureInfoName"].Permissions[appWriteCultureInfoPermissionName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_CultureInfoName"].Permissions[appWriteCultureInfoPermissionName].FriendlyName[Lang] = appWriteCultureInfoPermissionName;
            target.Properties["APP_PredefinedDataModelLocalization"].FriendlyName[Lang] = "Predefined Data Model Localizations";
            target.Properties["APP_PredefinedDataModelLocalization"].Permissions[appWriteCultureInfoPermissionName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_PredefinedDataModelLocalization"].Permissions[appWriteCultureInfoPermissionName].FriendlyName[Lang] = appWriteCultureInfoPermissionName;
            target.Properties["APP_UserDefinedDataModelLocalization"].FriendlyName[Lang] = "User Defined Data Model Localizations";
            target.Properties["APP_IsSpecific"].FriendlyName[Lang] = "Specific";
            target.Properties["APP_IsSpecific"].Permissions[appWriteCultureInfoPermissionName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_IsSpecific"].Permissions[appWriteCultureInfoPermissionName].FriendlyName[Lang] = appWriteCultureInfoPermissionName;
            target.Properties["APP_IsRelevant"].FriendlyName[Lang] = "Relevant";
            target.Properties["APP_IsRelevant"].Permissions[appWriteCultureInfoPermissionName].ErrorMessage[Lang] = errorMessage;
            target.Properties["APP_IsRelevant"].Permissions[appWriteCultureInfoPermissionName].FriendlyName[Lang] = appWriteCultureInfoPermissionName;

            // The entity-level permission entry is separate from the per-property entries above
            // and receives the same message and label.
            target.Permissions[appWriteCultureInfoPermissionName].ErrorMessage[Lang] = errorMessage;
            target.Permissions[appWriteCultureInfoPermissionName].FriendlyName[Lang] = appWriteCultureInfoPermissionName;
        }

        /// <summary>
        /// Labels the global settings entity, its support address and its tenant and user
        /// management switches. It also labels the calendar week rule relation and the write
        /// permission, whose message names administrators as the only editors.
        /// </summary>
        public static void SetGlobalSettingsLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Settings";
            target.Properties["APP_SupportEmailAddress"].FriendlyName[Lang] = "Support E-Mail Address";
            // A relation carries two labels: FriendlyName for the reference itself, and
            // BackReferenceFriendlyName, here 'Global Settings', for the same link named from the
            // other end.
            target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Calendar Week Rule";
            target.Relations["APP_CalendarWeekRule"].BackReferenceFriendlyName[Lang] = "Global Settings";
            target.Permissions["APP_GlobalSettingsWrite"].FriendlyName[Lang] = "APP_GlobalSettingsWrite";
            target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify settings.";
            target.Properties["APP_DisableTenantManagement"].FriendlyName[Lang] = "Disable tenant management";
            target.Properties["APP_DisableUserManagement"].FriendlyName[Lang] = "Disable user management";
        }

        /// <summary>
        /// Labels the import definition entity. The template file is described by four fields, the
        /// file content plus its name, size and mime type, and each field is labeled separately.
        /// </summary>
        public static void SetImportDefinitionLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Import Definition";
            target.Properties["APP_Definition"].FriendlyName[Lang] = "Definition";
            target.Properties["APP_ImportDefinitionName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_TemplateFile"].FriendlyName[Lang] = "Template File";
            target.Properties["APP_TemplateFileName"].FriendlyName[Lang] = "Template File Name";
            target.Properties["APP_TemplateFileSize"].FriendlyName[Lang] = "Template File Size";
            target.Properties["APP_TemplateMimeType"].FriendlyName[Lang] = "Template Mime Type";
        }

        /// <summary>
        /// Labels the import log entity. Source and report files follow the same four-field pattern
        /// as the template file of an import definition. APP_Definition here is a relation to the
        /// import definition, not the property of the same key on that entity.
        /// </summary>
        public static void SetImportLogLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Import Log";
            target.Properties["APP_ImportDateTime"].FriendlyName[Lang] = "Timestamp";
            target.Properties["APP_ImportTaskId"].FriendlyName[Lang] = "ImportTaskId";
            target.Properties["APP_ReportFile"].FriendlyName[Lang] = "Report File";
            target.Properties["APP_ReportFileName"].FriendlyName[Lang] = "Report File Name";
            target.Properties["APP_ReportFileSize"].FriendlyName[Lang] = "Report File Size";
            target.Properties["APP_ReportMimeType"].FriendlyName[Lang] = "Report Mime Type";
            target.Properties["APP_Source"].FriendlyName[Lang] = "Source File";
            target.Properties["APP_SourceFileName"].FriendlyName[Lang] = "Source File Name";
            target.Properties["APP_SourceFileSize"].FriendlyName[Lang] = "Source File Size";
            target.Properties["APP_SourceMimeType"].FriendlyName[Lang] = "Source Mime Type";
            target.Properties["APP_StatusMessage"].FriendlyName[Lang] = "Status";
            target.Properties["APP_Succeeded"].FriendlyName[Lang] = "Succeeded";
            target.Properties["APP_IsTestImport"].FriendlyName[Lang] = "Test Import";
            target.Properties["APP_Completed"].FriendlyName[Lang] = "Completed";
            target.Relations["APP_Definition"].FriendlyName[Lang] = "Import Definition";
            target.Relations["APP_Definition"].BackReferenceFriendlyName[Lang] = "Import Logs";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Import Logs";
            // Set through LogicalRelations rather than Relations, so it goes into a separate
            // collection from the relations above, and no back-reference label is set for it.
            target.LogicalRelations["APP_ImportTaskState"].FriendlyName[Lang] = "State";
        }

        /// <summary>
        /// Labels the import task state entity, which is shown as 'Import Task', with its progress,
        /// timing, cancellation and warning and error count fields. Some labels, such as
        /// 'ImportResult' and 'ReportData', simply repeat the internal name.
        /// </summary>
        public static void SetImportTaskStateLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Import Task";

            target.Properties["APP_BeginTime"].FriendlyName[Lang] = "Begin Time";
            target.Properties["APP_CurrentRow"].FriendlyName[Lang] = "Current Row";
            target.Properties["APP_CurrentWorksheet"].FriendlyName[Lang] = "Current Worksheet";
            target.Properties["APP_EndTime"].FriendlyName[Lang] = "End Time";
            target.Properties["APP_ImportResult"].FriendlyName[Lang] = "ImportResult";
            target.Properties["APP_MaxWorksheetRows"].FriendlyName[Lang] = "Max Worksheet Rows";
            target.Properties["APP_ReportData"].FriendlyName[Lang] = "ReportData";
            target.Properties["APP_CancellationRequested"].FriendlyName[Lang] = "Cancellation Requested";
            target.Properties["APP_WarningMessageCount"].FriendlyName[Lang] = "Warnings";
            target.Properties["APP_ErrorMessageCount"].FriendlyName[Lang] = "Errors";
            target.Properties["APP_LastUpdate"].FriendlyName[Lang] = "Last Update";
        }

        /// <summary>
        /// Labels the user entity with its name, visibility, enabling and tenant admin fields and
        /// its culture and account relations. It also sets the message of the validation rule
        /// stating that only specific languages are valid.
        /// </summary>
        public static void SetUserDetailLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "User";


            target.Properties["APP_Firstname"].FriendlyName[Lang] = "First Name";
            target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Hidden";
            target.Properties["APP_Lastname"].FriendlyName[Lang] = "Last Name";
            target.Properties["APP_Username"].FriendlyName[Lang] = "User Name";
            target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";

            // Shares the label 'User Name' with APP_Username, so both fields appear under the same
            // caption.
            target.Properties["APP_ReadOnlyUsername"].FriendlyName[Lang] = "User Name";
            target.Properties["APP_IsEnabled"].FriendlyName[Lang] = "Enabled";
            target.Properties["APP_IsTenantAdmin"].FriendlyName[Lang] = "Tenant Admin";


            target.Relations["APP_CultureInfo"].FriendlyName[Lang] = "Culture Info";
            target.Relations["APP_CultureInfo"].BackReferenceFriendlyName[Lang] = "Users";
            target.Relations["APP_UserAccount"].FriendlyName[Lang] = "User Account";
            target.Relations["APP_UserAccount"].BackReferenceFriendlyName[Lang] = "Users";

            target.ValidationRules["APP_OnlySpecificLanguage"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_OnlySpecificLanguage"].ErrorMessage[Lang] = "The selected culture info is not allowed. Only specific languages are valid.";
        }

        /// <summary>
        /// Labels the role assignment entity, whose two relations carry the back-reference labels
        /// 'Assigned Roles' and 'Assigned Users'. It also sets the permission message about users
        /// and their own administrator role.
        /// </summary>
        public static void SetUserDetailRoleLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Role Assignment";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Assigned Roles";
            target.Relations["APP_UserRole"].FriendlyName[Lang] = "Userrole";
            target.Relations["APP_UserRole"].BackReferenceFriendlyName[Lang] = "Assigned Users";
            target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";
            target.Permissions["APP_PreventUserDeletingOwnAdminRole"].FriendlyName[Lang] = "APP_PreventUserDeletingOwnAdminRole";
            target.Permissions["APP_PreventUserDeletingOwnAdminRole"].ErrorMessage[Lang] = "Users must not assign themselves the administrator role or edit/delete their administrator role.";
            
        }
        
        /// <summary>
        /// Labels the role entity and the permission whose message forbids editing or deleting the
        /// default roles.
        /// </summary>
        public static void SetUserRoleLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Role";
            target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
            target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
            target.Properties["APP_RoleName"].FriendlyName[Lang] = "Rolename";

            target.Permissions["APP_PreventModificationOfDefaultRoles"].FriendlyName[Lang] = "APP_PreventModificationOfDefaultRoles";
            target.Permissions["APP_PreventModificationOfDefaultRoles"].ErrorMessage[Lang] = "The default roles must not be edited or deleted.";
        }

        /// <summary>
        /// Labels the report entity attached to a list, including its visibility expression, sort
        /// order and definition fields. It also sets the validation rule message requiring a
        /// non-empty definition.
        /// </summary>
        public static void SetEntityViewReportLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "Report";
            target.Properties["APP_EntityViewReportName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_EntityViewReportInvariantFriendlyName"].FriendlyName[Lang] = "Invariant Friendly Name";
            target.Properties["APP_IsVisibleExpression"].FriendlyName[Lang] = "Is Visible Expression";
            target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sort Order";
            target.Properties["APP_ReportDefinition"].FriendlyName[Lang] = "Report Definition";
            target.Relations["APP_EntityView"].FriendlyName[Lang] = "List";
            target.Relations["APP_EntityView"].BackReferenceFriendlyName[Lang] = "Reports";
            target.ValidationRules["APP_ReportDefinitionMustBeSet"].FriendlyName[Lang] = "";
            target.ValidationRules["APP_ReportDefinitionMustBeSet"].ErrorMessage[Lang] = "The report definition must not be empty.";
        }

        /// <summary>
        /// Private unlike its siblings, so it is reachable only through SetLocalizations below. It
        /// labels view profiles, which relate both to a list and to a user under the back-reference
        /// label 'View Profiles'.
        /// </summary>
        private static void SetEntityViewProfileLocalization(DaldaVia.Data.Localization.Default.EntityLocalizer target)
        {
            target.FriendlyName[Lang] = "View Profile";
            target.Properties["APP_EntityViewProfileName"].FriendlyName[Lang] = "Name";
            target.Properties["APP_IsDefault"].FriendlyName[Lang] = "Default Profile";
            target.Properties["APP_Configuration"].FriendlyName[Lang] = "Configuration";
            target.Relations["APP_EntityView"].FriendlyName[Lang] = "List";
            target.Relations["APP_EntityView"].BackReferenceFriendlyName[Lang] = "View Profiles";
            target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
            target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "View Profiles";
        }

        /// <summary>
        /// Entry point for English entity text. Each entity is fetched from
        /// targetLocalizer.Entities by its APP_ key and handed to the matching method, so the key
        /// passed here decides which entity receives that method's labels.
        /// </summary>
        public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer targetLocalizer)
        {

            Entities_en.SetCalendarWeekRuleLocalization(targetLocalizer.Entities["APP_CalendarWeekRule"]);
            Entities_en.SetCultureInfoLocalization(targetLocalizer.Entities["APP_CultureInfo"]);
            Entities_en.SetGlobalSettingsLocalization(targetLocalizer.Entities["APP_GlobalSettings"]);
            Entities_en.SetImportDefinitionLocalization(targetLocalizer.Entities["APP_ImportDefinition"]);
            Entities_en.SetImportLogLocalization(targetLocalizer.Entities["APP_ImportLog"]);
            Entities_en.SetImportTaskStateLocalization(targetLocalizer.Entities["APP_ImportTaskState"]);
            Entities_en.SetUserDetailLocalization(targetLocalizer.Entities["APP_UserDetail"]);
            Entities_en.SetUserDetailRoleLocalization(targetLocalizer.Entities["APP_UserDetailRole"]);
            Entities_en.SetUserRoleLocalization(targetLocalizer.Entities["APP_UserRole"]);
            Entities_en.SetEntityViewReportLocalization(targetLocalizer.Entities["APP_EntityViewReport"]);
            Entities_en.SetEntityViewProfileLocalization(targetLocalizer.Entities["APP_EntityViewProfile"]);
        }

    }
}
