/*
 * Builds and refreshes the program's entity views, the named list and form definitions held in a
 * Model. GetDefinition resolves a view's markup by name: it first tries a lookup tied to this
 * class's type and, if that fails, falls back to a lookup with no type. Every method here that
 * sets markup gets it through GetDefinition. UpdateDefinition and UpdateAllChanged overwrite
 * markup on views already in the model. Each Create method adds one named view only when the model
 * lacks it, and CreateEntityViewsThatDoNotExist runs all of them together with shared creators
 * from UI.Common, so a rerun fills only the gaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Common;

namespace DaldaVia.Programmability.DataModel.EntityViews
{
	/// <summary>
	/// Static and without fields, so every method works only on the Model it is given and on
	/// lookups through the UI.Common class of the same name.
	/// </summary>
	public static class EntityViewDefinitions
	{
		#region GetDefinition
		
		/// <summary>
		/// Returns markup by calling the UI.Common lookup twice at most: first with
		/// typeof(EntityViewDefinitions) and, only if that returns false, again with a null type.
		/// The second call's boolean result is ignored, so whatever it writes to the out parameter
		/// is returned, even when neither lookup reports success.
		/// </summary>
		public static string GetDefinition(string entityViewName)
		{
			// The null start value never reaches the return statement, because each called lookup
			// must assign its out parameter before it returns.
			string definition = null;
			// Check if a form override exists in the program assembly
			if (!UI.Common.DataModel.EntityViews.EntityViewDefinitions.GetDefinition(entityViewName, out definition, typeof(EntityViewDefinitions)))
			{
				// If not, get the default form
				UI.Common.DataModel.EntityViews.EntityViewDefinitions.GetDefinition(entityViewName, out definition, null);
			}

			return definition;
		}

		#endregion

		#region UpdateDefinition

		/// <summary>
		/// Replaces a view's markup unconditionally, without the comparison or the Ownership.ApplicationSpecific
		/// filter that UpdateAllChanged applies, so it also overwrites views with other ownership.
		/// The view name must already exist in model.EntityViews.
		/// </summary>
		public static void UpdateDefinition(Model model, string entityViewName)
		{
			// Goes through GetDefinition, so a definition tied to this program's type wins over
			// the one found with a null type, exactly as in the Create methods.
			var definition = GetDefinition(entityViewName);
			// Assigns even when the new markup equals the current one. There is no change check,
			// no logging and no try/catch here, unlike UpdateAllChanged, so a failure propagates
			// to the caller.
			model.EntityViews[entityViewName].ConfigurationMarkup = definition;
		}

		#endregion

		#region UpdateAllChanged
		/// <summary>
		/// Rewrites the stored markup of each application-specific view whose markup differs from
		/// what GetDefinition now returns, logging every change. It only edits views already in the
		/// model and never adds or removes one, so missing views need the Create methods or
		/// CreateEntityViewsThatDoNotExist.
		/// </summary>
		public static void UpdateAllChanged(Model model)
		{
			// Only views with Ownership.ApplicationSpecific are refreshed, so views with any other ownership keep
			// their markup even if it differs from the shipped definition.
			foreach (var entityView in model.EntityViews.Where(x => x.Ownership == Ownership.ApplicationSpecific))
			{
				// The try sits inside the loop. If resolving or assigning one view's markup
				// throws, that view is logged as an error and the loop moves on, so one bad
				// definition does not stop the rest of the refresh.
				try
				{
					// Resolved the same way as everywhere else in this class: the lookup tied to
					// this program's type first, the untyped lookup second.
					var configurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);

					// C# string inequality is an ordinal comparison, so markup that differs only
					// in whitespace or letter case still counts as changed and is rewritten. Equal
					// markup leaves the view untouched and produces no log entry.
					if (entityView.ConfigurationMarkup != configurationMarkup)
					{
						// Logged before the assignment, so if setting ConfigurationMarkup then
						// throws, the log shows both this information entry and the error entry
						// from the catch for the same view.
						DaldaVia.Common.Logger.Write(LogLevel.Information, "Updating entity view: {0}", entityView.Name);
						entityView.ConfigurationMarkup = configurationMarkup;
					}
				}
				catch (Exception exception)
				{
					// Records only the exception message, not its stack trace. If the failure came
					// from GetDefinition, the view keeps its previous markup because the
					// assignment was never reached.
					Logger.Write(LogLevel.Error, "Failed to updated entityview '{0}': {1}", entityView.Name, exception.Message);
				}
			}

		}
		#endregion

		#region CreateProgramOnlyViews

		#region BudgetaryControlOfProjectsList

		/// <summary>
		/// Adds the list APP_BudgetaryControlOfProjectsList over APP_Project when no view of that
		/// name exists. The name literal appears three times: in the Contains check, as Name and as
		/// the GetDefinition key. If the checked name ever differed from Name, each call would add
		/// another view. The entity lookup is unguarded, so APP_Project must be in
		/// targetModel.Entities.
		/// </summary>
		public static void CreateBudgetaryControlOfProjectsList(Model targetModel)
		{
			// Existence is judged by view name only, so an existing view keeps its markup, type
			// and target entity. Refreshing its markup is left to UpdateDefinition or
			// UpdateAllChanged.
			if (!targetModel.EntityViews.Contains("APP_BudgetaryControlOfProjectsList")) {
			    // Ownership is not set in this initializer, so whether UpdateAllChanged later
			    // refreshes this view depends on the EntityView default for that property.
			    var budgetaryControlOfProjectsListEntityView = new EntityView { Name = "APP_BudgetaryControlOfProjectsList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Project"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_BudgetaryControlOfProjectsList") };
			    targetModel.EntityViews.Add( budgetaryControlOfProjectsListEntityView );
            }
		}

		#endregion

		#region BudgetaryControlOfTasksList

		/// <summary>
		/// Creates APP_BudgetaryControlOfTasksList with APP_Project as its target entity, not
		/// APP_Task, the same target as the projects list above. The two are told apart only by
		/// name and by their definition key.
		/// </summary>
		public static void CreateBudgetaryControlOfTasksList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_BudgetaryControlOfTasksList")) {
			    var budgetaryControlOfTasksListEntityView = new EntityView { Name = "APP_BudgetaryControlOfTasksList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Project"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_BudgetaryControlOfTasksList") };
			    targetModel.EntityViews.Add( budgetaryControlOfTasksListEntityView );
            }
		}

		#endregion

		#region CompensatoryTimeForm

		/// <summary>
		/// Adds the form only when the view is missing and the model also defines
		/// APP_CompensatoryTime. With that entity absent it does nothing, unlike most creators
		/// here, which index the entity without checking.
		/// </summary>
		public static void CreateCompensatoryTimeForm(Model targetModel)
		{
			// && stops at the first false operand, so the entity check runs only when the view is
			// missing. The indexer on the next line is reached only when both checks pass.
			if ((!targetModel.EntityViews.Contains("APP_CompensatoryTimeForm")) && (targetModel.Entities.Contains("APP_CompensatoryTime"))) {
			    var compensatoryTimeFormEntityView = new EntityView { Name = "APP_CompensatoryTimeForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_CompensatoryTime"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_CompensatoryTimeForm") };
			    targetModel.EntityViews.Add( compensatoryTimeFormEntityView );
            }
		}

		#endregion

		#region CountryForm

		/// <summary>
		/// Adds the country form over APP_Country. Its list counterpart is
		/// CreateDefaultCountryList, and neither checks that APP_Country exists before indexing it.
		/// </summary>
		public static void CreateCountryForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_CountryForm")) {
			    // The type string chooses between a form and a list; forms use
			    // "DaldaVia.Data.DataModel.View.Form" and lists use
			    // "DaldaVia.Data.DataModel.View.List".
			    var countryFormEntityView = new EntityView { Name = "APP_CountryForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Country"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_CountryForm") };
			    targetModel.EntityViews.Add( countryFormEntityView );
            }
		}

		#endregion
		
		#region CreateInvoiceParameterForm

		/// <summary>
		/// Adds APP_CreateInvoiceParameterForm over APP_CreateInvoiceParameter. Like the other
		/// unguarded creators, it needs that entity present before it is called.
		/// </summary>
		public static void CreateCreateInvoiceParameterForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_CreateInvoiceParameterForm")) {
			    var createInvoiceParameterFormEntityView = new EntityView { Name = "APP_CreateInvoiceParameterForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_CreateInvoiceParameter"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_CreateInvoiceParameterForm") };
			    targetModel.EntityViews.Add( createInvoiceParameterFormEntityView );
            }
		}

		#endregion

		#region CustomerForm

		/// <summary>
		/// Adds the customer form over APP_Customer. Three views here share that entity: this form,
		/// the default customer list and the customer relation list.
		/// </summary>
		public static void CreateCustomerForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_CustomerForm")) {
			    var customerFormEntityView = new EntityView { Name = "APP_CustomerForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Customer"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_CustomerForm") };
			    targetModel.EntityViews.Add( customerFormEntityView );
            }
		}

		#endregion
		
		#region DefaultCompensatoryTimeList

		/// <summary>
		/// Guarded by the same APP_CompensatoryTime check as CreateCompensatoryTimeForm, so with
		/// that entity absent both compensatory-time views are skipped together.
		/// </summary>
		public static void CreateDefaultCompensatoryTimeList(Model targetModel)
		{
			if ((!targetModel.EntityViews.Contains("APP_DefaultCompensatoryTimeList")) && (targetModel.Entities.Contains("APP_CompensatoryTime"))) {
			    var defaultCompensatoryTimeListEntityView = new EntityView { Name = "APP_DefaultCompensatoryTimeList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_CompensatoryTime"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultCompensatoryTimeList") };
			    targetModel.EntityViews.Add( defaultCompensatoryTimeListEntityView );
            }
		}

		#endregion

		#region DefaultCountryList

		/// <summary>
		/// Adds the default list over APP_Country when missing, using the list type string rather
		/// than the form one.
		/// </summary>
		public static void CreateDefaultCountryList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultCountryList")) {
			    var defaultCountryListEntityView = new EntityView { Name = "APP_DefaultCountryList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Country"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultCountryList") };
			    targetModel.EntityViews.Add( defaultCountryListEntityView );
            }
		}

		#endregion
		
		#region DefaultCustomerList

		/// <summary>
		/// Adds the default customer list over APP_Customer, the first of two lists on that entity.
		/// </summary>
		public static void CreateDefaultCustomerList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultCustomerList")) {
			    var defaultCustomerListEntityView = new EntityView { Name = "APP_DefaultCustomerList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Customer"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultCustomerList") };
			    targetModel.EntityViews.Add( defaultCustomerListEntityView );
            }
		}

		#endregion
		
		#region DefaultCustomerRelationList

		/// <summary>
		/// A second list on APP_Customer. It is told apart from the default customer list only by
		/// name and definition key, so renaming either one means changing all three literals in
		/// that method.
		/// </summary>
		public static void CreateDefaultCustomerRelationList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultCustomerRelationList")) {
			    var defaultCustomerRelationListEntityView = new EntityView { Name = "APP_DefaultCustomerRelationList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Customer"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultCustomerRelationList") };
			    targetModel.EntityViews.Add( defaultCustomerRelationListEntityView );
            }
		}

		#endregion
		
		#region DefaultDepartmentList

		/// <summary>
		/// Adds the default department list over APP_Department, pairing with CreateDepartmentForm.
		/// </summary>
		public static void CreateDefaultDepartmentList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultDepartmentList")) {
			    var defaultDepartmentListEntityView = new EntityView { Name = "APP_DefaultDepartmentList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Department"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultDepartmentList") };
			    targetModel.EntityViews.Add( defaultDepartmentListEntityView );
            }
		}

		#endregion
		
		#region DefaultGlobalSettingsList

		/// <summary>
		/// Adds the default list over APP_GlobalSettings, pairing with CreateGlobalSettingsForm.
		/// </summary>
		public static void CreateDefaultGlobalSettingsList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultGlobalSettingsList")) {
			    var defaultGlobalSettingsListEntityView = new EntityView { Name = "APP_DefaultGlobalSettingsList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_GlobalSettings"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultGlobalSettingsList") };
			    targetModel.EntityViews.Add( defaultGlobalSettingsListEntityView );
            }
		}

		#endregion
		
		#region DefaultInvoiceList

		/// <summary>
		/// Adds the default invoice list over APP_Invoice, pairing with CreateInvoiceForm.
		/// </summary>
		public static void CreateDefaultInvoiceList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultInvoiceList")) {
			    var defaultInvoiceListEntityView = new EntityView { Name = "APP_DefaultInvoiceList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Invoice"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultInvoiceList") };
			    targetModel.EntityViews.Add( defaultInvoiceListEntityView );
            }
		}

		#endregion
		
		#region DefaultLegalHolidayCalendarList

		/// <summary>
		/// Adds the list over APP_LegalHolidayCalendar. It is a separate entity from
		/// APP_LegalHoliday, which gets its own list below.
		/// </summary>
		public static void CreateDefaultLegalHolidayCalendarList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultLegalHolidayCalendarList")) {
			    var defaultLegalHolidayCalendarListEntityView = new EntityView { Name = "APP_DefaultLegalHolidayCalendarList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_LegalHolidayCalendar"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultLegalHolidayCalendarList") };
			    targetModel.EntityViews.Add( defaultLegalHolidayCalendarListEntityView );
            }
		}

		#endregion
		
		#region DefaultLegalHolidayList

		/// <summary>
		/// Adds the list over APP_LegalHoliday, pairing with CreateLegalHolidayForm.
		/// </summary>
		public static void CreateDefaultLegalHolidayList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultLegalHolidayList")) {
			    var defaultLegalHolidayListEntityView = new EntityView { Name = "APP_DefaultLegalHolidayList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_LegalHoliday"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultLegalHolidayList") };
			    targetModel.EntityViews.Add( defaultLegalHolidayListEntityView );
            }
		}

		#endregion
		
		#region DefaultMeansOfTransportList

		/// <summary>
		/// Adds the default list over APP_MeansOfTransport, pairing with
		/// CreateMeansOfTransportForm.
		/// </summary>
		public static void CreateDefaultMeansOfTransportList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultMeansOfTransportList")) {
			    var defaultMeansOfTransportListEntityView = new EntityView { Name = "APP_DefaultMeansOfTransportList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_MeansOfTransport"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultMeansOfTransportList") };
			    targetModel.EntityViews.Add( defaultMeansOfTransportListEntityView );
            }
		}

		#endregion
		
		#region DefaultOvertimeCorrectionList

		/// <summary>
		/// Adds the default list over APP_OvertimeCorrection, pairing with
		/// CreateOvertimeCorrectionForm.
		/// </summary>
		public static void CreateDefaultOvertimeCorrectionList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultOvertimeCorrectionList")) {
			    var defaultOvertimeCorrectionListEntityView = new EntityView { Name = "APP_DefaultOvertimeCorrectionList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_OvertimeCorrection"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultOvertimeCorrectionList") };
			    targetModel.EntityViews.Add( defaultOvertimeCorrectionListEntityView );
            }
		}

		#endregion
		
		#region DefaultProjectList

		/// <summary>
		/// Adds the default project list over APP_Project. That entity also backs both budgetary
		/// control lists, the project relation list and the project form.
		/// </summary>
		public static void CreateDefaultProjectList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultProjectList")) {
			    var defaultProjectListEntityView = new EntityView { Name = "APP_DefaultProjectList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Project"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultProjectList") };
			    targetModel.EntityViews.Add( defaultProjectListEntityView );
            }
		}

		#endregion
		
		#region DefaultProjectRelationList

		/// <summary>
		/// Second default list over APP_Project, separate from APP_DefaultProjectList only by name
		/// and definition key.
		/// </summary>
		public static void CreateDefaultProjectRelationList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultProjectRelationList")) {
			    var defaultProjectRelationListEntityView = new EntityView { Name = "APP_DefaultProjectRelationList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Project"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultProjectRelationList") };
			    targetModel.EntityViews.Add( defaultProjectRelationListEntityView );
            }
		}

		#endregion
		
		#region DefaultSickLeaveList

		/// <summary>
		/// Adds the default list over APP_SickLeave, pairing with CreateSickLeaveForm.
		/// </summary>
		public static void CreateDefaultSickLeaveList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultSickLeaveList")) {
			    var defaultSickLeaveListEntityView = new EntityView { Name = "APP_DefaultSickLeaveList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_SickLeave"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultSickLeaveList") };
			    targetModel.EntityViews.Add( defaultSickLeaveListEntityView );
            }
		}

		#endregion

		#region DefaultTaskList

		/// <summary>
		/// Adds the default task list over APP_Task, which also backs the task relation list and
		/// the task form.
		/// </summary>
		public static void CreateDefaultTaskList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultTaskList")) {
			    var defaultTaskListEntityView = new EntityView { Name = "APP_DefaultTaskList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Task"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultTaskList") };
			    targetModel.EntityViews.Add( defaultTaskListEntityView );
            }
		}

		#endregion
		
		#region DefaultTaskRelationList

		/// <summary>
		/// Second list over APP_Task, distinct from APP_DefaultTaskList only by name and definition
		/// key.
		/// </summary>
		public static void CreateDefaultTaskRelationList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultTaskRelationList")) {
			    var defaultTaskRelationListEntityView = new EntityView { Name = "APP_DefaultTaskRelationList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Task"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultTaskRelationList") };
			    targetModel.EntityViews.Add( defaultTaskRelationListEntityView );
            }
		}

		#endregion
		
		#region DefaultTemplateQueryList

		/// <summary>
		/// Adds the default list over APP_TemplateQuery, pairing with CreateTemplateQueryForm.
		/// </summary>
		public static void CreateDefaultTemplateQueryList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultTemplateQueryList")) {
			    var defaultTemplateQueryListEntityView = new EntityView { Name = "APP_DefaultTemplateQueryList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_TemplateQuery"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultTemplateQueryList") };
			    targetModel.EntityViews.Add( defaultTemplateQueryListEntityView );
            }
		}

		#endregion
		
		#region DefaultTimesheetList

		/// <summary>
		/// Adds the default list over APP_Timesheet. Several other views target that entity as
		/// well: the unbilled, time report and working time violation lists, plus two forms.
		/// </summary>
		public static void CreateDefaultTimesheetList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultTimesheetList")) {
			    var defaultTimesheetListEntityView = new EntityView { Name = "APP_DefaultTimesheetList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Timesheet"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultTimesheetList") };
			    targetModel.EntityViews.Add( defaultTimesheetListEntityView );
            }
		}

		#endregion
		
		#region DefaultTimesheetTemplateList

		/// <summary>
		/// Adds the default list over APP_TimesheetTemplate, a separate entity from APP_Timesheet.
		/// </summary>
		public static void CreateDefaultTimesheetTemplateList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultTimesheetTemplateList")) {
			    var defaultTimesheetTemplateListEntityView = new EntityView { Name = "APP_DefaultTimesheetTemplateList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_TimesheetTemplate"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultTimesheetTemplateList") };
			    targetModel.EntityViews.Add( defaultTimesheetTemplateListEntityView );
            }
		}

		#endregion
		
		#region DefaultUserDetailList

		/// <summary>
		/// Adds the default list over APP_UserDetail. That entity backs the most views in this
		/// class, including the per-effective-date, status and hours comparison lists.
		/// </summary>
		public static void CreateDefaultUserDetailList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultUserDetailList")) {
			    var defaultUserDetailListEntityView = new EntityView { Name = "APP_DefaultUserDetailList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_UserDetail"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultUserDetailList") };
			    targetModel.EntityViews.Add( defaultUserDetailListEntityView );
            }
		}

		#endregion
		
		#region DefaultUserDetailRelationList

		/// <summary>
		/// Second default list over APP_UserDetail, distinct from APP_DefaultUserDetailList only by
		/// name and definition key.
		/// </summary>
		public static void CreateDefaultUserDetailRelationList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultUserDetailRelationList")) {
			    var defaultUserDetailRelationListEntityView = new EntityView { Name = "APP_DefaultUserDetailRelationList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_UserDetail"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultUserDetailRelationList") };
			    targetModel.EntityViews.Add( defaultUserDetailRelationListEntityView );
            }
		}

		#endregion
		
		#region DefaultVacationEntitlementList

		/// <summary>
		/// Adds the default list over APP_VacationEntitlement, pairing with
		/// CreateVacationEntitlementForm.
		/// </summary>
		public static void CreateDefaultVacationEntitlementList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultVacationEntitlementList")) {
			    var defaultVacationEntitlementListEntityView = new EntityView { Name = "APP_DefaultVacationEntitlementList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_VacationEntitlement"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultVacationEntitlementList") };
			    targetModel.EntityViews.Add( defaultVacationEntitlementListEntityView );
            }
		}

		#endregion
		
		#region DefaultVacationList

		/// <summary>
		/// Adds the default list over APP_Vacation, pairing with CreateVacationForm.
		/// </summary>
		public static void CreateDefaultVacationList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultVacationList")) {
			    var defaultVacationListEntityView = new EntityView { Name = "APP_DefaultVacationList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Vacation"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultVacationList") };
			    targetModel.EntityViews.Add( defaultVacationListEntityView );
            }
		}

		#endregion
		
		#region DefaultWeeklyHoursOfWorkList

		/// <summary>
		/// Adds the default list over APP_WeeklyHoursOfWork, pairing with
		/// CreateWeeklyHoursOfWorkForm.
		/// </summary>
		public static void CreateDefaultWeeklyHoursOfWorkList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultWeeklyHoursOfWorkList")) {
			    var defaultWeeklyHoursOfWorkListEntityView = new EntityView { Name = "APP_DefaultWeeklyHoursOfWorkList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_WeeklyHoursOfWork"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultWeeklyHoursOfWorkList") };
			    targetModel.EntityViews.Add( defaultWeeklyHoursOfWorkListEntityView );
            }
		}

		#endregion
		
		#region DefaultWorkingTimeWeightList

		/// <summary>
		/// Adds the default list over APP_WorkingTimeWeight, pairing with
		/// CreateWorkingTimeWeightForm.
		/// </summary>
		public static void CreateDefaultWorkingTimeWeightList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultWorkingTimeWeightList")) {
			    var defaultWorkingTimeWeightListEntityView = new EntityView { Name = "APP_DefaultWorkingTimeWeightList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_WorkingTimeWeight"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultWorkingTimeWeightList") };
			    targetModel.EntityViews.Add( defaultWorkingTimeWeightListEntityView );
            }
		}

		#endregion
		
		#region DepartmentForm

		/// <summary>
		/// Adds the department form over APP_Department, the form counterpart to
		/// APP_DefaultDepartmentList.
		/// </summary>
		public static void CreateDepartmentForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DepartmentForm")) {
			    var departmentFormEntityView = new EntityView { Name = "APP_DepartmentForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Department"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DepartmentForm") };
			    targetModel.EntityViews.Add( departmentFormEntityView );
            }
		}

		#endregion
		
		#region GlobalSettingsForm

		/// <summary>
		/// Adds the form over APP_GlobalSettings, using the form type string.
		/// </summary>
		public static void CreateGlobalSettingsForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_GlobalSettingsForm")) {
			    var globalSettingsFormEntityView = new EntityView { Name = "APP_GlobalSettingsForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_GlobalSettings"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_GlobalSettingsForm") };
			    targetModel.EntityViews.Add( globalSettingsFormEntityView );
            }
		}

		#endregion
		
		
		
		#region InvoiceForm

		/// <summary>
		/// Adds the invoice form over APP_Invoice. This is a different entity from
		/// APP_CreateInvoiceParameter, whose form is created separately.
		/// </summary>
		public static void CreateInvoiceForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_InvoiceForm")) {
			    var invoiceFormEntityView = new EntityView { Name = "APP_InvoiceForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Invoice"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_InvoiceForm") };
			    targetModel.EntityViews.Add( invoiceFormEntityView );
            }
		}

		#endregion

		#region LegalHolidayCalendarForm

		/// <summary>
		/// Adds the form over APP_LegalHolidayCalendar, the counterpart to its default list.
		/// </summary>
		public static void CreateLegalHolidayCalendarForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_LegalHolidayCalendarForm")) {
			    var legalHolidayCalendarFormEntityView = new EntityView { Name = "APP_LegalHolidayCalendarForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_LegalHolidayCalendar"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_LegalHolidayCalendarForm") };
			    targetModel.EntityViews.Add( legalHolidayCalendarFormEntityView );
            }
		}

		#endregion
		
		#region LegalHolidayForm

		/// <summary>
		/// Adds the form over APP_LegalHoliday, the counterpart to its default list.
		/// </summary>
		public static void CreateLegalHolidayForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_LegalHolidayForm")) {
			    var legalHolidayFormEntityView = new EntityView { Name = "APP_LegalHolidayForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_LegalHoliday"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_LegalHolidayForm") };
			    targetModel.EntityViews.Add( legalHolidayFormEntityView );
            }
		}

		#endregion
		
		#region MeansOfTransportForm

		/// <summary>
		/// Adds the form over APP_MeansOfTransport, the counterpart to its default list.
		/// </summary>
		public static void CreateMeansOfTransportForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_MeansOfTransportForm")) {
			    var meansOfTransportFormEntityView = new EntityView { Name = "APP_MeansOfTransportForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_MeansOfTransport"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_MeansOfTransportForm") };
			    targetModel.EntityViews.Add( meansOfTransportFormEntityView );
            }
		}

		#endregion
		
		#region OvertimeCorrectionForm

		/// <summary>
		/// Adds the form over APP_OvertimeCorrection, the counterpart to its default list.
		/// </summary>
		public static void CreateOvertimeCorrectionForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_OvertimeCorrectionForm")) {
			    var overtimeCorrectionFormEntityView = new EntityView { Name = "APP_OvertimeCorrectionForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_OvertimeCorrection"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_OvertimeCorrectionForm") };
			    targetModel.EntityViews.Add( overtimeCorrectionFormEntityView );
            }
		}

		#endregion
		
		#region OvertimePerEffectiveDateList

		/// <summary>
		/// A list over APP_UserDetail, not over an overtime entity, so it has the same target
		/// entity as the other user detail lists and differs from them only in its markup.
		/// </summary>
		public static void CreateOvertimePerEffectiveDateList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_OvertimePerEffectiveDateList")) {
			    var overtimePerEffectiveDateListEntityView = new EntityView { Name = "APP_OvertimePerEffectiveDateList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_UserDetail"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_OvertimePerEffectiveDateList") };
			    targetModel.EntityViews.Add( overtimePerEffectiveDateListEntityView );
            }
		}

		#endregion
		
		#region ProjectForm

		/// <summary>
		/// Adds the project form over APP_Project, the one form among the five views on that
		/// entity.
		/// </summary>
		public static void CreateProjectForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_ProjectForm")) {
			    var projectFormEntityView = new EntityView { Name = "APP_ProjectForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Project"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_ProjectForm") };
			    targetModel.EntityViews.Add( projectFormEntityView );
            }
		}

		#endregion
		
		#region SickLeaveForm

		/// <summary>
		/// Adds the form over APP_SickLeave, the counterpart to its default list.
		/// </summary>
		public static void CreateSickLeaveForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_SickLeaveForm")) {
			    var sickLeaveFormEntityView = new EntityView { Name = "APP_SickLeaveForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_SickLeave"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_SickLeaveForm") };
			    targetModel.EntityViews.Add( sickLeaveFormEntityView );
            }
		}

		#endregion
		
		#region TargetActualHoursComparisonList

		/// <summary>
		/// Another list over APP_UserDetail rather than over timesheets, so its target entity is
		/// the user detail and its markup alone sets it apart.
		/// </summary>
		public static void CreateTargetActualHoursComparisonList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_TargetActualHoursComparisonList")) {
			    var targetActualHoursComparisonListEntityView = new EntityView { Name = "APP_TargetActualHoursComparisonList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_UserDetail"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_TargetActualHoursComparisonList") };
			    targetModel.EntityViews.Add( targetActualHoursComparisonListEntityView );
            }
		}

		#endregion
		
		#region TaskForm

		/// <summary>
		/// Adds the task form over APP_Task, the form counterpart to the two task lists.
		/// </summary>
		public static void CreateTaskForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_TaskForm")) {
			    var taskFormEntityView = new EntityView { Name = "APP_TaskForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Task"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_TaskForm") };
			    targetModel.EntityViews.Add( taskFormEntityView );
            }
		}

		#endregion
		
		#region TemplateQueryForm

		/// <summary>
		/// Adds the form over APP_TemplateQuery, the counterpart to its default list.
		/// </summary>
		public static void CreateTemplateQueryForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_TemplateQueryForm")) {
			    var templateQueryFormEntityView = new EntityView { Name = "APP_TemplateQueryForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_TemplateQuery"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_TemplateQueryForm") };
			    targetModel.EntityViews.Add( templateQueryFormEntityView );
            }
		}

		#endregion
		
		#region TimesheetAdminForm

		/// <summary>
		/// The first of two forms over APP_Timesheet. It is distinguished from APP_TimesheetForm
		/// only by name and by the markup its definition key resolves to.
		/// </summary>
		public static void CreateTimesheetAdminForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_TimesheetAdminForm")) {
			    var timesheetAdminFormEntityView = new EntityView { Name = "APP_TimesheetAdminForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Timesheet"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_TimesheetAdminForm") };
			    targetModel.EntityViews.Add( timesheetAdminFormEntityView );
            }
		}

		#endregion
		
		#region TimesheetForm

		/// <summary>
		/// The second form over APP_Timesheet. A timesheet can therefore be opened through either
		/// this view or the admin form, each with its own markup.
		/// </summary>
		public static void CreateTimesheetForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_TimesheetForm")) {
			    var timesheetFormEntityView = new EntityView { Name = "APP_TimesheetForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Timesheet"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_TimesheetForm") };
			    targetModel.EntityViews.Add( timesheetFormEntityView );
            }
		}

		#endregion
		
		#region TimesheetTemplateForm

		/// <summary>
		/// Adds the form over APP_TimesheetTemplate, the counterpart to its default list.
		/// </summary>
		public static void CreateTimesheetTemplateForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_TimesheetTemplateForm")) {
			    var timesheetTemplateFormEntityView = new EntityView { Name = "APP_TimesheetTemplateForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_TimesheetTemplate"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_TimesheetTemplateForm") };
			    targetModel.EntityViews.Add( timesheetTemplateFormEntityView );
            }
		}

		#endregion
		
		#region UnbilledTimesheetsList

		/// <summary>
		/// A list over APP_Timesheet, told apart from the default timesheet list only by name and
		/// markup.
		/// </summary>
		public static void CreateUnbilledTimesheetsList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_UnbilledTimesheetsList")) {
			    var unbilledTimesheetsListEntityView = new EntityView { Name = "APP_UnbilledTimesheetsList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Timesheet"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_UnbilledTimesheetsList") };
			    targetModel.EntityViews.Add( unbilledTimesheetsListEntityView );
            }
		}

		#endregion
		
		#region UserDetailForm

		/// <summary>
		/// Adds the form over APP_UserDetail, the only form among the views on that entity.
		/// </summary>
		public static void CreateUserDetailForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_UserDetailForm")) {
			    var userDetailFormEntityView = new EntityView { Name = "APP_UserDetailForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_UserDetail"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_UserDetailForm") };
			    targetModel.EntityViews.Add( userDetailFormEntityView );
            }
		}

		#endregion

		#region UserDetailStatusList

		/// <summary>
		/// Another list over APP_UserDetail, differing from the other user detail lists only by
		/// name and markup.
		/// </summary>
		public static void CreateUserDetailStatusList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_UserDetailStatusList")) {
			    var userDetailStatusListEntityView = new EntityView { Name = "APP_UserDetailStatusList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_UserDetail"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_UserDetailStatusList") };
			    targetModel.EntityViews.Add( userDetailStatusListEntityView );
            }
		}

		#endregion

		#region VacationEntitlementForm

		/// <summary>
		/// Adds the form over APP_VacationEntitlement, the counterpart to its default list.
		/// </summary>
		public static void CreateVacationEntitlementForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_VacationEntitlementForm")) {
			    var vacationEntitlementFormEntityView = new EntityView { Name = "APP_VacationEntitlementForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_VacationEntitlement"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_VacationEntitlementForm") };
			    targetModel.EntityViews.Add( vacationEntitlementFormEntityView );
            }
		}

		#endregion
		
		#region VacationForm

		/// <summary>
		/// Adds the form over APP_Vacation, the counterpart to its default list.
		/// </summary>
		public static void CreateVacationForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_VacationForm")) {
			    var vacationFormEntityView = new EntityView { Name = "APP_VacationForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_Vacation"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_VacationForm") };
			    targetModel.EntityViews.Add( vacationFormEntityView );
            }
		}

		#endregion
		
		#region VacationPerEffectiveDateList

		/// <summary>
		/// A list over APP_UserDetail, not over the vacation entities, so its target entity matches
		/// the overtime per-effective-date list.
		/// </summary>
		public static void CreateVacationPerEffectiveDateList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_VacationPerEffectiveDateList")) {
			    var vacationPerEffectiveDateListEntityView = new EntityView { Name = "APP_VacationPerEffectiveDateList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_UserDetail"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_VacationPerEffectiveDateList") };
			    targetModel.EntityViews.Add( vacationPerEffectiveDateListEntityView );
            }
		}

		#endregion

		#region TimeReportList

		/// <summary>
		/// The method name drops the Default prefix, but the view it checks, names and looks up is
		/// APP_DefaultTimeReportList, a list over APP_Timesheet. Search for the view name, not the
		/// method name, when tracing it.
		/// </summary>
		public static void CreateTimeReportList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultTimeReportList")) {
			    var timeReportListEntityView = new EntityView { Name = "APP_DefaultTimeReportList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Timesheet"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultTimeReportList") };
			    targetModel.EntityViews.Add( timeReportListEntityView );
            }
		}

		#endregion
		
		#region WeeklyHoursOfWorkForm

		/// <summary>
		/// Adds the form over APP_WeeklyHoursOfWork, the counterpart to its default list.
		/// </summary>
		public static void CreateWeeklyHoursOfWorkForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_WeeklyHoursOfWorkForm")) {
			    var weeklyHoursOfWorkFormEntityView = new EntityView { Name = "APP_WeeklyHoursOfWorkForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_WeeklyHoursOfWork"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_WeeklyHoursOfWorkForm") };
			    targetModel.EntityViews.Add( weeklyHoursOfWorkFormEntityView );
            }
		}

		#endregion
		
		#region WorkingTimeWeightForm

		/// <summary>
		/// Adds the form over APP_WorkingTimeWeight, the counterpart to its default list.
		/// </summary>
		public static void CreateWorkingTimeWeightForm(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_WorkingTimeWeightForm")) {
			    var workingTimeWeightFormEntityView = new EntityView { Name = "APP_WorkingTimeWeightForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_WorkingTimeWeight"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_WorkingTimeWeightForm") };
			    targetModel.EntityViews.Add( workingTimeWeightFormEntityView );
            }
		}

		#endregion

		#region WorkingTimeLimitForm

		/// <summary>
		/// Like the compensatory time creators, this does nothing unless the model defines
		/// APP_WorkingTimeLimit, so the view is added only where that entity exists.
		/// </summary>
		public static void CreateWorkingTimeLimitForm(Model targetModel)
		{
			if ( !targetModel.EntityViews.Contains("APP_WorkingTimeLimitForm") && targetModel.Entities.Contains("APP_WorkingTimeLimit"))
			{
				var workingTimeLimitFormEntityView = new EntityView { Name = "APP_WorkingTimeLimitForm", TypeName = "DaldaVia.Data.DataModel.View.Form", TargetEntity = targetModel.Entities["APP_WorkingTimeLimit"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_WorkingTimeLimitForm") };
				targetModel.EntityViews.Add(workingTimeLimitFormEntityView);
			}
		}

		#endregion

		#region WorkingTimeLimitList

		/// <summary>
		/// The method name omits Default, but the view is APP_DefaultWorkingTimeLimitList. It
		/// shares the APP_WorkingTimeLimit guard with the form above, so both are skipped in models
		/// without that entity.
		/// </summary>
		public static void CreateWorkingTimeLimitList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultWorkingTimeLimitList") && targetModel.Entities.Contains("APP_WorkingTimeLimit"))
			{
                var workingTimeLimitListEntityView = new EntityView { Name = "APP_DefaultWorkingTimeLimitList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_WorkingTimeLimit"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultWorkingTimeLimitList") };
                targetModel.EntityViews.Add(workingTimeLimitListEntityView);
			}
		}

		#endregion

		#region WorkingTimeViolationList

		/// <summary>
		/// The target entity is APP_Timesheet, not a working time limit entity, and there is no
		/// entity guard. So unlike the two working time limit creators before it, this one requires
		/// APP_Timesheet to be present.
		/// </summary>
		public static void CreateWorkingTimeViolationList(Model targetModel)
		{
			if (!targetModel.EntityViews.Contains("APP_DefaultWorkingTimeViolationList"))
			{
				var workingTimeViolationList = new EntityView { Name = "APP_DefaultWorkingTimeViolationList", TypeName = "DaldaVia.Data.DataModel.View.List", TargetEntity = targetModel.Entities["APP_Timesheet"], ConfigurationMarkup = EntityViewDefinitions.GetDefinition("APP_DefaultWorkingTimeViolationList") };
				targetModel.EntityViews.Add(workingTimeViolationList);
			}
		}

		#endregion

		#endregion

		#region CreateEntityViewsThatDoNotExist

		/// <summary>
		/// Runs each Create method of this class, plus the UI.Common creators for the culture info,
		/// import definition, import log, user detail role and user role views, in one fixed
		/// sequence. Views are added in call order, and any name already present is skipped. There
		/// is no try/catch, so an exception from one creator ends the run and later views are not
		/// added.
		/// </summary>
		public static void CreateEntityViewsThatDoNotExist(Model targetModel)
		{
			// The first unguarded entity lookup of the run. Every creator without an entity check
			// needs its entity present in targetModel.Entities before this method is called.
			CreateBudgetaryControlOfProjectsList(targetModel);
			CreateBudgetaryControlOfTasksList(targetModel);
            // Skipped silently when APP_CompensatoryTime is absent, as is the compensatory time
            // list called a few lines below.
            CreateCompensatoryTimeForm(targetModel);
            CreateCountryForm(targetModel);
			CreateCreateInvoiceParameterForm(targetModel);
			CreateCustomerForm(targetModel);
            CreateDefaultCompensatoryTimeList(targetModel);
            CreateDefaultCountryList(targetModel);
			// This creator comes from the shared UI.Common class, not this one. It is placed by
			// view name among the program's own default lists.
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultCultureInfoList(targetModel);
			CreateDefaultCustomerList(targetModel);
			CreateDefaultCustomerRelationList(targetModel);
			CreateDefaultDepartmentList(targetModel);
			CreateDefaultGlobalSettingsList(targetModel);
			// The two import views come from the shared UI.Common class. Their import log form is
			// created further down, also from the shared class.
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultImportDefinitionList(targetModel);
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultImportLogList(targetModel);
			CreateDefaultInvoiceList(targetModel);
            CreateDefaultLegalHolidayCalendarList(targetModel);
            CreateDefaultLegalHolidayList(targetModel);
			CreateDefaultMeansOfTransportList(targetModel);
			CreateDefaultOvertimeCorrectionList(targetModel);
			CreateDefaultProjectList(targetModel);
			CreateDefaultProjectRelationList(targetModel);
			CreateDefaultSickLeaveList(targetModel);
			CreateDefaultTaskList(targetModel);
			CreateDefaultTaskRelationList(targetModel);
			CreateDefaultTemplateQueryList(targetModel);
			CreateDefaultTimesheetList(targetModel);
			CreateDefaultTimesheetTemplateList(targetModel);
			CreateDefaultUserDetailList(targetModel);
			CreateDefaultUserDetailRelationList(targetModel);
			// Shared role lists from UI.Common. Their matching forms, CreateUserDetailRoleForm and
			// CreateUserRoleForm, are called later in the sequence.
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultUserDetailRoleList(targetModel);
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultUserRoleList(targetModel);
			CreateDefaultVacationEntitlementList(targetModel);
			CreateDefaultVacationList(targetModel);
            CreateDefaultWeeklyHoursOfWorkList(targetModel);
            CreateDefaultWorkingTimeWeightList(targetModel);
			CreateDepartmentForm(targetModel);
            CreateGlobalSettingsForm(targetModel);
			// Shared import log form from UI.Common. It pairs with the import log list added
			// earlier in this run.
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateImportLogForm(targetModel);
			CreateInvoiceForm(targetModel);
            CreateLegalHolidayCalendarForm(targetModel);
            CreateLegalHolidayForm(targetModel);
			CreateMeansOfTransportForm(targetModel);
			CreateOvertimeCorrectionForm(targetModel);
			CreateOvertimePerEffectiveDateList(targetModel);
			CreateProjectForm(targetModel);
			CreateSickLeaveForm(targetModel);
			CreateTargetActualHoursComparisonList(targetModel);
			CreateTaskForm(targetModel);
			CreateTemplateQueryForm(targetModel);
			CreateTimesheetAdminForm(targetModel);
			CreateTimesheetForm(targetModel);
			CreateTimesheetTemplateForm(targetModel);
			CreateUnbilledTimesheetsList(targetModel);
			CreateUserDetailForm(targetModel);
			// Shared role form from UI.Common. It sits among this class's user detail views by
			// name.
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateUserDetailRoleForm(targetModel);
			CreateUserDetailStatusList(targetModel);
			UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateUserRoleForm(targetModel);
			CreateVacationEntitlementForm(targetModel);
			CreateVacationForm(targetModel);
			CreateVacationPerEffectiveDateList(targetModel);
			// Creates APP_DefaultTimeReportList. It is called here, after the vacation views, even
			// though its view name sorts among the Default lists.
			CreateTimeReportList(targetModel);
            CreateWeeklyHoursOfWorkForm(targetModel);
            CreateWorkingTimeWeightForm(targetModel);
            // The next two calls do nothing when APP_WorkingTimeLimit is absent. The violation
            // list after them has no such guard and relies on APP_Timesheet.
            CreateWorkingTimeLimitForm(targetModel);
		    CreateWorkingTimeLimitList(targetModel);
		    // Last in the run, so any exception from its unguarded APP_Timesheet lookup can no
		    // longer stop other creators. Every view before it has already been added.
		    CreateWorkingTimeViolationList(targetModel);
		}

		#endregion
	}
}
