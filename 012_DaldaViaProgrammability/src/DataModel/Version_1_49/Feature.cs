/*
 * Extends the data model and migrates data through three update batches.
 * HideLumpSumOvertimeInTimesheetCalendar and ActivePassiveTravelTime make sure an entity exists,
 * add properties, validation rules and conditions only where they are absent, adjust existing
 * numeric and text properties, regenerate entity views, refresh localizations and save the model.
 * BugFixesInNavCommandsAndTimeReport deletes navigation commands that have no section and reloads
 * the time report definition. ActivePassiveTravelTime saves the model before it calls
 * MigrateDataForActivePassiveTravelTime, which rewrites known means-of-transport rows, adds
 * passenger rows and adds a default working time limit.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Database;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.Version;
using DaldaVia.Programmability.DataModel.Reports;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Programmability.DataModel.EntityViews;

namespace DaldaVia.Programmability.DataModel.Version_1_49
{
    [DaldaVia.UI.Common.Version.Feature("28B66666-0000-482E-941D-1ED74DFDC500", "Features/Fixes for 1.49")]
    public class Feature
    {
        #region Batches for: Updating to 1.49

		[Batch("90C34E2D-2426-49E0-A474-2DE2C49E3D67")]
		public static void HideLumpSumOvertimeInTimesheetCalendar(BatchParameters parameters)
        {
			DaldaVia.Data.DataModel.Model model = parameters.Model;
			DataContext dataContext = parameters.DataContext;

			// Preparation

			// Adding configuration to hide the Lump Sum Overtime entries from the calendar in the monthly timesheet window
			ModelEntityBase entWeeklyHoursOfWork = null;
			// Reuses the entity if the model already has it. Otherwise it creates a bare entity so
			// the property can still be attached, which means a second run adds nothing twice.
			if (model.Entities.Contains("APP_WeeklyHoursOfWork")) entWeeklyHoursOfWork = model.Entities["APP_WeeklyHoursOfWork"];
			else
			{
				entWeeklyHoursOfWork = new ModelEntity();
				entWeeklyHoursOfWork.Name = "APP_WeeklyHoursOfWork";
				entWeeklyHoursOfWork.InvariantFriendlyName = "Weekly Hours of Work";
				model.Entities.Add(entWeeklyHoursOfWork);
			}

			// The property is added only when absent, so an existing property with this name keeps
			// its current settings. DefaultValueExpression is the expression text "False", not a
			// bool.
			if (!entWeeklyHoursOfWork.Properties.Contains("APP_HideLumpSumOvertimeInTimesheetCalendar"))
			{
				entWeeklyHoursOfWork.Properties.Add(new BooleanProperty()
				{
					Name = "APP_HideLumpSumOvertimeInTimesheetCalendar",
					InvariantFriendlyName = "Hide Included Overtime Hours in Timesheet Calendar",
					DefaultValueExpression = "False"
				});
			}
			
			// Runs after the property change, so missing views are created and changed views are
			// updated against the edited in-memory model.
			EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
			EntityViewDefinitions.UpdateAllChanged(model);
			
			// Same localization refresh as in the other batches: four helpers fill one localizer,
			// which is then saved.
			DaldaVia.Data.Localization.Default.DefaultLocalizer localizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			DaldaVia.Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.EntityViews.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizer);
			DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);

			// Persists the model edits. Until this call, the new entity and property exist only in
			// the Model object taken from parameters.
			dataContext.SaveModel(model);
		}
		
		[Batch("3169CB37-91A1-4298-B040-5546A3F9F074")]
		public static void BugFixesInNavCommandsAndTimeReport(BatchParameters parameters)
        {
			DaldaVia.Data.DataModel.Model model = parameters.Model;
			DataContext dataContext = parameters.DataContext;
			
			// Removes each navigation command whose NavigationSection is null. Commands that
			// belong to a section are kept.
			foreach (EntityObject navigationCommand in dataContext.Select("From N In NavigationCommand Where N.NavigationSection = Null Select N"))
			{
				dataContext.DeleteObject(navigationCommand);
			}
			
			// Regenerates the time report list view before the localizations and the report
			// definition are refreshed, in the same order as the 1.46 batch.
			EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTimeReportList");
			
			DaldaVia.Data.Localization.Default.DefaultLocalizer localizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			DaldaVia.Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.EntityViews.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.NavigationModuleFriendlyNames.SetNavigationModuleFriendlyNames(localizer);
			DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);

			// Fixed-UUID lookup of the time report. A missing report or a false result from
			// GetDefinition leaves the row unchanged.
			EntityObject entityViewReport = dataContext.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", new[] { new QueryParameter("@Rid", new Guid("7DD35F33-D2C1-49ED-B341-D2C2250E7A49")) });
			byte[] definition = null;
			if (entityViewReport != null && ReportDefinitions.GetDefinition("APP_TimeReport", out definition))
			{
				entityViewReport.SetMember("ReportDefinition", definition);
				dataContext.SaveObject(entityViewReport);
			}
		}
		
		[Batch("AEF5853C-92D1-4C3D-9500-7C9941472405")]
		public static void ActivePassiveTravelTime(BatchParameters parameters)
        {
			DaldaVia.Data.DataModel.Model model = parameters.Model;
            DataContext dataContext = parameters.DataContext;
			
            // Add APP_IsActiveTravelTime to APP_MeansOfTransport
			ModelEntityBase entMeansOfTransport = null;
			// Reuses the entity or creates a bare one, as in the batch above.
			if (model.Entities.Contains("APP_MeansOfTransport")) entMeansOfTransport = model.Entities["APP_MeansOfTransport"];
			else
			{
				entMeansOfTransport = new ModelEntity();
				entMeansOfTransport.Name = "APP_MeansOfTransport";
				entMeansOfTransport.InvariantFriendlyName = "Means of Transport";
				model.Entities.Add(entMeansOfTransport);
			}
			// The property is nullable. Existing rows therefore have no value until the migration
			// sets it for the rows it recognizes, and unrecognized rows keep no value.
			if (!entMeansOfTransport.Properties.Contains("APP_IsActiveTravelTime"))
			{
				entMeansOfTransport.Properties.Add(new BooleanProperty()
				{
					Name = "APP_IsActiveTravelTime",
					InvariantFriendlyName = "Active Travel Time",
					DefaultValueExpression = "False",
					IsNullable = true
				});
			}
			
			// Same reuse-or-create step for the working time limit entity, which all later
			// property, rule and permission edits in this method use.
			ModelEntityBase entWorkingTimeLimit = null;
			if (model.Entities.Contains("APP_WorkingTimeLimit")) entWorkingTimeLimit = model.Entities["APP_WorkingTimeLimit"];
			else
			{
				entWorkingTimeLimit = new ModelEntity();
				entWorkingTimeLimit.Name = "APP_WorkingTimeLimit";
				entWorkingTimeLimit.InvariantFriendlyName = "Working Time Limit";
				model.Entities.Add(entWorkingTimeLimit);
			}
			
			// Update existing numeric properties of APP_WorkingTimeLimit
			if (entWorkingTimeLimit.Properties.Contains("APP_MaxDailyWorkingHours"))
			{
				// Relabels and resizes the property only if it exists. The casts throw
				// InvalidCastException if it is not a NumericProperty. Precision 4 with scale 2
				// holds values up to 99.99 hours.
				entWorkingTimeLimit.Properties["APP_MaxDailyWorkingHours"].InvariantFriendlyName = "Max working time per day excl. travel time [h]";
				((NumericProperty)entWorkingTimeLimit.Properties["APP_MaxDailyWorkingHours"]).Precision = 4;
				((NumericProperty)entWorkingTimeLimit.Properties["APP_MaxDailyWorkingHours"]).Scale = 2;
			}
			// The weekly limit is relabelled as including active travel time, while the daily
			// limit above is labelled as excluding travel time.
			if (entWorkingTimeLimit.Properties.Contains("APP_MaxWeeklyWorkingHours"))
			{
				entWorkingTimeLimit.Properties["APP_MaxWeeklyWorkingHours"].InvariantFriendlyName = "Max working time per week incl. active travel time [h]";
				((NumericProperty)entWorkingTimeLimit.Properties["APP_MaxWeeklyWorkingHours"]).Precision = 4;
				((NumericProperty)entWorkingTimeLimit.Properties["APP_MaxWeeklyWorkingHours"]).Scale = 2;
			}
			// Only resized here; its label is not changed.
			if (entWorkingTimeLimit.Properties.Contains("APP_BreakAfterHours"))
			{
				((NumericProperty)entWorkingTimeLimit.Properties["APP_BreakAfterHours"]).Precision = 4;
				((NumericProperty)entWorkingTimeLimit.Properties["APP_BreakAfterHours"]).Scale = 2;
			}
			
			// Add APP_* fields to APP_WorkingTimeLimit
			if (entWorkingTimeLimit.Properties.Contains("APP_Description"))
			{
				((TextProperty)entWorkingTimeLimit.Properties["APP_Description"]).MaxStorageSize = 500;
			}
			// The name is limited to 100 characters, the description to 500.
			if (entWorkingTimeLimit.Properties.Contains("APP_WorkingTimeLimitName"))
			{
				((TextProperty)entWorkingTimeLimit.Properties["APP_WorkingTimeLimitName"]).MaxStorageSize = 100;
			}
			// New nullable daily limit. The validation rules below accept null for it.
			if (!entWorkingTimeLimit.Properties.Contains("APP_MaxDailyWorkingHoursIncludingActiveTravelTime"))
			{
				entWorkingTimeLimit.Properties.Add(new NumericProperty()
				{
					Name = "APP_MaxDailyWorkingHoursIncludingActiveTravelTime",
					InvariantFriendlyName = "Max working time per day incl. active travel time [h]",
					IsNullable = true,
					Precision = 4,
					Scale = 2
				});
			}
			// New nullable daily limit that also counts passive travel. Its rule below compares it
			// with both other daily limits.
			if (!entWorkingTimeLimit.Properties.Contains("APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime"))
			{
				entWorkingTimeLimit.Properties.Add(new NumericProperty()
				{
					Name = "APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime",
					InvariantFriendlyName = "Max working time per day incl. active & passive travel time [h]",
					IsNullable = true,
					Precision = 4,
					Scale = 2
				});
			}
			// New nullable weekly limit that counts active and passive travel. Its rule compares
			// it with APP_MaxWeeklyWorkingHours.
			if (!entWorkingTimeLimit.Properties.Contains("APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime"))
			{
				entWorkingTimeLimit.Properties.Add(new NumericProperty()
				{
					Name = "APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime",
					InvariantFriendlyName = "Max working time per week incl. active & passive travel time [h]",
					IsNullable = true,
					Precision = 4,
					Scale = 2
				});
			}
			
			// Add APP_* validation rules to APP_WorkingTimeLimit
			if (!entWorkingTimeLimit.ValidationRules.Contains("APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime"))
			{
				// Passes when the new weekly value is null or at least the weekly limit. Example:
				// 48 against 50 fails, while 55 against 50 passes.
				entWorkingTimeLimit.ValidationRules.Add(new ValidationRule()
				{
					Name = "APP_ValidateMaxWeeklyWorkHoursInclActiveAndPassiveTravelTime",
					Condition = "Current.APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime = Null \r\nOr (Current.APP_MaxWeeklyWorkingHoursIncludingActiveAndPassiveTravelTime >= Current.APP_MaxWeeklyWorkingHours)",
					IsDisabled = false,
					Message = "'Max working time per week incl. active & passive travel time [h]' must be greater or equal than 'Max working time per week incl. active travel time [h]'"
				});
			}
			// Example: daily 10 with active-travel value 12 passes, and 9 fails. A null
			// active-travel value always passes.
			if (!entWorkingTimeLimit.ValidationRules.Contains("APP_ValidateMaxDailyWorkHoursInclActiveTravelTime"))
			{
				entWorkingTimeLimit.ValidationRules.Add(new ValidationRule()
				{
					Name = "APP_ValidateMaxDailyWorkHoursInclActiveTravelTime",
					Condition = "Current.APP_MaxDailyWorkingHoursIncludingActiveTravelTime = Null \r\nOr (Current.APP_MaxDailyWorkingHoursIncludingActiveTravelTime >= Current.APP_MaxDailyWorkingHours)",
					IsDisabled = false,
					Message = "'Max working time per day incl. active travel time [h]' must be greater or equal than 'Max working time per day excl. travel time [h]'"
				});
			}
			// Example: excl. travel 10, active 12, active and passive 11. The first clause fails
			// because the value is not null, the second fails because active is not null, and the
			// third fails because 11 < 12, so the rule rejects the row. With active null, 11 >= 10
			// passes through the second clause.
			if (!entWorkingTimeLimit.ValidationRules.Contains("APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime"))
			{
				entWorkingTimeLimit.ValidationRules.Add(new ValidationRule()
				{
					Name = "APP_ValidateMaxDailyWorkHoursInclActiveAndPassiveTravelTime",
					Condition = "(Current.APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime = Null) Or\r\n"
						+ "(Current.APP_MaxDailyWorkingHoursIncludingActiveTravelTime = Null And Current.APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime >= Current.APP_MaxDailyWorkingHours) Or\r\n"
						+ "(Current.APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime >= Current.APP_MaxDailyWorkingHours And\r\n"
						+ "Current.APP_MaxDailyWorkingHoursIncludingActiveAndPassiveTravelTime >= Current.APP_MaxDailyWorkingHoursIncludingActiveTravelTime)",
					IsDisabled = false,
					Message = "'Max working time per day incl. active & passive travel time [h]' must be greater or equal than 'Max working time per day excl. travel time [h]' and 'Max working time per day incl. active travel time [h]'"
				});
			}
			
			// Update entity permission of WorkingTimeLimit
			if (model.Entities["APP_WorkingTimeLimit"].Permissions.Contains("APP_PreventDeletionOfPreConfigured"))
			{
				// Only the condition of an existing permission is rewritten; no permission is
				// added if it is missing. The entity indexed here is entWorkingTimeLimit, which
				// exists by this point.
				model.Entities["APP_WorkingTimeLimit"].Permissions["APP_PreventDeletionOfPreConfigured"].Condition = "Current.IsPreConfigured <> True";
			}
			
			// View regeneration comes after all entity edits, so the new properties are seen.
			EntityViewDefinitions.CreateEntityViewsThatDoNotExist(model);
			EntityViewDefinitions.UpdateAllChanged(model);
			
			// Unlike the other batches, this refresh calls only the entity and generic-key
			// helpers, not the entity-view or navigation-module ones.
			DaldaVia.Data.Localization.Default.DefaultLocalizer localizer = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			DaldaVia.Programmability.DataModel.Localization.Entities.SetLocalizations(localizer);
			DaldaVia.Programmability.DataModel.Localization.GenericKeys.SetLocalizations(localizer);
			DaldaVia.Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);

			// Saved before the migration below, which writes the newly added
			// APP_IsActiveTravelTime and APP_MaxDailyWorkingHoursIncludingActiveTravelTime
			// members.
			dataContext.SaveModel(model);
			
			// Receives the same model and context that were just saved.
			MigrateDataForActivePassiveTravelTime(model, dataContext);
		}


		/// <summary>
		/// Sets the active-travel flag on recognized means-of-transport rows and renames the car
		/// rows to driver variants. It then adds two passenger rows in English or German and adds a
		/// default working time limit. Each call inserts new rows without checking whether rows
		/// with these codes already exist.
		/// </summary>
		public static void MigrateDataForActivePassiveTravelTime(DaldaVia.Data.DataModel.Model writableModel, DataContext dataContext)
		{
			// Decides which language the passenger rows use. Every matched row overwrites it,
			// English rows with true and German rows with false.
			bool updateDefaultWorkingTimeLimits = false;
			foreach (EntityObject meansOfTransport in dataContext.Select("From MOT In APP_MeansOfTransport Select MOT"))
			{
				// Rows are matched on both code and description, compared exactly and
				// case-sensitively, so rows the user has renamed or edited are left alone. Rows
				// with a null value in either column match nothing and are skipped.
				if (meansOfTransport["APP_Code"] == null || meansOfTransport["APP_Description"] == null) continue;
				// Car rows are renamed to a driver variant and flagged as active travel time.
				if (meansOfTransport["APP_Code"].ToString() == "Car (company)" && meansOfTransport["APP_Description"].ToString() == "private car")
				{
					meansOfTransport["APP_Code"] = "Company Car (driver)";
					meansOfTransport["APP_Description"] = "company car (driver)";
					meansOfTransport["APP_IsActiveTravelTime"] = true;
					updateDefaultWorkingTimeLimits = true;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "Car (private)" && meansOfTransport["APP_Description"].ToString() == "company car")
				{
					meansOfTransport["APP_Code"] = "Private Car (driver)";
					meansOfTransport["APP_Description"] = "private car (driver)";
					meansOfTransport["APP_IsActiveTravelTime"] = true;
					updateDefaultWorkingTimeLimits = true;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "Plane" && meansOfTransport["APP_Description"].ToString() == "air travel")
				{
					// Plane and train rows keep their code and description and are only flagged as
					// passive travel time.
					meansOfTransport["APP_IsActiveTravelTime"] = false;
					updateDefaultWorkingTimeLimits = true;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "Train (international)" && meansOfTransport["APP_Description"].ToString() == "train across national borders")
				{
					meansOfTransport["APP_IsActiveTravelTime"] = false;
					updateDefaultWorkingTimeLimits = true;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "Train (national)" && meansOfTransport["APP_Description"].ToString() == "train within the home country")
				{
					meansOfTransport["APP_IsActiveTravelTime"] = false;
					updateDefaultWorkingTimeLimits = true;
					dataContext.SaveObject(meansOfTransport);
				}

				else if (meansOfTransport["APP_Code"].ToString() == "PKW (Firma)" && meansOfTransport["APP_Description"].ToString() == "Firmenauto")
				{
					// German rows set the flag to false, so German passenger rows are added unless
					// a later English row sets it back.
					meansOfTransport["APP_Code"] = "PKW Firma (Fahrer)";
					meansOfTransport["APP_Description"] = "Firmenauto (Fahrer)";
					meansOfTransport["APP_IsActiveTravelTime"] = true;
					updateDefaultWorkingTimeLimits = false;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "PKW (privat)" && meansOfTransport["APP_Description"].ToString() == "Privatauto des Mitarbeiters")
				{
					meansOfTransport["APP_Code"] = "PKW Privat (Fahrer)";
					meansOfTransport["APP_Description"] = "Privatauto des Mitarbeiters (Fahrer)";
					meansOfTransport["APP_IsActiveTravelTime"] = true;
					updateDefaultWorkingTimeLimits = false;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "Flug" && meansOfTransport["APP_Description"].ToString() == "Reise per Flugzeug")
				{
					meansOfTransport["APP_IsActiveTravelTime"] = false;
					updateDefaultWorkingTimeLimits = false;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "Bahn (national)" && meansOfTransport["APP_Description"].ToString() == "Bahn innerhalb des Heimatlandes")
				{
					meansOfTransport["APP_IsActiveTravelTime"] = false;
					updateDefaultWorkingTimeLimits = false;
					dataContext.SaveObject(meansOfTransport);
				}
				else if (meansOfTransport["APP_Code"].ToString() == "Bahn (international)" && meansOfTransport["APP_Description"].ToString() == "Bahn grenzüberschreitend")
				{
					meansOfTransport["APP_IsActiveTravelTime"] = false;
					updateDefaultWorkingTimeLimits = false;
					dataContext.SaveObject(meansOfTransport);
				}
			}
			
			// Example: a database whose only matches are English rows ends with true and gets
			// English passenger rows. With only German matches, or with no match at all, it stays
			// false and gets German rows. With both languages, the row matched last in query order
			// decides.
			if (updateDefaultWorkingTimeLimits)
			{
				// Add new Means of Transport dependend on existing configuration
				EntityObject meanOfTransport1 = writableModel.Entities["APP_MeansOfTransport"].NewInstance();
				meanOfTransport1.SetMember("APP_Code", "Company Car (passenger)");
				meanOfTransport1.SetMember("APP_Description", "company car (passenger)");
				meanOfTransport1.SetMember("APP_IsActiveTravelTime", false);
				dataContext.SaveObject(meanOfTransport1);
				EntityObject meanOfTransport2 = writableModel.Entities["APP_MeansOfTransport"].NewInstance();
				meanOfTransport2.SetMember("APP_Code", "Private Car (passenger)");
				meanOfTransport2.SetMember("APP_Description", "private car (passenger)");
				meanOfTransport2.SetMember("APP_IsActiveTravelTime", false);
				dataContext.SaveObject(meanOfTransport2);
			}
			else
			{
				// Add new Means of Transport dependend on existing configuration
				EntityObject meansOfTransport = writableModel.Entities["APP_MeansOfTransport"].NewInstance();
				meansOfTransport.SetMember("APP_Code", "PKW Firma (Mitfahrer)");
				meansOfTransport.SetMember("APP_Description", "Firmenauto (Mitfahrer)");
				meansOfTransport.SetMember("APP_IsActiveTravelTime", false);
				dataContext.SaveObject(meansOfTransport);
				EntityObject meansOfTransport2 = writableModel.Entities["APP_MeansOfTransport"].NewInstance();
				meansOfTransport2.SetMember("APP_Code", "PKW Privat (Mitfahrer)");
				meansOfTransport2.SetMember("APP_Description", "Privatauto des Mitarbeiters (Mitfahrer)");
				meansOfTransport2.SetMember("APP_IsActiveTravelTime", false);
				dataContext.SaveObject(meansOfTransport2);
			}
			
			// Update default working time limits
			EntityObject defaultWorkingTimeLimit = dataContext.SelectSingle("From WTL In WorkingTimeLimit Where WTL.Code = 'DefaultAustria' Select WTL ");
			if (defaultWorkingTimeLimit != null)
			{
				defaultWorkingTimeLimit.SetMember("APP_Code", "DefaultAustriaValidUntil201512");
				defaultWorkingTimeLimit.SetMember("APP_WorkingTimeLimitName", "Default Working Time Limit Austria Valid Until 2015/12");
				dataContext.SaveObject(defaultWorkingTimeLimit);
			}

			// SelectSingle may return null when no country has this ISO code. That null is then
			// stored in APP_Country below.
			EntityObject countryAustria = dataContext.SelectSingle("From C In Country Where C.APP_IsoCode = 'AT' Select C");
			// Created on every call, whether or not the row above was found or renamed.
			EntityObject defaultWorkingTimeLimit2016 = writableModel.Entities["APP_WorkingTimeLimit"].NewInstance();
			defaultWorkingTimeLimit2016.SetMember("APP_Code", "DefaultAustriaValidFrom201601");
			defaultWorkingTimeLimit2016.SetMember("APP_WorkingTimeLimitName", "Default Working Time Limit Austria Valid From 2016/01");
			// Daily limits of 10 hours excluding travel and 12 hours including active travel, both
			// within precision 4, scale 2.
			defaultWorkingTimeLimit2016.SetMember("APP_MaxDailyWorkingHours", 10);
			defaultWorkingTimeLimit2016.SetMember("APP_MaxDailyWorkingHoursIncludingActiveTravelTime", 12);
			defaultWorkingTimeLimit2016.SetMember("APP_Description", "- Max Working Time Per Day Excluding Travel Time [h]: 10h\n- Max. Daily Working Time Including Active Travel Time: 12h\n- Max. Daily Working Time Including Active And Passive Travel Time: -\n- Max working time per week including active travel time [h]: 50h\n- Max working time per week including active and passive travel time [h]: -\n- Breaks: 30m after 6h, split options: 2x15m/3x10m");
			defaultWorkingTimeLimit2016.SetMember("APP_Country", countryAustria);
			defaultWorkingTimeLimit2016.SetMember("APP_IsPreConfigured", true);
			// Two reference URLs are stored as plain text members.
			defaultWorkingTimeLimit2016.SetMember("APP_InfoUrl1", "https://www.wko.at/Content.Node/Service/Arbeitsrecht-und-Sozialrecht/Arbeitsrecht/Arbeitszeit/Ueberstunden_-_Hoechstgrenzen.html");
			defaultWorkingTimeLimit2016.SetMember("APP_InfoUrl2", "https://www.wko.at/Content.Node/Service/Arbeitsrecht-und-Sozialrecht/Arbeitsrecht/Arbeitszeit/Ruhepause.html");
			dataContext.SaveObject(defaultWorkingTimeLimit2016);
		}
	
        #endregion

        #region All batches

        /// <summary>
        /// Returns the three batches in this order, which differs from the order in which they are
        /// declared above.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[] {
				BugFixesInNavCommandsAndTimeReport,
				HideLumpSumOvertimeInTimesheetCalendar,
				ActivePassiveTravelTime
            };
        }

        #endregion
	}
}
