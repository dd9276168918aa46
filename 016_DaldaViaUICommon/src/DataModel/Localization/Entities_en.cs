/*
 * Fills in the English texts of a DefaultLocalizer for ten data-model entities. SetLocalizations
 * looks up each entity's EntityLocalizer by its key and passes it to the matching
 * Set...Localization method. That method writes friendly names for the entity, its properties,
 * relations and logical relations, plus friendly names and error messages for its permissions and
 * validation rules. Every write is keyed by the shared Lang value, so the class touches only
 * entries under that language code. Each setter works on its own EntityLocalizer and reads nothing
 * the others write, so their order in SetLocalizations has no effect.
 */
namespace DaldaVia.UI.Common.DataModel.Localization {

  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;

  using DaldaVia.Data.Localization;
  using DaldaVia.Data.Localization.Default;


  /// <summary>
  /// The class holds only fixed text assignments, and the attribute keeps it out of code-coverage
  /// measurement.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public static class Entities_en {
    /// <summary>
    /// Language key for every text stored by this class; changing it would move all of these
    /// English strings to another language entry.
    /// </summary>
    private static readonly string Lang = "en";

    /// <summary>
    /// Sets the entity name, the labels of its two properties and the write permission's texts. The
    /// permission's friendly name is its own key, so only the error message reads as prose.
    /// </summary>
    public static void SetCalendarWeekRuleLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "Calendar Week Rule";
      target.Properties["APP_CalendarWeekRuleCode"].FriendlyName[Lang] = "Code";
      target.Properties["APP_CalendarWeekRuleName"].FriendlyName[Lang] = "Name";
      target.Permissions["APP_WriteCalendarWeekRule"].FriendlyName[Lang] = "APP_WriteCalendarWeekRule";
      target.Permissions["APP_WriteCalendarWeekRule"].ErrorMessage[Lang] = "Calendar week rules must not be modified.";
    }

    public static void SetCultureInfoLocalization(EntityLocalizer target) {
      // These locals hold the one error message and permission key reused below. A single edit
      // here changes them for the entity-level permission and for all five properties that carry
      // that permission.
      string errorMessage = "Cultures must not be changed.";
      string writePermissionName = "APP_WriteCultureInfo";
      target.FriendlyName[Lang] = "Culture Info";
      target.Properties["APP_CultureInfoEnglishName"].FriendlyName[Lang] = "Culture Info Name";
      target.Properties["APP_CultureInfoEnglishName"].Permissions[writePermissionName].ErrorMessage[Lang] = errorMessage;
      target.Properties["APP_CultureInfoEnglishName"].Permissions[writePermissionName].FriendlyName[Lang] = writePermissionName;
      target.Properties["APP_CultureInfoName"].FriendlyName[Lang] = "Culture Info Code";
      target.Properties["APP_CultureInfoName"].Permissions[writePermissionName].ErrorMessage[Lang] = errorMessage;
      target.Properties["APP_CultureInfoName"].Permissions[writePermissionName].FriendlyName[Lang] = writePermissionName;
      target.Properties["APP_PredefinedDataModelLocalization"].FriendlyName[Lang] = "Predefined Data Model Localizations";
      target.Properties["APP_PredefinedDataModelLocalization"].Permissions[writePermissionName].ErrorMessage[Lang] = errorMessage;
      target.Properties["APP_PredefinedDataModelLocalization"].Permissions[writePermissionName].FriendlyName[Lang] = writePermissionName;
      // Unlike the properties around it, this one gets a friendly name here but no
      // write-permission texts.
      target.Properties["APP_UserDefinedDataModelLocalization"].FriendlyName[Lang] = "User Defined Data Model Localizations";
      target.Properties["APP_IsSpecific"].FriendlyName[Lang] = "Specific";
      target.Properties["APP_IsSpecific"].Permissions[writePermissionName].ErrorMessage[Lang] = errorMessage;
      target.Properties["APP_IsSpecific"].Permissions[writePermissionName].FriendlyName[Lang] = writePermissionName;
      target.Properties["APP_IsRelevant"].FriendlyName[Lang] = "Relevant";
      target.Properties["APP_IsRelevant"].Permissions[writePermissionName].ErrorMessage[Lang] = errorMessage;
      target.Properties["APP_IsRelevant"].Permissions[writePermissionName].FriendlyName[Lang] = writePermissionName;
      // The same permission key is also localized at entity level, next to the per-property copies
      // above.
      target.Permissions[writePermissionName].ErrorMessage[Lang] = errorMessage;
      target.Permissions[writePermissionName].FriendlyName[Lang] = writePermissionName;
    }

    public static void SetGlobalSettingsLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "Settings";
      target.Properties["APP_SupportEmailAddress"].FriendlyName[Lang] = "Support E-Mail Address";
      // A relation carries two labels: FriendlyName names the link as seen from this entity, and
      // BackReferenceFriendlyName names the reverse side. Here the settings point to a "Calendar
      // Week Rule", and the reverse side reads "Global Settings".
      target.Relations["APP_CalendarWeekRule"].FriendlyName[Lang] = "Calendar Week Rule";
      target.Relations["APP_CalendarWeekRule"].BackReferenceFriendlyName[Lang] = "Global Settings";
      target.Permissions["APP_GlobalSettingsWrite"].FriendlyName[Lang] = "APP_GlobalSettingsWrite";
      target.Permissions["APP_GlobalSettingsWrite"].ErrorMessage[Lang] = "Only administrators are allowed to modify settings.";
    }

    public static void SetImportDefinitionLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "Import Definition";
      target.Properties["APP_Definition"].FriendlyName[Lang] = "Definition";
      target.Properties["APP_ImportDefinitionName"].FriendlyName[Lang] = "Name";
      // The template file and its name, size and MIME type are four separate properties, each
      // labelled on its own.
      target.Properties["APP_TemplateFile"].FriendlyName[Lang] = "Template File";
      target.Properties["APP_TemplateFileName"].FriendlyName[Lang] = "Template File Name";
      target.Properties["APP_TemplateFileSize"].FriendlyName[Lang] = "Template File Size";
      target.Properties["APP_TemplateMimeType"].FriendlyName[Lang] = "Template Mime Type";
    }

    public static void SetImportLogLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "Import Log";
      target.Properties["APP_ImportDateTime"].FriendlyName[Lang] = "Timestamp";
      // The English text here is the raw property name rather than a spaced label.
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
      // APP_Definition is looked up in Relations here. It is separate from the property with the
      // same key on the import definition entity, so the two labels do not affect each other.
      target.Relations["APP_Definition"].FriendlyName[Lang] = "Import Definition";
      target.Relations["APP_Definition"].BackReferenceFriendlyName[Lang] = "Import Logs";
      target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
      // Two relations share the back-reference label "Import Logs", so the import definition and
      // the user both name their reverse side the same way.
      target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Import Logs";
      // LogicalRelations is a third collection, separate from Relations. Its key is the same one
      // SetLocalizations uses for the entity that SetImportTaskStateLocalization fills.
      target.LogicalRelations["APP_ImportTaskState"].FriendlyName[Lang] = "State";
    }

    /// <summary>
    /// Only property labels are set for this entity. ImportResult and ReportData keep their raw
    /// names as English text.
    /// </summary>
    public static void SetImportTaskStateLocalization(EntityLocalizer target) {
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

    public static void SetUserDetailLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "User";
      target.Properties["APP_Firstname"].FriendlyName[Lang] = "First Name";
      target.Properties["APP_IsHidden"].FriendlyName[Lang] = "Hidden";
      target.Properties["APP_Lastname"].FriendlyName[Lang] = "Last Name";
      target.Properties["APP_Username"].FriendlyName[Lang] = "User Name";
      target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";
      // APP_Username and APP_ReadOnlyUsername both get "User Name", so the two properties carry
      // the same label.
      target.Properties["APP_ReadOnlyUsername"].FriendlyName[Lang] = "User Name";
      target.Relations["APP_CultureInfo"].FriendlyName[Lang] = "Culture Info";
      target.Relations["APP_CultureInfo"].BackReferenceFriendlyName[Lang] = "Users";
      target.Relations["APP_UserAccount"].FriendlyName[Lang] = "User Account";
      target.Relations["APP_UserAccount"].BackReferenceFriendlyName[Lang] = "Users";
    }

    public static void SetUserDetailRoleLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "Role Assignment";
      // This entity links a user to a role. The user's side of the back reference reads "Assigned
      // Roles" and the role's side reads "Assigned Users".
      target.Relations["APP_UserDetail"].FriendlyName[Lang] = "User";
      target.Relations["APP_UserDetail"].BackReferenceFriendlyName[Lang] = "Assigned Roles";
      target.Relations["APP_UserRole"].FriendlyName[Lang] = "Userrole";
      target.Relations["APP_UserRole"].BackReferenceFriendlyName[Lang] = "Assigned Users";
      target.Properties["APP_Fullname"].FriendlyName[Lang] = "Name";
      // The friendly name again repeats the permission key. The error message covers three cases:
      // assigning oneself the administrator role, editing it and deleting it.
      target.Permissions["APP_PreventUserDeletingOwnAdminRole"].FriendlyName[Lang] = "APP_PreventUserDeletingOwnAdminRole";
      target.Permissions["APP_PreventUserDeletingOwnAdminRole"].ErrorMessage[Lang] = "Users must not assign themselves the administrator role or edit/delete their administrator role.";
    }

    public static void SetUserRoleLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "Role";
      target.Properties["APP_Code"].FriendlyName[Lang] = "Code";
      target.Properties["APP_Description"].FriendlyName[Lang] = "Description";
      target.Properties["APP_RoleName"].FriendlyName[Lang] = "Rolename";
      // As with the other permissions, the friendly name is the key itself and the error message
      // carries the wording.
      target.Permissions["APP_PreventDeletionOfAdminRole"].FriendlyName[Lang] = "APP_PreventDeletionOfAdminRole";
      target.Permissions["APP_PreventDeletionOfAdminRole"].ErrorMessage[Lang] = "The administrator role must not be edited or deleted.";
    }

    public static void SetEntityViewReportLocalization(EntityLocalizer target) {
      target.FriendlyName[Lang] = "Report";
      target.Properties["APP_EntityViewReportName"].FriendlyName[Lang] = "Name";
      target.Properties["APP_EntityViewReportInvariantFriendlyName"].FriendlyName[Lang] = "Invariant Friendly Name";
      target.Properties["APP_IsVisibleExpression"].FriendlyName[Lang] = "Is Visible Expression";
      target.Properties["APP_SortOrder"].FriendlyName[Lang] = "Sort Order";
      target.Properties["APP_ReportDefinition"].FriendlyName[Lang] = "Report Definition";
      target.Relations["APP_EntityView"].FriendlyName[Lang] = "List";
      target.Relations["APP_EntityView"].BackReferenceFriendlyName[Lang] = "Reports";
      // ValidationRules is indexed like Permissions and takes the same two texts; only the error
      // message holds wording here.
      target.ValidationRules["APP_ReportDefinitionMustBeSet"].FriendlyName[Lang] = "";
      target.ValidationRules["APP_ReportDefinitionMustBeSet"].ErrorMessage[Lang] = "The report definition must not be empty.";
    }

    /// <summary>
    /// Maps each entity key to its setter. An entity added to the data model needs both a new
    /// setter and a line here, or it gets no English texts from this class.
    /// </summary>
    public static void SetLocalizations(DaldaVia.Data.Localization.Default.DefaultLocalizer targetLocalizer) {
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
    }
  }
}
