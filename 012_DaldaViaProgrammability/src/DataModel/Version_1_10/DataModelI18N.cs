/*
 * Upgrades the data model's localization for this version and lists the batches that make up the
 * feature. UpgradeDataModelLocalization loads the application localizations and corrects known
 * outdated invariant names in the model for its language. It then snapshots the model's invariant
 * names, registers localization keys from several sources, and creates or updates entity views and
 * actions. After that it updates navigation modules, prunes, and applies the localizations back to
 * the model. Dirty user and application localizations are saved last. FixLegacyFriendlyNames does
 * the corrections by exact text match, and CreateBatches places the upgrade batch among the
 * UI.Common culture-info batches.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Programmability.DataModel.Actions;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.Programmability.DataModel.Localization;
using DaldaVia.UI.Common.DataModel;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
	/// <summary>
	/// Marks the class as a feature identified by a fixed GUID string and display name; every
	/// member is static, so the class is used without an instance.
	/// </summary>
	[Feature(
		"79716C5F-268A-4CA6-8EB1-B210BD20507F",
		"Data Model Internationalization",
		true)]
	public class DataModelI18N
	{
		/// <summary>
		/// Everything comes in through parameters: the writable model, the data context used for
		/// loading and saving localizations, and the language in which the model's invariant names
		/// are written.
		/// </summary>
		[Batch("BB0CF7F8-A62F-4E09-B5EC-5425260A73BF", BatchMode.Initial, true)]
		public static void UpgradeDataModelLocalization(BatchParameters parameters)
		{
			// Every model change below, including the corrections and the final application of
			// localizations, is made on this one instance.
			var writableModel = parameters.Model;
			// In this method the data context is used only to load localizations, update
			// navigation modules and save the dirty user and application localizations.
			var dataContext = parameters.DataContext;

			// get the actual localizations
			var applicationLocalizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);

			// Runs before the snapshot below, so the invariant names captured there are already
			// the corrected texts rather than the outdated ones; swapping the two calls would
			// snapshot the old wording.
			FixLegacyFriendlyNames(writableModel, parameters.DataModelLanguage);

			// Save the current InvariantFriendlyNames in the model.
			var invariantFriendlyNameToLocalizationUpgrade =
				InvariantFriendlyNameToLocalizationUpgrade.RetrieveLocalizationFromModel(
					writableModel,
					parameters.DataModelLanguage);

			// Create complete list of application localizations
			#region Entities
			Entities.SetLocalizations(applicationLocalizations);
			#endregion
			#region EntityViews
			// Named in full because inside this namespace the bare name EntityViews resolves to
			// the sibling namespace DaldaVia.Programmability.DataModel.EntityViews, not to the
			// localization class.
			DaldaVia.Programmability.DataModel.Localization.EntityViews.SetLocalizations(applicationLocalizations);
			#endregion
			#region Actions
			// Named in full for the same reason: a bare Actions would resolve to the namespace
			// DaldaVia.Programmability.DataModel.Actions.
			DaldaVia.Programmability.DataModel.Localization.Actions.SetLocalizations(applicationLocalizations);
			#endregion
			#region NamedSetDefinitions
			// Like the calls around it, this adds its keys to the same applicationLocalizations
			// collection, which every later step reads from.
			NamedSetDefinitions.SetLocalizations(applicationLocalizations);
			#endregion
			#region GenericKeys
			// Registers the generic keys from the Programmability localization namespace; the
			// UI.Common set with the same class name is added separately below.
			GenericKeys.SetLocalizations(applicationLocalizations);
			#endregion
			#region UI.Common.DataModel.Localization.Entities
			// Named in full because the unqualified Entities above already refers to the
			// Programmability localization class with the same simple name.
			DaldaVia.UI.Common.DataModel.Localization.Entities.SetLocalizations(applicationLocalizations);
			#endregion
			#region UI.Common.DataModel.Localization.GenericKeys
			// Named in full to tell it apart from the unqualified GenericKeys registered above
			// from the Programmability namespace.
			DaldaVia.UI.Common.DataModel.Localization.GenericKeys.SetLocalizations(applicationLocalizations);
			#endregion

			// Create builtin entity views.
			EntityViewDefinitions.CreateEntityViewsThatDoNotExist(writableModel);

			// create action definitions
			ActionDefinitions.CreateActionsThatDoNotExist(writableModel);

			// Update existing EntityViewDefinitions
			EntityViewDefinitions.UpdateAllChanged(writableModel);

			// Missing entity views and actions are created before both update passes, so the
			// updates run over a model that already holds the newly added definitions.
			ActionDefinitions.UpdateAllChanged(writableModel);

			// Update navigation modules
			NavigationModuleUpdateFriendlyNames.UpdateModules(
				dataContext,
				applicationLocalizations,
				invariantFriendlyNameToLocalizationUpgrade,
				parameters.DataModelLanguage);

			// Update NavigationModuleFriendlyNames
			DaldaVia.Programmability.DataModel.Localization.NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(applicationLocalizations);

			// Runs only after all keys and navigation module names have been registered, so it
			// works on the complete application set together with the snapshot taken from the
			// model.
			PruneIdenticalLocalizations.Prune(
				applicationLocalizations,
				invariantFriendlyNameToLocalizationUpgrade);

			// The culture passed is the literal "en", whatever DataModelLanguage is; the user
			// localizations are then saved before the application localizations.
			ApplyLocalizationToModel.Apply(writableModel, applicationLocalizations, "en");

			// Save user localization
			DefaultLocalizationManager.SaveDirtyUserLocalizations(dataContext, invariantFriendlyNameToLocalizationUpgrade);

			// Save application localization
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, applicationLocalizations);
		}

		/// <summary>
		/// Returns the feature's batches in a fixed array order; this file's own upgrade batch sits
		/// second, after the permission change on the application culture info and before the
		/// culture info and data update.
		/// </summary>
		public static BatchDelegate[] CreateBatches()
		{
			// The UI.Common class is also called DataModelI18N, so its methods are named in full;
			// a bare DataModelI18N here would mean this class.
			return new BatchDelegate[]
					   {
					       DaldaVia.UI.Common.DataModel.DataModelI18N.ChangePermissionOnAppCultureInfo,
						   UpgradeDataModelLocalization,
						   DaldaVia.UI.Common.DataModel.DataModelI18N.UpdateCultureInfoAndData,
					       DaldaVia.UI.Common.DataModel.DataModelI18N.AddCulture,
					       DaldaVia.UI.Common.DataModel.DataModelI18N.PerMemberCultureInfoPermission,
					       DaldaVia.UI.Common.DataModel.DataModelI18N.CultureInfoListAndInsertDeletePermission,
					   };
		}

		/// <summary>
		/// Each check rewrites one outdated text only when the current value equals the old text
		/// exactly; any other value is left alone. No replacement equals its own old text, so a
		/// second run changes nothing. Example: an English model whose APP_Task hourly rate is
		/// named "Aberrant Hourly Rate" gets "Different Hourly Rate", while "Aberrant hourly rate"
		/// stays as it is.
		/// </summary>
		private static void FixLegacyFriendlyNames(Model writableModel, string dataModelLanguage)
		{
			// Only "en" and "de" have cases and there is no default, so any other language, or
			// null, leaves the model unchanged.
			switch (dataModelLanguage)
			{
				// Several old values in this branch are German texts sitting in an English model;
				// they are replaced with English wording.
				case "en":
					// String == is an ordinal, case-sensitive comparison, so the embedded "\r\n"
					// must match exactly; a value stored with "\n" alone would not be rewritten.
					if (writableModel.Entities["APP_Project"].Properties["APP_HourlyRate"].InvariantFriendlyName == "Hourly Rate\r\n(if different from customer default)")
					{
						writableModel.Entities["APP_Project"].Properties["APP_HourlyRate"].InvariantFriendlyName = "Different Hourly Rate";
					}
					// The task and time sheet hourly rates get the same target text as the
					// project's, but from a different old value.
					if (writableModel.Entities["APP_Task"].Properties["APP_HourlyRate"].InvariantFriendlyName == "Aberrant Hourly Rate")
					{
						writableModel.Entities["APP_Task"].Properties["APP_HourlyRate"].InvariantFriendlyName = "Different Hourly Rate";
					}
					if (writableModel.Entities["APP_Timesheet"].Properties["APP_HourlyRate"].InvariantFriendlyName == "Aberrant Hourly Rate")
					{
						writableModel.Entities["APP_Timesheet"].Properties["APP_HourlyRate"].InvariantFriendlyName = "Different Hourly Rate";
					}
					// The German branch below moves this named set from "CurrentUserRoles" to
					// "Meine Rollen", while this English branch turns "Meine Rollen" into English.
					if (writableModel.NamedSetDefinitions["APP_CurrentUserRoles"].InvariantFriendlyName == "Meine Rollen")
					{
						writableModel.NamedSetDefinitions["APP_CurrentUserRoles"].InvariantFriendlyName = "My User Roles";
					}
					// The seven weekday rules differ from their old messages only in the capital
					// letter of the day; because the comparison is case-sensitive, a message
					// already capitalized is skipped.
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursMondayMustBePositive"].Message == "Working hours for monday have to be greater than or equal to zero.")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursMondayMustBePositive"].Message = "Working hours for Monday have to be greater than or equal to zero.";
					}
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursTuesdayMustBePositive"].Message == "Working hours for tuesday have to be greater than or equal to zero.")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursTuesdayMustBePositive"].Message = "Working hours for Tuesday have to be greater than or equal to zero.";
					}
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursWednesdayMustBePositive"].Message == "Working hours for wednesday have to be greater than or equal to zero.")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursWednesdayMustBePositive"].Message = "Working hours for Wednesday have to be greater than or equal to zero.";
					}
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursThursdayMustBePositive"].Message == "Working hours for thursday have to be greater than or equal to zero.")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursThursdayMustBePositive"].Message = "Working hours for Thursday have to be greater than or equal to zero.";
					}
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursFridayMustBePositive"].Message == "Working hours for friday have to be greater than or equal to zero.")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursFridayMustBePositive"].Message = "Working hours for Friday have to be greater than or equal to zero.";
					}
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursSaturdayMustBePositive"].Message == "Working hours for saturday have to be greater than or equal to zero.")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursSaturdayMustBePositive"].Message = "Working hours for Saturday have to be greater than or equal to zero.";
					}
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursSundayMustBePositive"].Message == "Working hours for sunday have to be greater than or equal to zero.")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].ValidationRules["APP_HoursSundayMustBePositive"].Message = "Working hours for Sunday have to be greater than or equal to zero.";
					}
					// The same raw name is handled in the German branch, where it becomes
					// "Rechnung erstellen".
					if (writableModel.Entities["APP_CreateInvoiceParameter"].InvariantFriendlyName == "CreateInvoiceParameter")
					{
						writableModel.Entities["APP_CreateInvoiceParameter"].InvariantFriendlyName = "Create Invoice";
					}
					// A German back-reference name found in an English model is replaced with its
					// English form.
					if (writableModel.Entities["APP_TemplateQuery"].Relations["APP_TargetEntity"].BackReferenceInvariantFriendlyName == "Musterabfragen")
					{
						writableModel.Entities["APP_TemplateQuery"].Relations["APP_TargetEntity"].BackReferenceInvariantFriendlyName = "Template Queries";
					}
					// A German validation message is replaced with a shorter English message.
					if (writableModel.Entities["APP_Timesheet"].ValidationRules["APP_IfFixedPriceNoHourlyRate"].Message == "Es kann kein Stundensatz hinterlegt werden, da das zugehörige Projekt ein Fixpreisprojekt ist.")
					{
						writableModel.Entities["APP_Timesheet"].ValidationRules["APP_IfFixedPriceNoHourlyRate"].Message = "The hourly rate cannot be set for fixed price projects.";
					}
					// The German branch maps the same old value "Import Tasks" to "Importtask".
					if (writableModel.Entities["APP_ImportTaskState"].InvariantFriendlyName == "Import Tasks")
					{
						writableModel.Entities["APP_ImportTaskState"].InvariantFriendlyName = "Import Task";
					}
					// Begin and end time labels are made more specific; the German branch does the
					// same for "Beginnzeit" and "Endzeit".
					if (writableModel.Entities["APP_Timesheet"].Properties["APP_BeginTimeActual"].InvariantFriendlyName == "Start")
					{
						writableModel.Entities["APP_Timesheet"].Properties["APP_BeginTimeActual"].InvariantFriendlyName = "Start for From-To Bookings";
					}
					if (writableModel.Entities["APP_Timesheet"].Properties["APP_EndTimeActual"].InvariantFriendlyName == "End")
					{
						writableModel.Entities["APP_Timesheet"].Properties["APP_EndTimeActual"].InvariantFriendlyName = "End for From-To Bookings";
					}
					// The user-role list views carry identical old and new permission messages.
					if (writableModel.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].Message == "User is not permitted to read the list.")
					{
						writableModel.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].Message = "You are not allowed to view this list.";
					}
					if (writableModel.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].Message == "User is not permitted to read the list.")
					{
						writableModel.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].Message = "You are not allowed to view this list.";
					}
					// Five time sheet relations share the old back-reference "Timesheets" and all
					// end as "Time Sheet Entries".
					if (writableModel.Entities["APP_Timesheet"].Relations["APP_Invoice"].BackReferenceInvariantFriendlyName == "Timesheets")
					{
						writableModel.Entities["APP_Timesheet"].Relations["APP_Invoice"].BackReferenceInvariantFriendlyName = "Time Sheet Entries";
					}
					if (writableModel.Entities["APP_Timesheet"].Relations["APP_JourneyMeansOfTransport"].BackReferenceInvariantFriendlyName == "Timesheets")
					{
						writableModel.Entities["APP_Timesheet"].Relations["APP_JourneyMeansOfTransport"].BackReferenceInvariantFriendlyName = "Time Sheet Entries";
					}
					if (writableModel.Entities["APP_Timesheet"].Relations["APP_Project"].BackReferenceInvariantFriendlyName == "Timesheets")
					{
						writableModel.Entities["APP_Timesheet"].Relations["APP_Project"].BackReferenceInvariantFriendlyName = "Time Sheet Entries";
					}
					if (writableModel.Entities["APP_Timesheet"].Relations["APP_Task"].BackReferenceInvariantFriendlyName == "Timesheets")
					{
						writableModel.Entities["APP_Timesheet"].Relations["APP_Task"].BackReferenceInvariantFriendlyName = "Time Sheet Entries";
					}
					if (writableModel.Entities["APP_Timesheet"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName == "Timesheets")
					{
						writableModel.Entities["APP_Timesheet"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName = "Time Sheet Entries";
					}
					// This relation's old text is spelled "Time Sheets" with a space, unlike the
					// five above, yet it gets the same result.
					if (writableModel.Entities["APP_Timesheet"].Relations["APP_WorkingTimeWeight"].BackReferenceInvariantFriendlyName == "Time Sheets")
					{
						writableModel.Entities["APP_Timesheet"].Relations["APP_WorkingTimeWeight"].BackReferenceInvariantFriendlyName = "Time Sheet Entries";
					}
					// Only the capital letter changes here and in the next check, so both depend
					// on the case-sensitive comparison.
					if (writableModel.Entities["APP_UserDetailRole"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName == "Assigned roles")
					{
						writableModel.Entities["APP_UserDetailRole"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName = "Assigned Roles";
					}
					if (writableModel.Entities["APP_UserDetailRole"].Relations["APP_UserRole"].BackReferenceInvariantFriendlyName == "Assigned users")
					{
						writableModel.Entities["APP_UserDetailRole"].Relations["APP_UserRole"].BackReferenceInvariantFriendlyName = "Assigned Users";
					}
					// Both user detail relations go from "Userdetails" to "Users".
					if (writableModel.Entities["APP_UserDetail"].Relations["APP_Department"].BackReferenceInvariantFriendlyName == "Userdetails")
					{
						writableModel.Entities["APP_UserDetail"].Relations["APP_Department"].BackReferenceInvariantFriendlyName = "Users";
					}
					if (writableModel.Entities["APP_UserDetail"].Relations["APP_UserAccount"].BackReferenceInvariantFriendlyName == "Userdetails")
					{
						writableModel.Entities["APP_UserDetail"].Relations["APP_UserAccount"].BackReferenceInvariantFriendlyName = "Users";
					}
					break;
				// Many old values in this branch are English texts (import definition, log and
				// task state names) in a German model; they are replaced with German wording.
				case "de":
					// This check and two more below drop the trailing "[€]" unit from the name.
					if (writableModel.Entities["APP_Project"].Properties["APP_Budget"].InvariantFriendlyName == "Projektbudget [€]")
					{
						writableModel.Entities["APP_Project"].Properties["APP_Budget"].InvariantFriendlyName = "Projektbudget";
					}
					// The old text here contains "\n" alone, unlike the "\r\n" in the next check,
					// and each must match its own form exactly.
					if (writableModel.Entities["APP_Project"].Properties["APP_ExternalProjectCode"].InvariantFriendlyName == "Externer Projektcode\n(z.B. Projektmanagementsoftware)")
					{
						writableModel.Entities["APP_Project"].Properties["APP_ExternalProjectCode"].InvariantFriendlyName = "Externer Projektcode";
					}
					if (writableModel.Entities["APP_Project"].Properties["APP_HourlyRate"].InvariantFriendlyName == "Vereinbarter Stundensatz\r\n(wenn abweichend vom Kundenstandard)")
					{
						writableModel.Entities["APP_Project"].Properties["APP_HourlyRate"].InvariantFriendlyName = "Abweichender Stundensatz";
					}
					if (writableModel.Entities["APP_Task"].Properties["APP_Budget"].InvariantFriendlyName == "Budget [€]")
					{
						writableModel.Entities["APP_Task"].Properties["APP_Budget"].InvariantFriendlyName = "Budget";
					}
					if (writableModel.Entities["APP_UserDetail"].Properties["APP_HourlyRate"].InvariantFriendlyName == "Kalk. Stundensatz [€]")
					{
						writableModel.Entities["APP_UserDetail"].Properties["APP_HourlyRate"].InvariantFriendlyName = "Kalk. Stundensatz";
					}
					if (writableModel.NamedSetDefinitions["APP_CurrentUserRoles"].InvariantFriendlyName == "CurrentUserRoles")
					{
						writableModel.NamedSetDefinitions["APP_CurrentUserRoles"].InvariantFriendlyName = "Meine Rollen";
					}
					if (writableModel.Entities["APP_CreateInvoiceParameter"].InvariantFriendlyName == "CreateInvoiceParameter")
					{
						writableModel.Entities["APP_CreateInvoiceParameter"].InvariantFriendlyName = "Rechnung erstellen";
					}
					// Changes the plural "Kulturen" to the singular "Kultur".
					if (writableModel.Entities["APP_CultureInfo"].InvariantFriendlyName == "Kulturen")
					{
						writableModel.Entities["APP_CultureInfo"].InvariantFriendlyName = "Kultur";
					}
					if (writableModel.Entities["APP_ImportDefinition"].InvariantFriendlyName == "Import Definition")
					{
						writableModel.Entities["APP_ImportDefinition"].InvariantFriendlyName = "Importdefinition";
					}
					if (writableModel.Entities["APP_ImportLog"].Properties["APP_ImportDateTime"].InvariantFriendlyName == "Timestamp")
					{
						writableModel.Entities["APP_ImportLog"].Properties["APP_ImportDateTime"].InvariantFriendlyName = "Importzeitpunkt";
					}
					if (writableModel.Entities["APP_ImportLog"].Properties["APP_ReportFile"].InvariantFriendlyName == "Report File")
					{
						writableModel.Entities["APP_ImportLog"].Properties["APP_ReportFile"].InvariantFriendlyName = "Berichtsdatei";
					}
					if (writableModel.Entities["APP_ImportLog"].Relations["APP_Definition"].BackReferenceInvariantFriendlyName == "Import Logs")
					{
						writableModel.Entities["APP_ImportLog"].Relations["APP_Definition"].BackReferenceInvariantFriendlyName = "Importprotokolle";
					}
					if (writableModel.Entities["APP_ImportLog"].Relations["APP_Definition"].InvariantFriendlyName == "Import Definition")
					{
						writableModel.Entities["APP_ImportLog"].Relations["APP_Definition"].InvariantFriendlyName = "Importdefinition";
					}
					if (writableModel.Entities["APP_ImportLog"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName == "Import Logs")
					{
						writableModel.Entities["APP_ImportLog"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName = "Importprotokolle";
					}
					if (writableModel.Entities["APP_ImportLog"].InvariantFriendlyName == "Import Log")
					{
						writableModel.Entities["APP_ImportLog"].InvariantFriendlyName = "Importprotokoll";
					}
					if (writableModel.Entities["APP_ImportTaskState"].InvariantFriendlyName == "Import Tasks")
					{
						writableModel.Entities["APP_ImportTaskState"].InvariantFriendlyName = "Importtask";
					}
					if (writableModel.Entities["APP_ImportTaskState"].Properties["APP_BeginTime"].InvariantFriendlyName == "Begin Time")
					{
						writableModel.Entities["APP_ImportTaskState"].Properties["APP_BeginTime"].InvariantFriendlyName = "Beginnzeit";
					}
					if (writableModel.Entities["APP_ImportTaskState"].Properties["APP_CurrentRow"].InvariantFriendlyName == "Current Row")
					{
						writableModel.Entities["APP_ImportTaskState"].Properties["APP_CurrentRow"].InvariantFriendlyName = "Aktuelle Zeile";
					}
					if (writableModel.Entities["APP_ImportTaskState"].Properties["APP_CurrentWorksheet"].InvariantFriendlyName == "Current Worksheet")
					{
						writableModel.Entities["APP_ImportTaskState"].Properties["APP_CurrentWorksheet"].InvariantFriendlyName = "Aktuelles Arbeitsblatt";
					}
					if (writableModel.Entities["APP_ImportTaskState"].Properties["APP_EndTime"].InvariantFriendlyName == "End Time")
					{
						writableModel.Entities["APP_ImportTaskState"].Properties["APP_EndTime"].InvariantFriendlyName = "Endzeit";
					}
					// The old values here and for the report data are raw names without spaces,
					// replaced with German labels.
					if (writableModel.Entities["APP_ImportTaskState"].Properties["APP_ImportResult"].InvariantFriendlyName == "ImportResult")
					{
						writableModel.Entities["APP_ImportTaskState"].Properties["APP_ImportResult"].InvariantFriendlyName = "Ergebnis";
					}
					if (writableModel.Entities["APP_ImportTaskState"].Properties["APP_MaxWorksheetRows"].InvariantFriendlyName == "Max Worksheet Rows")
					{
						writableModel.Entities["APP_ImportTaskState"].Properties["APP_MaxWorksheetRows"].InvariantFriendlyName = "Maximale Anzahl der Zeilen";
					}
					if (writableModel.Entities["APP_ImportTaskState"].Properties["APP_ReportData"].InvariantFriendlyName == "ReportData")
					{
						writableModel.Entities["APP_ImportTaskState"].Properties["APP_ReportData"].InvariantFriendlyName = "Bericht";
					}
					// Renames the user-role assignment entity so it no longer shares the plain
					// name "Benutzerrolle".
					if (writableModel.Entities["APP_UserDetailRole"].InvariantFriendlyName == "Benutzerrolle")
					{
						writableModel.Entities["APP_UserDetailRole"].InvariantFriendlyName = "Benutzerrollenzuordnung";
					}
					// Five entities have a user relation named "Mitarbeiter", and all become
					// "Benutzer".
					if (writableModel.Entities["APP_OvertimeCorrection"].Relations["APP_UserDetail"].InvariantFriendlyName == "Mitarbeiter")
					{
						writableModel.Entities["APP_OvertimeCorrection"].Relations["APP_UserDetail"].InvariantFriendlyName = "Benutzer";
					}
					if (writableModel.Entities["APP_SickLeave"].Relations["APP_UserDetail"].InvariantFriendlyName == "Mitarbeiter")
					{
						writableModel.Entities["APP_SickLeave"].Relations["APP_UserDetail"].InvariantFriendlyName = "Benutzer";
					}
					if (writableModel.Entities["APP_Vacation"].Relations["APP_UserDetail"].InvariantFriendlyName == "Mitarbeiter")
					{
						writableModel.Entities["APP_Vacation"].Relations["APP_UserDetail"].InvariantFriendlyName = "Benutzer";
					}
					if (writableModel.Entities["APP_VacationEntitlement"].Relations["APP_UserDetail"].InvariantFriendlyName == "Mitarbeiter")
					{
						writableModel.Entities["APP_VacationEntitlement"].Relations["APP_UserDetail"].InvariantFriendlyName = "Benutzer";
					}
					if (writableModel.Entities["APP_WeeklyHoursOfWork"].Relations["APP_UserDetail"].InvariantFriendlyName == "Mitarbeiter")
					{
						writableModel.Entities["APP_WeeklyHoursOfWork"].Relations["APP_UserDetail"].InvariantFriendlyName = "Benutzer";
					}
					// "Task" becomes "Tätigkeit" in this and the next property name.
					if (writableModel.Entities["APP_Timesheet"].Properties["APP_HourlyRateProjectOrTask"].InvariantFriendlyName == "Stundensatz aus Projekt oder Task")
					{
						writableModel.Entities["APP_Timesheet"].Properties["APP_HourlyRateProjectOrTask"].InvariantFriendlyName = "Stundensatz aus Projekt oder Tätigkeit";
					}
					if (writableModel.Entities["APP_Timesheet"].Properties["APP_ProjectOrTaskIsBillable"].InvariantFriendlyName == "Projekt oder Task ist verrechenbar")
					{
						writableModel.Entities["APP_Timesheet"].Properties["APP_ProjectOrTaskIsBillable"].InvariantFriendlyName = "Projekt oder Tätigkeit ist verrechenbar";
					}
					// The entity and its back-reference from the user detail are renamed together,
					// singular and plural.
					if (writableModel.Entities["APP_TimesheetTemplate"].InvariantFriendlyName == "Zeitbuchungsmuster")
					{
						writableModel.Entities["APP_TimesheetTemplate"].InvariantFriendlyName = "Musterbuchung";
					}
					if (writableModel.Entities["APP_TimesheetTemplate"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName == "Zeitbuchungsmuster")
					{
						writableModel.Entities["APP_TimesheetTemplate"].Relations["APP_UserDetail"].BackReferenceInvariantFriendlyName = "Musterbuchungen";
					}
					// Mirrors the English branch, making the begin and end labels specific to
					// from-to bookings.
					if (writableModel.Entities["APP_Timesheet"].Properties["APP_BeginTimeActual"].InvariantFriendlyName == "Beginnzeit")
					{
						writableModel.Entities["APP_Timesheet"].Properties["APP_BeginTimeActual"].InvariantFriendlyName = "Beginnzeit für Von-Bis Buchungen";
					}
					if (writableModel.Entities["APP_Timesheet"].Properties["APP_EndTimeActual"].InvariantFriendlyName == "Endzeit")
					{
						writableModel.Entities["APP_Timesheet"].Properties["APP_EndTimeActual"].InvariantFriendlyName = "Endzeit für Von-Bis Buchungen";
					}
					// Both list views end with the same message, although their old messages
					// differ.
					if (writableModel.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].Message == "Benutzer hat keine Leseberechtigung für Rollenzuordnungsliste.")
					{
						writableModel.EntityViews["APP_DefaultUserDetailRoleList"].Permissions["APP_ReadPermission"].Message = "Sie haben keine Leseberechtigung für diese Liste.";
					}
					if (writableModel.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].Message == "Benutzer hat keine Leseberechtigung für Rollenliste.")
					{
						writableModel.EntityViews["APP_DefaultUserRoleList"].Permissions["APP_ReadPermission"].Message = "Sie haben keine Leseberechtigung für diese Liste.";
					}
					// The only check on a model-level permission rather than on an entity or an
					// entity view; its replacement is the English text.
					if (writableModel.Permissions["APP_AdminPermission"].Message == "Benutzer benötigt Administratorrechte.")
					{
						writableModel.Permissions["APP_AdminPermission"].Message = "User needs administrator rights.";
					}
					break;
			}
		}
	}
}
