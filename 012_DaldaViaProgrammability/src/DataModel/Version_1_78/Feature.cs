/*
 * Extends the data model with invoicing and seeds its default data, through batch methods written
 * so they can be run again. The main batch first adds or adjusts entities, properties, relations,
 * validation rules, triggers, forms, lists and actions on parameters.Model. It then saves the
 * model so the database gains the new columns, and only after that writes rows through
 * parameters.DataContext: global settings, default units and articles, country flags, a report
 * record and navigation commands. Nearly every addition is guarded by a Contains or TryGetValue
 * check, so a repeated run keeps elements that already exist. Two smaller batches add a few later
 * adjustments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq.Expressions;
using System.ComponentModel;
using System.ComponentModel.Design;

using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common.Version;
using DaldaVia.Common;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Programmability.DataModel.Localization;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.Programmability.DataModel.Actions;
using DaldaVia.Programmability.DataModel.Triggers;
using DaldaVia.Programmability.DataModel.Reports;
using DaldaVia.Data.Install;

namespace DaldaVia.Programmability.DataModel.Version_1_78
{
	// The model trigger, not the namespace DaldaVia.Programmability.Trigger.
	using Trigger = DaldaVia.Data.DataModel.Triggers.Trigger;

	/// <summary>
	/// Each public static method marked with Batch receives the shared BatchParameters. Its Model
	/// holds the metadata being edited and its DataContext reads and writes rows.
	/// </summary>
	[Feature("0DB80733-FA2A-4C8B-B415-E19122D492E6", "Features/Fixes for 1.78", false)]
	public class Feature
	{

		#region Feature 

		#region Batches

		/// <summary>
		/// Runs the invoicing steps in a fixed order. AddInvoiceDetail must come first, because
		/// later steps write rows to, or hook onto, what it creates: APP_Article, APP_Unit,
		/// APP_Company and the new APP_Country and APP_GlobalSettings columns.
		/// </summary>
		[Batch("9973B062-0D8C-4A2A-A0E2-DD2CBCEF08F7", BatchMode.ExecuteAlways)]
		public static void InvoiceFeatureChanges(BatchParameters parameters)
		{
			// Changes the model only; nothing reaches the database until the SaveModel call below.
			AddInvoiceDetail(parameters);
			parameters.DataContext.SaveModel(parameters.Model); // <- save changes and update db table to have a UserDefinedEntityPermission select below that finds object

			// From here on the steps work on data rows and need the columns created by the save
			// above. AddBaseDataEntries writes the new global-settings members and creates units
			// and articles; UpdateCountries fills APP_IsEuMember.
			AddBaseDataEntries(parameters);
			UpdateCountries(parameters);
			// Looks up the APP_DefaultInvoiceReportList view that AddInvoiceDetail creates, so it
			// has to run after it.
			UpdateInvoiceActions(parameters);
			AddNavigationCommands(parameters);
			// Both trigger steps index Entities directly by name, so they rely on AddInvoiceDetail
			// having added APP_Article and APP_Company first.
			AddArticleTrigger(parameters);
			AddCompanyTrigger(parameters);
			
			// Rebuilds two list definitions only; no data rows are touched.
			UpdateBudgetaryControlLists(parameters);
            
            // Uses APP_Invoice and its APP_InvoiceNumber property, which are in the model by this
            // point.
            AddInvoiceAssignments(parameters);

			var localizations = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext); // update moved towards end to avoid update errors at UpdateDefinition-functions before columns exist
			// All three sets receive the same collection loaded above, which is then saved once.
			Entities.SetLocalizations(localizations);
			Localization.Actions.SetLocalizations(localizations);
			GenericKeys.SetLocalizations(localizations);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizations); // save all localizations in one bulk
		}

		//weekly hours
		public static void AddWeeklyHoursOfWorkBackRefList(BatchParameters parameters)
		{
			// Created first so that the user detail form updated next can include the new list.
			EntityViewDefinitions.CreateWeeklyHoursOfWorkBackRefList(parameters.Model);
			
			// add UserForm Tab
			EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailForm");
		}

		/// <summary>
		/// Attaches a Python trigger that runs before each save of an APP_FormattingProfile. The
		/// trigger is added only when none of that name exists. UpdatePythonCode runs in both
		/// cases, so an existing trigger also passes through it on every run.
		/// </summary>
		public static void AddFormattingProfileTrigger(BatchParameters parameters)
		{
			var triggerName = "APP_BeforeSaveTrigger";
			var entityName = "APP_FormattingProfile";
			if (!parameters.Model.Entities[entityName].Triggers.Contains(triggerName))
			{
				// No SourceCode is set here, unlike the triggers in AddInvoiceDetail; the binding
				// carries only the trigger name.
				parameters.Model.Entities[entityName].Triggers.Add(new Trigger() { Name = triggerName, ElementGuid = new Guid("BBC71B13-5013-412B-9A2E-DEE8096433B1"), InvariantFriendlyName = "FormattingProfile Before Save Trigger", TriggerType = TriggerType.OnInsertUpdate, ExecutionMode = TriggerExecutionMode.Python, ExecutionTime = TriggerExecutionTime.BeforeSaveObject, Binding = new IronPythonBinding() { Name = triggerName } });
			}
			TriggerDefinitions.UpdatePythonCode(parameters.Model, entityName, triggerName);
		}
        /// <summary>
        /// Adds the parameter entity and action for attaching timesheets to an existing invoice.
        /// The entity, its relation to APP_Invoice and its form are created together, and only when
        /// the entity is missing, so an existing entity is not revisited. The action and the
        /// default display property are applied on every run.
        /// </summary>
        public static void AddInvoiceAssignments(BatchParameters parameters)
        {
            string entityName = "APP_AssignTimesheetToInvoiceActionParam";

            ModelEntityBase entity;
            // TryGetValue both tests for the entity and returns the existing one, so entity is set
            // on either branch.
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {
                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = new Guid("0FD3E86A-F3E5-4965-998A-B84ACE63EAEC"),
                    InvariantFriendlyName = "Assign to Existing Outgoing Invoice",
                    Ownership = Ownership.ApplicationSpecific
                };
                parameters.Model.Entities.Add(entity);

                // Each parameter object points at one invoice. The back-reference name gives
                // APP_Invoice a collection of these parameter objects.
                entity.Relations.Add(new Relation { Name = "APP_Invoice", ElementGuid = new Guid("99FAFF02-3202-4157-8359-09EB54B0B614"), Target = parameters.Model.Entities["APP_Invoice"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Outgoing Invoice", BackReferenceName = "AssignTimesheetToInvoiceActionParams", BackReferenceInvariantFriendlyName = "AssignTimesheetToInvoiceActionParams" });

                // The form is created first and then set by name as the entity's default form.
                EntityViewDefinitions.CreateAssignTimesheetToInvoiceActionParamForm(parameters.Model);
                entity.DefaultFormName = "APP_AssignTimesheetToInvoiceActionParamForm";
            }

            // Sits outside the guard, so it runs on every pass whether or not the parameter entity
            // was just created.
            ActionDefinitions.CreateAssignTimesheetToInvoiceAction(parameters.Model);

            // Default DisplayProperty for Invoice
            parameters.Model.Entities["APP_Invoice"].Properties["APP_InvoiceNumber"].IsDefaultDisplayProperty = true;
        }
        
        /// <summary>
        /// Attaches a trigger to APP_Article whose execution time is before an update or delete,
        /// then passes it through UpdatePythonCode. As elsewhere, the add is skipped when a trigger
        /// of that name already exists.
        /// </summary>
        public static void AddArticleTrigger(BatchParameters parameters)
        {
            var triggerName = "APP_PreventChangeDeleteDefault";
            var entityName = "APP_Article";
            if (!parameters.Model.Entities[entityName].Triggers.Contains(triggerName))
            {
                parameters.Model.Entities[entityName].Triggers.Add(new Trigger() { Name = triggerName, ElementGuid = new Guid("A5D31B5E-A5EA-4CD1-9EB1-009EC7C48DC8"), InvariantFriendlyName = "Prevent change or deletion of default article", TriggerType = TriggerType.OnInsertUpdate, ExecutionMode = TriggerExecutionMode.Sql, ExecutionTime = TriggerExecutionTime.BeforeUpdateDeleteObject, Binding = new IronPythonBinding() { Name = triggerName } });
            }
            TriggerDefinitions.UpdatePythonCode(parameters.Model, entityName, triggerName);
        }

        /// <summary>
        /// Attaches a Python trigger to APP_Company that runs before an object is inserted, then
        /// passes it through UpdatePythonCode on every run.
        /// </summary>
        public static void AddCompanyTrigger(BatchParameters parameters)
        {
            var triggerName = "APP_InsertBeforeSaveTrigger";
            var entityName = "APP_Company";
            if (!parameters.Model.Entities[entityName].Triggers.Contains(triggerName))
            {
                parameters.Model.Entities[entityName].Triggers.Add(new Trigger() { Name = triggerName, ElementGuid = new Guid("10FCAB9F-3978-49F9-942D-8B204DCD054F"), InvariantFriendlyName = "Prevent creation of multiple companies", TriggerType = TriggerType.OnInsertUpdate, ExecutionMode = TriggerExecutionMode.Python, ExecutionTime = TriggerExecutionTime.BeforeInsertObject, Binding = new IronPythonBinding() { Name = triggerName } });
            }
            TriggerDefinitions.UpdatePythonCode(parameters.Model, entityName, triggerName);
        }

        /// <summary>
        /// Refreshes the invoice actions and hides the delete action from forms. Stores the invoice
        /// report definition as an APP_EntityViewReport row linked to the default invoice report
        /// list, then adds the action that creates the report. The report row has a fixed
        /// identifier, so each run finds and overwrites it instead of adding a duplicate.
        /// </summary>
        public static void UpdateInvoiceActions(BatchParameters parameters)
        {
            ActionDefinitions.UpdatePythonCode(parameters.Model, "APP_CreateInvoiceAction");

            ActionDefinitions.UpdatePythonCode(parameters.Model, "APP_DeleteInvoiceAction");
            // ShowInFormsExpression is set, to the constant expression False, only when the action
            // exists in the model, and then on every run.
            if (parameters.Model.Actions.Contains("APP_DeleteInvoiceAction"))
            {
                parameters.Model.Actions["APP_DeleteInvoiceAction"].ShowInFormsExpression = "False";
            }

            string entityViewReportName = "APP_InvoiceReport";
            string entityViewName = "APP_DefaultInvoiceReportList";
            Guid entityViewReportUuid = new Guid("604160E3-099C-43A6-83A7-8AF9D387270B");

            // Both parameters sit in one array shared by the two queries below; each query names
            // only the parameter it needs.
            var queryParameters = new QueryParameter[] { new QueryParameter("@Rid", entityViewReportUuid), new QueryParameter("@ListName", entityViewName) };
            // Finds the report row by its fixed identifier and the list by name; either may come
            // back null.
            var entityViewReport = parameters.DataContext.SelectSingle("From R In APP_EntityViewReport Where R.APP_EntityViewReportUuid = @Rid Select R", queryParameters);
            var entityView = parameters.DataContext.SelectSingle("From V In EntityView Where V.EntityViewName = @ListName Select V", queryParameters);
            byte[] reportDefinition;
            // Nothing is written unless the list exists and a definition named APP_InvoiceReport
            // is found. GetDefinition returns the bytes through the out parameter.
            if (entityView != null && ReportDefinitions.GetDefinition(entityViewReportName, out reportDefinition))
            {
                // A missing row is created with the same fixed identifier used in the lookup, so
                // the next run finds it. MarkAsNew flags it as a new object before the save.
                if (entityViewReport == null)
                {
                    entityViewReport = parameters.Model.Entities["APP_EntityViewReport"].CreateEntityObject<EntityObject>(entityViewReportUuid);
                    entityViewReport.MarkAsNew(true);
                }
                // These members are set on new and existing rows alike, so a rerun rewrites the
                // name, list, sort order and definition bytes.
                entityViewReport.SetMember("EntityViewReportName", entityViewReportName);
                // Stores an expression rather than plain text. For this report name the value
                // becomes =:Translate('Report.APP_InvoiceReport.Name').
                entityViewReport.SetMember("EntityViewReportInvariantFriendlyName", "=:Translate('Report." + entityViewReportName + ".Name')");
                entityViewReport.SetMember("EntityView", entityView);
                entityViewReport.SetMember("SortOrder", 0);
                entityViewReport.SetMember("ReportDefinition", reportDefinition);
                parameters.DataContext.SaveObject(entityViewReport);
            }

            // Creates the report action and then passes it by name to UpdatePythonCode.
            ActionDefinitions.CreateCreateInvoiceReportAction(parameters.Model);
            ActionDefinitions.UpdatePythonCode(parameters.Model, "APP_CreateInvoiceReportAction");
        }

        /// <summary>
        /// Fills the new APP_IsEuMember flag on countries that do not have it yet. Only rows where
        /// the flag is null are selected, so a country set once, whether by this step or by hand,
        /// is not changed again.
        /// </summary>
        public static void UpdateCountries(BatchParameters parameters)
        {
            string select =
                @"
				From C In APP_Country 
				Where C.APP_IsEuMember = Null
				Select C
				";

            // Matching is exact and case-sensitive against the text stored in APP_IsoCode. A code
            // outside this set, or one stored in lower case, gets false.
            var euMembersIsoCodes = new HashSet<string> { "BE", "BG", "CZ", "DK", "DE", "EE", "IE", "EL", "ES", "FR", "HR", "IT", "CY", "LV", "LT", "LU", "HU", "MT", "NL", "AT", "PL", "PT", "RO", "SI", "SK", "FI", "SE" };
            foreach (var country in parameters.DataContext.Select(select))
            {
                // The as cast yields null for a missing or non-text code, and Contains(null) on
                // this set returns false, so such a country is marked as not a member instead of
                // failing.
                country.SetMember("APP_IsEuMember", euMembersIsoCodes.Contains(country.GetMember("APP_IsoCode") as string));
                parameters.DataContext.SaveObject(country);
            }
        }
        
        /// <summary>
        /// Builds most of the invoicing model in one pass, entity by entity. It covers global
        /// settings columns and trigger, the invoice-number store, the country EU flag and the
        /// set-invoice-number parameter. It continues with company, unit, customer and project
        /// billing fields, a task display field and articles. It ends with invoice items and their
        /// triggers, new invoice fields and rules, create-invoice parameter fields and the
        /// article-selection parameter. Only the model changes here; the caller saves it
        /// afterwards.
        /// </summary>
        public static void AddInvoiceDetail(BatchParameters parameters)
        {
            var entityName = "APP_GlobalSettings";

            // Indexed directly, so APP_GlobalSettings must already be in the model. The
            // invoice-number, company, unit, article and parameter entities below are instead
            // created when absent.
            var entity = parameters.Model.Entities[entityName];
            var name = "APP_DisplayDeviatingRevenueAtInvoices";
            // Every property here follows one pattern: it is added with a fixed ElementGuid only
            // when no property of that name exists. Changing the settings in its initializer
            // therefore has no effect on a model that already has the property.
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("28A75223-7DF5-429C-8C87-D8F0A8E49DBA"), InvariantFriendlyName = "Display Deviating Net Revenue", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "False", IsNullable = true });
            }

            name = "APP_InvoiceNumberPrefixStructure";
            if (!entity.Properties.Contains(name))
            {
                // Holds an expression, not a literal prefix, of up to 1000 characters;
                // AddBaseDataEntries fills it with a date-based formula.
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("905A4D56-5FBD-4E5C-8DF3-22F85B25C86B"), InvariantFriendlyName = "Structure Invoice Number Prefix", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 1000, IsNullable = true });
            }

            name = "APP_NumberOfInvoiceSequenceDigits";
            if (!entity.Properties.Contains(name))
            {
                // Precision 2 with scale 0 allows whole numbers up to 99; AddBaseDataEntries sets
                // 3.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("CABD286F-4097-4420-989F-AD8D9509D84A"), InvariantFriendlyName = "Number of Digits in Invoice Sequence", Ownership = Ownership.ApplicationSpecific, Precision = 2, Scale = 0, IsNullable = true });
            }

            name = "APP_RestartInvoiceSequenceOnChange";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("3DC69402-A948-481D-A670-270BB3B7C0E5"), InvariantFriendlyName = "Restart Invoice Sequence on Change of Prefix", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "True", IsNullable = true });
            }

            // Rebuilt after the four properties exist, so the form can refer to them.
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_GlobalSettingsForm");

            // trigger
            var triggerName = "APP_BeforeSaveTrigger";
            if (!entity.Triggers.Contains(triggerName))
            {
                // The source is read by GetSource and set only when the trigger is created. No
                // UpdatePythonCode call follows, so an existing trigger of this name keeps its
                // current code.
                entity.Triggers.Add(new Trigger() {	Name = triggerName,	ElementGuid = new Guid("064C1F0D-870B-422F-8E6C-EA7CC812D8AD"),	InvariantFriendlyName = "GlobalSettingsBeforeSaveTrigger", TriggerType = TriggerType.OnInsertUpdate, ExecutionMode = TriggerExecutionMode.Python, ExecutionTime = TriggerExecutionTime.BeforeSaveObject, Binding = new IronPythonBinding() { Name = triggerName, SourceCode = TriggerDefinitions.GetSource(entityName, triggerName) } });
            }


            // Holds a prefix and the latest used sequence number. Unlike the other new entities,
            // it gets no friendly name here.
            entityName = "APP_InvoiceNumber";
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {
                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = new Guid("D1888E60-5DC9-41FB-9549-2E2D3D7D6556"),
                    Ownership = Ownership.ApplicationSpecific
                };
                // Added to the collection before its properties, which are then checked and added
                // on the entity either way.
                parameters.Model.Entities.Add(entity);

            }

            name = "APP_InvoiceNumberPrefix";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("F73B6737-AE3E-4C1A-88F3-DAB9AFABEC31"), InvariantFriendlyName = "Prefix", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            
            name = "APP_LatestSequenceNumber";
            if (!entity.Properties.Contains(name))
            {
                // Twelve digits, scale 0 and default 0, so a new prefix row starts from zero.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("BD7B048B-948B-4B96-9481-4B5FC65ED7EC"), InvariantFriendlyName = "Latest Sequence Number", Ownership = Ownership.ApplicationSpecific, Precision = 12, Scale = 0, IsNullable = true, DefaultValueExpression = "0" });
            }

            EntityViewDefinitions.CreateInvoiceNumberForm(parameters.Model);
            EntityViewDefinitions.CreateInvoiceNumberList(parameters.Model);
            // The default form and list are set only when empty, so a value chosen elsewhere
            // survives. The company and unit entities below overwrite theirs on every run.
            if (string.IsNullOrEmpty(entity.DefaultFormName))
            {
                entity.DefaultFormName = "APP_InvoiceNumberForm";
            }
            if (string.IsNullOrEmpty(entity.DefaultListName))
            {
                entity.DefaultListName = "APP_InvoiceNumberList";
            }

            // country
            entityName = "APP_Country";
            // APP_Country, APP_Customer, APP_Project, APP_Task and APP_Invoice are indexed
            // directly and must already exist; properties are only added to them.
            entity = parameters.Model.Entities[entityName];
            name = "APP_IsEuMember";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("B805C392-FACE-4949-9C38-69E3E1879DDD"), InvariantFriendlyName = "EU Member", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "False", IsNullable = true });
            }

            // Both the form and the default list are rebuilt so the EU flag appears in each.
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_CountryForm");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultCountryList");


			// Set Invoice Number Parameter
			entityName = "APP_SetInvoiceNumberParameter";
			// Unlike the entities around it, this one gets its properties, form, both actions and
			// default form only on creation. If it already exists the whole block is skipped, so
			// later changes inside it reach only models that lack the entity.
			if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
			{

				entity = new ModelEntity()
				{
					Name = entityName,
					ElementGuid = new Guid("3AAF8130-9B4E-4316-BFA8-773ECCB79332"),
					InvariantFriendlyName = "Set Invoice Number",
					Ownership = Ownership.ApplicationSpecific
				};
				parameters.Model.Entities.Add(entity);

				name = "APP_InvoiceNumberPrefix";
				if (!entity.Properties.Contains(name))
				{
					// The prefix is required here, while APP_InvoiceNumberPrefix on
					// APP_InvoiceNumber is nullable.
					entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("65170AE6-F8B0-4D37-810A-66096CEDF96A"), InvariantFriendlyName = "Prefix", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = false });
				}

				name = "APP_InvoiceSequence";
				if (!entity.Properties.Contains(name))
				{
					entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("0B23E90A-AF9D-447C-A7CA-ABEFEC8CA7AF"), InvariantFriendlyName = "Latest Sequence Number", Ownership = Ownership.ApplicationSpecific, Precision = 12, Scale = 0, IsNullable = true });
				}

				EntityViewDefinitions.CreateSetInvoiceNumberParameterForm(parameters.Model);
				// Both actions are created once, together with the parameter entity.
				ActionDefinitions.CreateSetInvoiceNumberAction(parameters.Model);
				ActionDefinitions.CreateSetInvoiceNumberAutomaticAction(parameters.Model);

				entity.DefaultFormName = "APP_SetInvoiceNumberParameterForm";
			}


			// company
			entityName = "APP_Company";
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {
                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = new Guid("871FE14E-CCFE-4669-9E07-245210F274C3"),
                    InvariantFriendlyName = "Company",
                    Ownership = Ownership.ApplicationSpecific
                };
                parameters.Model.Entities.Add(entity);
            }

            name = "APP_CompanyName";
            if (!entity.Properties.Contains(name))
            {
                // The only required company text field. The display-property flag is set after the
                // property is added to the entity, as for the other display properties in this
                // method.
                var companyNameProperty = new TextProperty() { Name = name, ElementGuid = new Guid("941AB02A-CEC3-43B8-9518-0A732671AEC3"), InvariantFriendlyName = "Company Name", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = false };
                entity.Properties.Add(companyNameProperty);
                companyNameProperty.IsDefaultDisplayProperty = true;
            }
            name = "APP_Street";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("6B03AC10-BB39-4734-B895-AF0100F063AD"), InvariantFriendlyName = "Street", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 200, IsNullable = true });
            }
            name = "APP_ZipCode";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("AF42ACE0-C06B-4A0F-B191-3AB22503D831"), InvariantFriendlyName = "ZIP Code", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            name = "APP_Town";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("06E20951-52E4-42C9-B13E-D1A0E97B26F6"), InvariantFriendlyName = "Town", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            name = "APP_Phone";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("07CA50F9-EE2B-4785-A174-ACCA37C29032"), InvariantFriendlyName = "Phone", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 25, IsNullable = true });
            }
            name = "APP_Website";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("5765A8D1-2CD7-4AFB-B7C0-E82D75744EBE"), InvariantFriendlyName = "Website", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 200, IsNullable = true });
            }
            name = "APP_Email";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("FF6814F8-A532-46C0-8F36-1756E648BCAA"), InvariantFriendlyName = "Email", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 254, IsNullable = true });
            }
            name = "APP_BankingInstitution";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("252C550A-62B6-40AF-B319-5F40CF73513D"), InvariantFriendlyName = "Banking Institution", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            name = "APP_BIC";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("771AE0B4-82F0-4BE4-AEC8-43F923771B66"), InvariantFriendlyName = "BIC", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            name = "APP_IBAN";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("62A0A462-4716-4A54-9653-344883F0E1CF"), InvariantFriendlyName = "IBAN", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            name = "APP_VatID";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("E96FAF76-9281-417F-BF8B-4B188F9D996F"), InvariantFriendlyName = "VAT ID", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 25, IsNullable = true });
            }
            name = "APP_CommercialRegNumber";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("0B217EDB-5413-4348-BB9D-B487D713F3FD"), InvariantFriendlyName = "Commercial Register Number", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 25, IsNullable = true });
            }
            name = "APP_CommercialRegCourt";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("52C80836-1D62-411B-BFAB-0710EE8849D8"), InvariantFriendlyName = "Commercial Register Court", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            name = "APP_Country";
            if (!entity.Relations.Contains(name))
            {
                // Each company must have a country; the back reference gives APP_Country a
                // Companies collection.
                entity.Relations.Add(new Relation { Name = name, ElementGuid = new Guid("BB9B43A2-0E1A-4FEB-929A-C9B3C1926105"), Target = parameters.Model.Entities["APP_Country"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Country", BackReferenceName = "Companies", BackReferenceInvariantFriendlyName = "Companies", IsNullable = false });
            }

            // Forms and lists are created before the defaults name them. These three defaults are
            // assigned unconditionally, so a rerun resets any other default form or list back to
            // these.
            EntityViewDefinitions.CreateCompanyForm(parameters.Model);
            EntityViewDefinitions.CreateCompanyList(parameters.Model);
            entity.DefaultFormName = "APP_CompanyForm";
            entity.DefaultListName = "APP_CompanyList";
            entity.DefaultRelationListName = "APP_CompanyList";


            // unit
            entityName = "APP_Unit";
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {

                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = new Guid("5BC7FAED-8E12-43CA-9B34-6AACE5F4AD30"),
                    InvariantFriendlyName = "Unit",
                    Ownership = Ownership.ApplicationSpecific
                };
                parameters.Model.Entities.Add(entity);

            }
            name = "APP_Code";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("CEE2AB27-2EC4-4D3A-8BDA-D103B7DF4F23"), InvariantFriendlyName = "Code", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = false });
            }
            name = "APP_Description";
            if (!entity.Properties.Contains(name))
            {
                // Nullable in storage but localized, and made required by the validation rule
                // below. Its friendly name is Name although the member is APP_Description.
                var unitDescriptionProperty = new TextProperty() { Name = name, ElementGuid = new Guid("75174FE2-23D7-4B9C-9B95-D117D0AF8151"), InvariantFriendlyName = "Name", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true };
                entity.Properties.Add(unitDescriptionProperty);
                unitDescriptionProperty.IsDefaultDisplayProperty = true;
                unitDescriptionProperty.IsLocalized = true;
            }
            var validationRuleName = "APP_ValidateDescription";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                // The condition holds only when APP_Description has text. An empty or null
                // description makes it false, which is the case the message describes.
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName, ElementGuid = new Guid("7440D1ED-8FBA-4590-8BBD-B6F85C63936B"), Condition = ":IsNullOrEmpty(Current.APP_Description) = False", IsDisabled = false, Message = "Name is a required field." });
            }
            name = "APP_IsHidden";
            if (!entity.Properties.Contains(name))
            {
                // Not nullable, with a default of False.
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("C3875902-9FC8-40F7-B313-2DD6BC8EC87B"), InvariantFriendlyName = "Hidden", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "False", IsNullable = false });
            }

            EntityViewDefinitions.CreateUnitForm(parameters.Model);
            EntityViewDefinitions.CreateUnitList(parameters.Model);
            entity.DefaultFormName = "APP_UnitForm";
            entity.DefaultListName = "APP_UnitList";
            entity.DefaultRelationListName = "APP_UnitList";

            // customer
            entityName = "APP_Customer";
            // The customer gets a billing email and a payment term in days. Projects get the same
            // pair further down, and the invoice default prefers the project's term over the
            // customer's.
            entity = parameters.Model.Entities[entityName];
            name = "APP_EmailBilling";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("D750A5E9-9E04-48B4-A06B-D93F6659F04A"), InvariantFriendlyName = "Email Billing", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 254, IsNullable = true });
            }
            name = "APP_PaymentTarget";
            if (!entity.Properties.Contains(name))
            {
                // Precision 5 with scale 0 gives whole days up to 99999.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("D0914188-1AB2-42C9-ACAB-1EFD5518D174"), InvariantFriendlyName = "Payment Term [Days]", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 0, IsNullable = true });
            }

            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_CustomerForm");

            // project
            entityName = "APP_Project";
            entity = parameters.Model.Entities[entityName];
            name = "APP_InvoiceFAO";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("CBA6B900-6011-49F3-9883-DDD57087567F"), InvariantFriendlyName = "Invoice FAO", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true });
            }
            name = "APP_InvoiceFAOActual";
            if (!entity.Properties.Contains(name))
            {
                // Resolves the addressee: the project's own value when it has text, otherwise the
                // customer's APP_InvoiceFAO. An empty project value with a customer value of
                // Accounts gives Accounts.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("5C51E322-01F8-41DC-A0B9-D175EE973072"), InvariantFriendlyName = "Invoice FAO", Ownership = Ownership.ApplicationSpecific, Formula = @":Iif(:IsNullOrEmpty(Current.APP_InvoiceFAO), Current.APP_Customer.APP_InvoiceFAO, Current.APP_InvoiceFAO)" });
            }
            name = "APP_EmailBilling";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("A355F0C0-B217-4550-9A19-B3E21B05C243"), InvariantFriendlyName = "Email Billing", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 254, IsNullable = true });
            }
            name = "APP_EmailBillingActual";
            if (!entity.Properties.Contains(name))
            {
                // Same fallback for the billing email: the project's value first, the customer's
                // when the project's is empty or null.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("F18168AE-0758-47CA-9B2F-05EBCC8E8C9C"), InvariantFriendlyName = "Invoice FAO", Ownership = Ownership.ApplicationSpecific, Formula = @":Iif(:IsNullOrEmpty(Current.APP_EmailBilling), Current.APP_Customer.APP_EmailBilling, Current.APP_EmailBilling)" });
            }
            name = "APP_PaymentTarget";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("43ACB3E6-911B-439F-9558-87FA78F270E8"), InvariantFriendlyName = "Payment Term [Days]", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 0, IsNullable = true });
            }

            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_ProjectForm");


            // task
            entityName = "APP_Task";
            entity = parameters.Model.Entities[entityName];
            name = "APP_CodeAndDescription";
            if (!entity.Properties.Contains(name))
            {
                // Shows the code alone when the description is empty, otherwise the code, a bar
                // and the description. Code A1 with description Setup gives A1 | Setup.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("62730A67-E42C-488C-87B8-7CD14C50243E"), InvariantFriendlyName = "Task", Ownership = Ownership.ApplicationSpecific, Formula = @":Iif(:IsNullOrEmpty(Current.APP_Description)=True, Current.APP_Code, Current.APP_Code + ' | ' + Current.APP_Description)" });
            }


            // article
            entityName = "APP_Article";
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {
                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = new Guid("705B185B-B62C-4AD5-AF24-4B432863CBD0"),
                    InvariantFriendlyName = "Article",
                    Ownership = Ownership.ApplicationSpecific
                };
                parameters.Model.Entities.Add(entity);

            }
            name = "APP_Code";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("DE164CAE-D999-48F0-80A9-BC9263B11F42"), InvariantFriendlyName = "Code", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = false });
            }
            name = "APP_ArticleName";
            if (!entity.Properties.Contains(name))
            {
                // The display property, and localized like the unit name; APP_ValidateArticleName
                // below makes it required.
                var articleNameProperty = new TextProperty() { Name = name, ElementGuid = new Guid("3579D1F4-80DB-44D8-8FAF-46E1955731F1"), InvariantFriendlyName = "Name", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true };
                entity.Properties.Add(articleNameProperty);
                articleNameProperty.IsDefaultDisplayProperty = true;
                articleNameProperty.IsLocalized = true;
            }
            validationRuleName = "APP_ValidateArticleName";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName, ElementGuid = new Guid("248FE0B3-191F-42C1-BC37-B5CAF0A54BFD"), Condition = ":IsNullOrEmpty(Current.APP_ArticleName) = False", IsDisabled = false, Message = "Name is a required field." });
            }
            name = "APP_ArticleDescription";
            if (!entity.Properties.Contains(name))
            {
                var articleDescriptionProperty = new TextProperty() { Name = name, ElementGuid = new Guid("7239E883-0863-447C-8E95-9F166470BF06"), InvariantFriendlyName = "Description", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 200, IsNullable = true };
                entity.Properties.Add(articleDescriptionProperty);
                articleDescriptionProperty.IsLocalized = true;
            }
            validationRuleName = "APP_ValidateArticleDescription";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                // Makes the localized description required even though its column is nullable.
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName,	ElementGuid = new Guid("9D3FE6E8-6240-43B2-9B23-95405874379D"),	Condition = ":IsNullOrEmpty(Current.APP_ArticleDescription) = False",	IsDisabled = false,	Message = "Description is a required field and will be added to the invoice item."  });
            }
            name = "APP_SortOrder";
            if (!entity.Properties.Contains(name))
            {
                // Two decimals allow placing an article between others, for example 1.5 between 1
                // and 2; the default articles use 1 and 2.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("6FB77C83-E67D-44B0-A9E7-03CF084E387C"), InvariantFriendlyName = "Sort Order", Ownership = Ownership.ApplicationSpecific, Precision = 18, Scale = 2, IsNullable = false, DefaultValueExpression = "0" });
            }
            name = "APP_Price";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("49326B64-8FAA-41B2-A21B-546BE73154B6"), InvariantFriendlyName = "Price", Ownership = Ownership.ApplicationSpecific, Precision = 18, Scale = 2, IsNullable = false });
            }
            name = "APP_VatRate";
            if (!entity.Properties.Contains(name))
            {
                // The rate is stored as a fraction, which the price formulas add to 1, and the P
                // format shows it as a percentage: 0.20 displays as 20 %. Precision 5 with scale 4
                // leaves one integer digit, so values go up to 9.9999.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("93B8C191-0FFA-4AA1-B37F-1F9F0B794CD9"), InvariantFriendlyName = "VAT [%]", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 4, IsNullable = false, FormatPattern = "P" });
            }
            name = "APP_IsHidden";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("EC953D5B-4E63-4F49-961B-2848495F02CB"), InvariantFriendlyName = "Hidden", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "False", IsNullable = false });
            }
            name = "APP_PriceVat";
            if (!entity.Properties.Contains(name))
            {
                // Gross unit price from net price and rate: 0.40 at 0.20 gives 0.40 × 1.20 = 0.48.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("5CCE89CD-8EB0-4F79-9558-4589618291F4"), InvariantFriendlyName = "Price (incl. VAT)", Ownership = Ownership.ApplicationSpecific, Formula = @"Current.APP_Price * (1 + Current.APP_VatRate)", FormatPattern = "#,##0.00" });
            }
            name = "APP_Unit";
            if (!entity.Relations.Contains(name))
            {
                // Every article needs a unit; the default articles use the hour and kilometer
                // units from AddBaseDataEntries.
                entity.Relations.Add(new Relation { Name = name, ElementGuid = new Guid("F0C50656-152F-4EE6-A4A5-76325DCE923A"), Target = parameters.Model.Entities["APP_Unit"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Unit", BackReferenceName = "Articles", BackReferenceInvariantFriendlyName = "Articles", IsNullable = false });
            }

            EntityViewDefinitions.CreateArticleForm(parameters.Model);
            EntityViewDefinitions.CreateArticleList(parameters.Model);
            EntityViewDefinitions.CreateArticleRelationList(parameters.Model);
            entity.DefaultFormName = "APP_ArticleForm";
            entity.DefaultListName = "APP_ArticleList";
            // Relation pickers use a separate list from the main article list.
            entity.DefaultRelationListName = "APP_ArticleRelationList";


            // invoicedetail
            entityName = "APP_InvoiceDetail";
            // An invoice item belongs to exactly one invoice and one unit, and optionally to a
            // task.
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {
                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = new Guid("E310375E-58A3-435C-A4ED-42040D73602C"),
                    InvariantFriendlyName = "Invoice Item",
                    Ownership = Ownership.ApplicationSpecific
                };
                parameters.Model.Entities.Add(entity);

            }
            name = "APP_Invoice";
            if (!entity.Relations.Contains(name))
            {
                // Required invoice link whose back reference gives each invoice an InvoiceDetails
                // collection. The task and unit relations reuse the same back-reference name on
                // their own targets.
                entity.Relations.Add(new Relation { Name = name, ElementGuid = new Guid("6D118AE5-57DF-4ACD-8BC0-A298B335C317"), Target = parameters.Model.Entities["APP_Invoice"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Outgoing Invoice", BackReferenceName = "InvoiceDetails", BackReferenceInvariantFriendlyName = "InvoiceDetails", IsNullable = false });
            }
            name = "APP_Task";
            if (!entity.Relations.Contains(name))
            {
                entity.Relations.Add(new Relation { Name = name, ElementGuid = new Guid("77596C41-B8D7-47A3-A8A6-42E808738317"), Target = parameters.Model.Entities["APP_Task"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Task", BackReferenceName = "InvoiceDetails", BackReferenceInvariantFriendlyName = "InvoiceDetails", IsNullable = true });
            }
            name = "APP_Unit";
            if (!entity.Relations.Contains(name))
            {
                entity.Relations.Add(new Relation { Name = name, ElementGuid = new Guid("6A8BF547-DD44-46FC-9FF1-CF3E3F15D632"), Target = parameters.Model.Entities["APP_Unit"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Unit", BackReferenceName = "InvoiceDetails", BackReferenceInvariantFriendlyName = "InvoiceDetails", IsNullable = false });
            }
            name = "APP_InvoiceDetailPosition";
            if (!entity.Properties.Contains(name))
            {
                // Position of the item on the invoice, as whole numbers up to 99999; the sort up
                // and down actions are created right after it.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("F8A709AC-D055-4428-9619-39E6E599B26B"), InvariantFriendlyName = "Pos.", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 0, IsNullable = false });
            }
            ActionDefinitions.CreateSortInvoiceDetailUpAction(parameters.Model);
            ActionDefinitions.CreateSortInvoiceDetailDownAction(parameters.Model);

            name = "APP_Description";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("E66F6BDF-52C9-45B0-B65B-418272708657"), InvariantFriendlyName = "Description", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 500, IsNullable = false });
            }
            name = "APP_Quantity";
            if (!entity.Properties.Contains(name))
            {
                // Defaults to 1 and allows two decimals up to 999999.99, so 1.5 hours can be
                // entered.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("E35B1ABF-6A0D-480D-9597-34A5B9551D3B"), InvariantFriendlyName = "Quantity", Ownership = Ownership.ApplicationSpecific, Precision = 8, Scale = 2, IsNullable = false, DefaultValueExpression = "1" });
            }
            name = "APP_Price";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("7EAB607E-0D3B-4C0B-B27C-F3635C9E8820"), InvariantFriendlyName = "Quantity", Ownership = Ownership.ApplicationSpecific, Precision = 18, Scale = 2, IsNullable = false });
            }
            name = "APP_VatRate";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("491D07BF-FDE0-43E0-B621-803D44D9002F"), InvariantFriendlyName = "Quantity", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 4, IsNullable = false, FormatPattern = "P" });
            }
            name = "APP_PriceSum";
            if (!entity.Properties.Contains(name))
            {
                // Net line total: a quantity of 2.5 at a price of 80 gives 200.00.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("722E7986-4C3A-45A0-BCA8-788521F13106"), InvariantFriendlyName = "Total", Ownership = Ownership.ApplicationSpecific, Formula = @"Current.APP_Quantity * Current.APP_Price", FormatPattern = "#,##0.00" });
            }
            name = "APP_PriceSumVat";
            if (!entity.Properties.Contains(name))
            {
                // Gross line total built on the net total: 200.00 at a rate of 0.20 gives 240.00.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("B9001A93-58AF-4467-A7A6-21C87930557E"), InvariantFriendlyName = "Total (incl. VAT)", Ownership = Ownership.ApplicationSpecific, Formula = @"Current.APP_PriceSum * (1 + Current.APP_VatRate)", FormatPattern = "#,##0.00" });
            }

            EntityViewDefinitions.CreateInvoiceDetailForm(parameters.Model);
            EntityViewDefinitions.CreateInvoiceDetailList(parameters.Model);
            entity.DefaultFormName = "APP_InvoiceDetailForm";
            entity.DefaultListName = "APP_InvoiceDetailList";

            // trigger
            triggerName = "APP_AfterSaveTrigger";
            // entityName is reassigned so the lookups below address the invoice item entity, which
            // entity still refers to.
            entityName = "APP_InvoiceDetail";
            if (!parameters.Model.Entities[entityName].Triggers.Contains(triggerName))
            {
                // Runs after a save, for deletes and updates. Its source is set at creation, and
                // UpdatePythonCode below also runs on every pass.
                parameters.Model.Entities[entityName].Triggers.Add(new Trigger() {	Name = triggerName,	ElementGuid = new Guid("5D43769A-EBC2-474B-A688-9D634813DBEB"),	InvariantFriendlyName = "InvoiceDetailAfterSaveTrigger", TriggerType = TriggerType.OnDeleteUpdate, ExecutionMode = TriggerExecutionMode.Python, ExecutionTime = TriggerExecutionTime.AfterSaveObject, Binding = new IronPythonBinding() { Name = triggerName, SourceCode = TriggerDefinitions.GetSource(entityName, triggerName) } });
            }
            TriggerDefinitions.UpdatePythonCode(parameters.Model, entityName, triggerName);

            // trigger
            triggerName = "APP_BeforeSaveOnInsertTrigger";
            entityName = "APP_InvoiceDetail";
            if (!parameters.Model.Entities[entityName].Triggers.Contains(triggerName))
            {
                // Runs before an item is inserted, with the same add-then-update pattern as the
                // trigger above.
                parameters.Model.Entities[entityName].Triggers.Add(new Trigger() {	Name = triggerName,	ElementGuid = new Guid("74EA6056-BFC3-49A3-A4C5-773E365F8916"),	InvariantFriendlyName = "InvoiceDetailBeforeSaveOnInsertTrigger", TriggerType = TriggerType.OnInsertUpdate, ExecutionMode = TriggerExecutionMode.Python, ExecutionTime = TriggerExecutionTime.BeforeInsertObject, Binding = new IronPythonBinding() { Name = triggerName, SourceCode = TriggerDefinitions.GetSource(entityName, triggerName) } });
            }
            TriggerDefinitions.UpdatePythonCode(parameters.Model, entityName, triggerName);


            // invoice
            entityName = "APP_Invoice";
            // entity now refers to the existing invoice entity for everything up to the
            // create-invoice parameter section.
            entity = parameters.Model.Entities[entityName];
            // Set on every run, overwriting any earlier default; the default is a translated text,
            // not a number.
            entity.Properties["APP_InvoiceNumber"].DefaultValueExpression = ":Translate('General.IsCreated')";
            name = "APP_ServiceStartDate";
            if (!entity.Properties.Contains(name))
            {
                // The default start is the first day of the previous month.
                // :AddMonths(:Today(),-1) steps back one month and :FirstOfMonth moves to day 1,
                // so any day of a month yields day 1 of the month before.
                entity.Properties.Add(new DateProperty() { Name = name, ElementGuid = new Guid("591D332D-2046-418D-ADCC-AF79A0517677"), InvariantFriendlyName = "Service Period Start", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = ":FirstOfMonth(:AddMonths(:Today(),-1))", IsNullable = true });
            }
            validationRuleName = "APP_ValidateServiceStartDate";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                // Required only for invoices dated from the cutoff in the condition onward; older
                // invoices pass even with an empty start.
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName, ElementGuid = new Guid("6A08D211-152C-413F-BEBF-99F445723BF1"), Condition = @"Current.InvoiceDate < :NewDate(2023,10,01) Or Current.APP_ServiceStartDate <> Null", IsDisabled = false, Message = "'Service Period Start' is a required field." });
            }
            name = "APP_ServiceEndDate";
            if (!entity.Properties.Contains(name))
            {
                // The default end is the day before the first of the current month, i.e. the last
                // day of the previous month. Together with the start default, this spans the whole
                // previous month.
                entity.Properties.Add(new DateProperty() { Name = name, ElementGuid = new Guid("259FECA2-A8FC-48CE-8274-86A42D016C6E"), InvariantFriendlyName = "Service Period End", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = ":AddDays(:FirstOfMonth(:Today()), -1)", IsNullable = true });
            }
            validationRuleName = "APP_ValidateServiceEndDate";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName, ElementGuid = new Guid("FB48B134-A425-421A-856A-150966193F00"), Condition = @"Current.InvoiceDate < :NewDate(2023,10,01) Or Current.APP_ServiceEndDate <> Null", IsDisabled = false, Message = "'Service Period End' is a required field." });
            }
            validationRuleName = "APP_ValidateServicePeriod";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                // Passes when there is no end date. With both dates set, an end before the start
                // fails, while equal dates pass, so a one-day period is allowed.
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName, ElementGuid = new Guid("FDD97A58-A7A8-4835-99E3-B3FDAEC2FE5F"), Condition = @"Current.APP_ServiceEndDate = Null Or (Current.APP_ServiceEndDate >= Current.APP_ServiceStartDate)", IsDisabled = false, Message = "'Service Period End' must not be before 'Service Period Start'." });
            }
            name = "APP_PaymentTarget";
            if (!entity.Properties.Contains(name))
            {
                // Defaults to the project's term when it has one, otherwise the term of the
                // project's customer. The evaluate expression is true only while the term is null
                // and a project is set.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("89FA72DD-FEE3-4AD1-A98C-5D9D8DEB2404"), InvariantFriendlyName = "Payment Term [Days]", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 0, IsNullable = true, DefaultValueExpression = @":Iif(Current.APP_Project.APP_PaymentTarget <> Null, Current.APP_Project.APP_PaymentTarget, Current.APP_Project.APP_Customer.APP_PaymentTarget)", EvaluateDefaultValueExpression = @":Iif(Current.APP_PaymentTarget = Null And Current.APP_Project <> Null, True, False)" });
            }
            name = "APP_Street";
            if (!entity.Properties.Contains(name))
            {
                // Street, ZIP code and town share one pattern. The default reads the customer's
                // value through the project, and the evaluate expression is true only while the
                // field is empty and a project is set.
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("23D77F96-E99F-420B-8A2A-C7FD4DE2B506"), InvariantFriendlyName = "Street", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 200, IsNullable = true, DefaultValueExpression = "Current.APP_Project.APP_Customer.APP_Street", EvaluateDefaultValueExpression = @":Iif(:IsNullOrEmpty(Current.APP_Street) And Current.APP_Project <> Null, True, False)" });
            }
            name = "APP_ZipCode";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("765C0397-85F6-48FF-BFB2-105B2DF45101"), InvariantFriendlyName = "ZIP Code", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true, DefaultValueExpression = "Current.APP_Project.APP_Customer.APP_ZipCode", EvaluateDefaultValueExpression = @":Iif(:IsNullOrEmpty(Current.APP_ZipCode) And Current.APP_Project <> Null, True, False)" });
            }
            name = "APP_Town";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("83622674-5283-423B-BDDC-209198703A70"), InvariantFriendlyName = "Town", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true, DefaultValueExpression = "Current.APP_Project.APP_Customer.APP_Town", EvaluateDefaultValueExpression = @":Iif(:IsNullOrEmpty(Current.APP_Town) And Current.APP_Project <> Null, True, False)" });
            }
            name = "APP_InvoiceFAO";
            if (!entity.Properties.Contains(name))
            {
                // Mirrors the project's APP_InvoiceFAOActual: the project's value if it has text,
                // otherwise the customer's.
                entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("E743E3C8-286E-450F-9F43-CBBFE16BC7A0"), InvariantFriendlyName = "Invoice FAO", Ownership = Ownership.ApplicationSpecific, MaxStorageSize = 100, IsNullable = true, DefaultValueExpression = @":Iif(:IsNullOrEmpty(Current.APP_Project.APP_InvoiceFAO), Current.APP_Project.APP_Customer.APP_InvoiceFAO, Current.APP_Project.APP_InvoiceFAO)", EvaluateDefaultValueExpression = @":Iif(:IsNullOrEmpty(Current.APP_InvoiceFAO) And Current.APP_Project <> Null, True, False)" });
            }
            name = "APP_DiscountPercentage";
            if (!entity.Properties.Contains(name))
            {
                // Discount rate as a fraction shown as a percentage; 0.03 displays as 3 %.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("700051EF-D2F1-4C33-98B4-4225DD35028E"), InvariantFriendlyName = "Discount [%]", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 4, IsNullable = true, FormatPattern = "P" });
            }
            name = "APP_DiscountDays";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("1804D13E-7039-44AC-9895-43E19BFFFFE9"), InvariantFriendlyName = "Discount [Days]", Ownership = Ownership.ApplicationSpecific, Precision = 3, Scale = 0, IsNullable = true });
            }
            validationRuleName = "APP_ValidateDiscountDays";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                // Passes when either value is missing. With both set, the term must be at least
                // the discount days: a term of 30 with 10 discount days passes, a term of 10 with
                // 30 discount days fails.
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName, ElementGuid = new Guid("73ED69FF-6F92-42A3-8FBF-28AF2790F011"), Condition = @"Current.APP_PaymentTarget = Null Or Current.APP_DiscountDays = Null Or Current.APP_PaymentTarget >= Current.APP_DiscountDays", IsDisabled = false, Message = "'Payment Term [Days]' must be >= 'On Payment Within [Days]'" });
            }
            name = "APP_Country";
            if (!entity.Relations.Contains(name))
            {
                entity.Relations.Add(new Relation { Name = name, ElementGuid = new Guid("6A4644CC-8595-4ADE-9C55-BFD260550194"), Target = parameters.Model.Entities["APP_Country"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Country", BackReferenceName = "Invoices", BackReferenceInvariantFriendlyName = "Invoices", IsNullable = true, DefaultValueExpression = "Current.APP_Project.APP_Customer.APP_Country", EvaluateDefaultValueExpression = @":Iif(Current.APP_Country = Null And Current.APP_Project <> Null, True, False)" });
            }

            validationRuleName = "APP_ValidateDiscountData";
            if (!entity.ValidationRules.Contains(validationRuleName))
            {
                // Discount days and percentage must be both filled or both empty; filling only one
                // fails.
                entity.ValidationRules.Add(new ValidationRule() {	Name = validationRuleName, ElementGuid = new Guid("991EE6FD-BF2D-4F47-B671-26E8670FBEC1"), Condition = @"(Current.APP_DiscountDays = Null And Current.APP_DiscountPercentage = Null) Or (Current.APP_DiscountDays <> Null And Current.APP_DiscountPercentage <> Null)", IsDisabled = false, Message = "Input for discount is not complete." });
            }
            name = "APP_DiscountDueDate";
            if (!entity.Properties.Contains(name))
            {
                // The invoice date plus the discount days, or plus 0 when none are set, so without
                // a discount the due date equals the invoice date.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("DC94FCAB-61D9-43E9-A9F3-DB90BBCA08D0"), InvariantFriendlyName = "Discount Due Date", Ownership = Ownership.ApplicationSpecific, Formula = @":AddDays(Current.APP_InvoiceDate, :Iif(Current.DiscountDays <> Null, Current.DiscountDays, 0))" });
            }
            name = "APP_GrossRevenue";
            if (!entity.Properties.Contains(name))
            {
                // A stored value, not a calculated one; the invoice-level formulas below read it.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("F9A8DDA1-5008-4E71-86FE-BBEC379E1E89"), InvariantFriendlyName = "Gross Revenue", Ownership = Ownership.ApplicationSpecific, Precision = 18, Scale = 2, IsNullable = true });
            }
            name = "APP_InvoiceDetailCount";
            if (!entity.Properties.Contains(name))
            {
                // A stored count of items on the invoice, defaulting to 0.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("0FE4AFD2-5600-4319-83D9-11D56D665652"), InvariantFriendlyName = "Invoice Detail Count", Ownership = Ownership.ApplicationSpecific, Precision = 5, Scale = 0, FormatPattern = "#", IsNullable = true, DefaultValueExpression = "0" });
            }
            name = "APP_ReadOnlyGrossRevenueWithDiscount";
            if (!entity.Properties.Contains(name))
            {
                // Gross revenue reduced by the discount rate when one is set: 1000.00 at 0.02
                // gives 980.00. Without a rate it equals the gross revenue.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("B2B3CEEB-5EB7-477D-8D82-EDA9D5657D1D"), InvariantFriendlyName = "Discounted Gross Revenue", Ownership = Ownership.ApplicationSpecific, Formula = @":Iif(Current.APP_DiscountPercentage = Null, Current.APP_GrossRevenue, Current.APP_GrossRevenue * (1 - Current.APP_DiscountPercentage))" });
            }
            name = "APP_ReadOnlyVat";
            if (!entity.Properties.Contains(name))
            {
                // Zero when there is no gross revenue, when it is 0, or when DeviatingRevenue is
                // set. Otherwise it is gross revenue minus APP_ReadOnlyRevenue, for example
                // 1190.00 minus 1000.00 gives 190.00.
                entity.Properties.Add(new CalculatedProperty() { Name = name, ElementGuid = new Guid("61D9D433-376C-461D-A6DB-C2E33F21A54D"), InvariantFriendlyName = "VAT", Ownership = Ownership.ApplicationSpecific, Formula = @":Iif(Current.APP_GrossRevenue = Null Or Current.APP_GrossRevenue = 0 Or Current.DeviatingRevenue <> Null, 0, Current.APP_GrossRevenue - Current.APP_ReadOnlyRevenue)" });
            }
            name = "APP_InvoiceIsSent";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("08C23EF7-779C-47D4-9D2B-DD07E2EFB0DD"), InvariantFriendlyName = "Invoice Sent", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "False", IsNullable = true });
            }
            name = "APP_PaymentAmount";
            if (!entity.Properties.Contains(name))
            {
                // Without a discount the default is the full gross revenue. With a discount it is
                // the discounted amount if payment came on or before the discount due date,
                // otherwise the full gross: 1190.00 at 0.03 paid in time gives 1154.30. The
                // evaluate expression is true only once a received date exists and no amount is
                // set.
                entity.Properties.Add(new NumericProperty() { Name = name, ElementGuid = new Guid("85804E88-E1D5-4ECB-BFA9-374C615C81B3"), InvariantFriendlyName = "Payment Amount", Ownership = Ownership.ApplicationSpecific, Precision = 18, Scale = 2, IsNullable = true, DefaultValueExpression = @":Iif(Current.APP_DiscountPercentage = Null, Current.APP_GrossRevenue, :Iif(Current.APP_PaymentReceivedOn <= Current.APP_DiscountDueDate, Current.APP_ReadOnlyGrossRevenueWithDiscount, Current.APP_GrossRevenue))", EvaluateDefaultValueExpression = @":Iif(Current.APP_PaymentAmount = Null And Current.APP_PaymentReceivedOn <> Null, True, False)" });
            }
            name = "APP_IncludeTimesheetsOnReport";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("17791C3F-5936-4DAB-AAD3-AB3A749B64CB"), InvariantFriendlyName = "Incl. Timesheets on Invoice Document", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "True", IsNullable = true });
            }
            name = "APP_InvoiceNumberIsSet";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("90C824BF-B160-4F34-B8DA-67788C653DB4"), InvariantFriendlyName = "InvoiceNumberIsSet", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "False", IsNullable = true });
            }

            // Rebuilt after all the new invoice fields exist, so the form and list can refer to
            // them.
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_InvoiceForm");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultInvoiceList");

            // trigger
            triggerName = "APP_InsertUpdateBeforeSaveTrigger";
            if (!entity.Triggers.Contains(triggerName))
            {
                // SourceCode is not set here; UpdatePythonCode is called next on every run.
                entity.Triggers.Add(new Trigger() {	Name = triggerName, ElementGuid = new Guid("CD34E2DF-5C7B-4AF9-8784-DA3EB13FEA37"), InvariantFriendlyName = "InvoiceInsertUpdateBeforeSaveTrigger", TriggerType = TriggerType.OnInsertUpdate, ExecutionMode = TriggerExecutionMode.Python, ExecutionTime = TriggerExecutionTime.BeforeSaveObject, Binding = new IronPythonBinding() { Name = triggerName } });
            }
            TriggerDefinitions.UpdatePythonCode(parameters.Model, entityName, triggerName);

            // create invoice params
            entityName = "APP_CreateInvoiceParameter";
            // Indexed directly, so this entity and its APP_InvoiceDescription and
            // APP_InvoiceNumber properties must already be in the model.
            entity = parameters.Model.Entities[entityName];
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_CreateInvoiceParameterForm");
            entity.Properties["APP_InvoiceDescription"].IsNullable = true;  // deviating nullable so that create without PDF generation is possible
            entity.Properties["APP_InvoiceNumber"].DefaultValueExpression = ":Translate('General.IsCreated')"; // deviating defaults to be set once an automatic invoice number is chosen 
            name = "APP_ServiceStartDate";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new DateProperty() { Name = name, ElementGuid = new Guid("C77BC378-E565-4F79-A2DD-3CDF96CF6A0D"), InvariantFriendlyName = "Service Period Start", Ownership = Ownership.ApplicationSpecific, IsNullable = true });
            }
            name = "APP_ServiceEndDate";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new DateProperty() { Name = name, ElementGuid = new Guid("86FA15BF-A251-48B8-ADB2-87FAF9992398"), InvariantFriendlyName = "Service Period End", Ownership = Ownership.ApplicationSpecific, IsNullable = true });
            }
            name = "APP_InvoiceNumberIsSet";
            if (!entity.Properties.Contains(name))
            {
                entity.Properties.Add(new BooleanProperty() { Name = name, ElementGuid = new Guid("90842CA2-B452-4F73-AA2B-1CB9FF2F4D22"), InvariantFriendlyName = "InvoiceNumberIsSet", Ownership = Ownership.ApplicationSpecific, DefaultValueExpression = "False", IsNullable = true });
            }


            // set article action
            entityName = "APP_SetArticleToInvoiceDetailActionParam";
            // Parameter object for picking one article for an invoice item, with a required
            // relation to APP_Article.
            if (!parameters.Model.Entities.TryGetValue(entityName, out entity))
            {
                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = new Guid("2A8B6336-BE88-44A4-AF4C-E1B6079A9423"),
                    InvariantFriendlyName = "Select Article",
                    Ownership = Ownership.ApplicationSpecific
                };
                parameters.Model.Entities.Add(entity);

            }
            name = "APP_Article";
            if (!entity.Relations.Contains(name))
            {
                entity.Relations.Add(new Relation { Name = name, ElementGuid = new Guid("ABE07E2E-36DD-4D5B-A74B-ACCC90BBEEDC"), Target = parameters.Model.Entities["APP_Article"], Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Article", BackReferenceName = "SetArticleToInvoiceDetailActionParams", BackReferenceInvariantFriendlyName = "SetArticleToInvoiceDetailActionParams", IsNullable = false });
            }

            EntityViewDefinitions.CreateSetArticleToInvoiceDetailActionParamForm(parameters.Model);
            // Creates the list that UpdateInvoiceActions later looks up by name to attach the
            // invoice report.
            EntityViewDefinitions.CreateDefaultInvoiceReportList(parameters.Model);
            entity.DefaultFormName = "APP_SetArticleToInvoiceDetailActionParamForm";

            // Created last, once the parameter entity, its form and APP_Article all exist.
            ActionDefinitions.CreateSetArticleToInvoiceDetailAction(parameters.Model);
        }

        /// <summary>
        /// Ensures three entries in the Accounting section of the BaseData module, opening the
        /// article, unit and company lists. Each command is looked up by name, section and module
        /// and reused if found, otherwise a new instance is made. A rerun therefore updates rather
        /// than duplicates, and all fields are overwritten.
        /// </summary>
        public static void AddNavigationCommands(BatchParameters parameters)
        {
            // article
            var navigationSection = parameters.DataContext.SelectSingle("From U In SYS_NavigationSection Where U.SYS_NavigationSectionName = 'Accounting' And U.SYS_UIModule.SYS_UIModuleName = 'BaseData' Select U");
            // Typed dynamic so members such as NavigationCommandName can be set by name through
            // the dynamic binder. The ?? falls back to a new SYS_NavigationCommand when the query
            // returns null.
            dynamic navigationCommand = parameters.DataContext.SelectSingle("From U In SYS_NavigationCommand Where U.SYS_NavigationCommandName = 'Article' And U.SYS_NavigationSection.SYS_NavigationSectionName = 'Accounting' And U.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'BaseData' Select U") ?? parameters.DataContext.Model.Entities["SYS_NavigationCommand"].NewInstance();
            navigationCommand.NavigationCommandName = "Article";
            navigationCommand.NavigationCommandInvariantFriendlyName = "=:Translate('Navigation.BaseData.Accounting.Article')";
            // Sort orders 40, 50 and 60 place article, unit and company in that order.
            navigationCommand.SortOrder = 40;
            navigationCommand.ApplicationPartTypeName = "DaldaVia.Windows.Controls.ModelEntityControls.NamedList";
            // All three commands share the section found once above.
            navigationCommand.NavigationSection = navigationSection;
            // The configuration names the model entity whose list the command opens; only
            // ModelEntityName differs between the three.
            navigationCommand.Configuration = @"<NamedListConfiguration ModelEntityName=""APP_Article"" xmlns=""http://www.daldavia.com/2009/ui/controls"" />";
            parameters.DataContext.SaveObject(navigationCommand);


            // unit
            navigationCommand = parameters.DataContext.SelectSingle("From U In SYS_NavigationCommand Where U.SYS_NavigationCommandName = 'Unit' And U.SYS_NavigationSection.SYS_NavigationSectionName = 'Accounting' And U.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'BaseData' Select U") ?? parameters.DataContext.Model.Entities["SYS_NavigationCommand"].NewInstance();
            navigationCommand.NavigationCommandName = "Unit";
            navigationCommand.NavigationCommandInvariantFriendlyName = "=:Translate('Navigation.BaseData.Accounting.Unit')";
            navigationCommand.SortOrder = 50;
            navigationCommand.ApplicationPartTypeName = "DaldaVia.Windows.Controls.ModelEntityControls.NamedList";
            navigationCommand.NavigationSection = navigationSection;
            navigationCommand.Configuration = @"<NamedListConfiguration ModelEntityName=""APP_Unit"" xmlns=""http://www.daldavia.com/2009/ui/controls"" />";
            parameters.DataContext.SaveObject(navigationCommand);


            // company
            navigationCommand = parameters.DataContext.SelectSingle("From U In SYS_NavigationCommand Where U.SYS_NavigationCommandName = 'Company' And U.SYS_NavigationSection.SYS_NavigationSectionName = 'Accounting' And U.SYS_NavigationSection.SYS_UIModule.SYS_UIModuleName = 'BaseData' Select U") ?? parameters.DataContext.Model.Entities["SYS_NavigationCommand"].NewInstance();
            navigationCommand.NavigationCommandName = "Company";
            navigationCommand.NavigationCommandInvariantFriendlyName = "=:Translate('Navigation.BaseData.Accounting.Company')";
            navigationCommand.SortOrder = 60;
            navigationCommand.ApplicationPartTypeName = "DaldaVia.Windows.Controls.ModelEntityControls.NamedList";
            navigationCommand.NavigationSection = navigationSection;
            navigationCommand.Configuration = @"<NamedListConfiguration ModelEntityName=""APP_Company"" xmlns=""http://www.daldavia.com/2009/ui/controls"" />";
            parameters.DataContext.SaveObject(navigationCommand);

        }

        /// <summary>
        /// Writes default invoice settings into the global settings row and seeds two units and two
        /// articles. The query ignores permissions, and Single() throws unless exactly one settings
        /// row comes back. The settings are overwritten on every run, while units and articles are
        /// created only when their code is not found.
        /// </summary>
        public static void AddBaseDataEntries(BatchParameters parameters)
		{
			// Add defaults
			var globalSettings = parameters.DataContext.Select("From G In GlobalSettings Select G", null,
				new DaldaVia.Data.Database.SelectSettings { IgnorePermissions = true, IgnoreMemberPermissions = true }, null).Single();
			
			globalSettings.SetMember("APP_DisplayDeviatingRevenueAtInvoices", false);
			// Prefix formula based on the invoice date: the year, a dash, the two-digit month and
			// a dash. An invoice dated in March of year Y gets Y-03-.
			globalSettings.SetMember("APP_InvoiceNumberPrefixStructure", ":FormatDate(@InvoiceDate, \"yyyy\") + '-' + :FormatDate(@InvoiceDate, \"MM\") + '-'");
			// Three sequence digits, inside the 0 to 99 range the column allows.
			globalSettings.SetMember("APP_NumberOfInvoiceSequenceDigits", 3);
			globalSettings.SetMember("APP_RestartInvoiceSequenceOnChange", true);

			// Saved on every run, so values edited in the application are replaced with these
			// defaults.
			parameters.DataContext.SaveObject(globalSettings);

			// CreateUnit returns the existing unit when its code is found, so the articles below
			// link to the same hour and kilometer rows on every run.
			var hour = CreateUnit(parameters, "hour", "h", "h", false);
			var kilometer = CreateUnit(parameters, "kilometer", "km", "km", false);

			// Service time at price 0.0 per hour, sort order 1 and rate 0.20; travel costs at 0.40
			// per kilometer, sort order 2 and rate 0.20. Articles that already exist are left
			// unchanged.
			CreateArticle(parameters, "serviceTime", "Service", "Dienstleistung", "Service", "Dienstleistung", hour, 0.0, 1, 0.20, false);
			CreateArticle(parameters, "travelCosts", "Travel Costs", "Reisekosten", "Travel Costs", "Reisekosten", kilometer, 0.40, 2, 0.20, false);
		}

		/// <summary>
		/// Finds a unit by code or creates it. A new unit is saved with the English name, read
		/// back, given English and German localized names for the cultures the model has, then
		/// saved again. An existing unit is returned unchanged, so the names and hidden flag apply
		/// only on creation.
		/// </summary>
		private static EntityObject CreateUnit(BatchParameters parameters, string code, string nameEN, string nameDE, bool isHidden)
		{
			var dataContext = parameters.DataContext;

			var query = @"From A In APP_Unit Where A.APP_Code = @Code Select A";
			var entityObject = dataContext.SelectSingle(query, new[] { new QueryParameter("Code", code) });
			
			if (entityObject == null)
			{
				entityObject = dataContext.Model.Entities["APP_Unit"].NewInstance();
				entityObject.SetMember("Code", code);
				entityObject.SetMember("Description", nameEN);
				entityObject.SetMember("IsHidden", isHidden);

				dataContext.SaveObject(entityObject);

				// Read back after the first save and its localized values loaded, before the
				// per-culture names are set on LocalizedPropertyValues.
				entityObject = dataContext.SelectSingle(query, new[] { new QueryParameter("Code", code) });
				dataContext.ReadLocalizedTextValues(entityObject);

				// Each culture is written only when the model defines it.
				if (dataContext.Model.Cultures.Contains("en")) entityObject.LocalizedPropertyValues["Description"].Localizations["en"].Value = nameEN;
				if (dataContext.Model.Cultures.Contains("de")) entityObject.LocalizedPropertyValues["Description"].Localizations["de"].Value = nameDE;

				dataContext.SaveObject(entityObject);
			}

			// Returns the row read back after saving on the create path, or the row the first
			// query found otherwise.
			return entityObject;
		}

		/// <summary>
		/// Same find-or-create pattern as CreateUnit, with a localized name and description.
		/// Nothing is returned, and an article already present by code is not changed.
		/// </summary>
		private static void CreateArticle(
			BatchParameters parameters, 
			string code, 
			string nameEN,
			string nameDE,
			string descriptionEN,
			string descriptionDE,
			EntityObject unit, 
			double price, 
			int sortOrder,
			double vatRate,
			bool isHidden)
		{
			var dataContext = parameters.DataContext;

			var query = @"From A In APP_Article Where A.APP_Code = @Code Select A";
			var entityObject = dataContext.SelectSingle(query, new[] { new QueryParameter("Code", code) });

			if (entityObject == null)
			{
				entityObject = dataContext.Model.Entities["APP_Article"].NewInstance();
				entityObject.SetMember("Code", code);
				entityObject.SetMember("ArticleName", nameEN);
				entityObject.SetMember("ArticleDescription", descriptionEN);
				// Links the unit row returned by CreateUnit.
				entityObject.SetMember("Unit", unit);
				entityObject.SetMember("Price", price);
				entityObject.SetMember("SortOrder", sortOrder);
				entityObject.SetMember("VatRate", vatRate);
				entityObject.SetMember("IsHidden", isHidden);

				dataContext.SaveObject(entityObject);

				// Same read-back-then-localize sequence as in CreateUnit.
				entityObject = dataContext.SelectSingle(query, new[] { new QueryParameter("Code", code) });
				dataContext.ReadLocalizedTextValues(entityObject);

				// German values are set before English ones; each block runs only when that
				// culture is in the model.
				if (dataContext.Model.Cultures.Contains("de"))
				{
					entityObject.LocalizedPropertyValues["ArticleName"].Localizations["de"].Value = nameDE;
					entityObject.LocalizedPropertyValues["ArticleDescription"].Localizations["de"].Value = descriptionDE;
				}

				if (dataContext.Model.Cultures.Contains("en"))
				{
					entityObject.LocalizedPropertyValues["ArticleName"].Localizations["en"].Value = nameEN;
					entityObject.LocalizedPropertyValues["ArticleDescription"].Localizations["en"].Value = descriptionEN;
				}

				dataContext.SaveObject(entityObject);
			}
		}
		
		/// <summary>
		/// Rebuilds the two budgetary control list definitions by name.
		/// </summary>
		public static void UpdateBudgetaryControlLists(BatchParameters parameters)
		{
			EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_BudgetaryControlOfProjectsList");
			EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_BudgetaryControlOfTasksList");
		}

		#endregion
		
		#region Fixes
		
		/// <summary>
		/// Returns the three batch methods in this order: the invoicing changes, the minor updates,
		/// then the view and action update.
		/// </summary>
		public static BatchDelegate[] CreateBatches()
		{
			return new BatchDelegate[]
			{
				InvoiceFeatureChanges,
				MinorUpdates,
				ViewAndActionUpdate202311
			};
		}
		
		/// <summary>
		/// Adds the weekly hours back-reference list, the formatting profile trigger and one text
		/// property on global settings. The property is added only when absent.
		/// </summary>
		[Batch("778D769A-D3A5-4D66-8C23-B75F0FC5F2DF", BatchMode.ExecuteAlways)]
		public static void MinorUpdates(BatchParameters parameters)
		{
			AddWeeklyHoursOfWorkBackRefList(parameters);		
			AddFormattingProfileTrigger(parameters);

			// Indexed directly, so APP_GlobalSettings must exist in the model.
			ModelEntityBase entity = parameters.Model.Entities["APP_GlobalSettings"];
			string name = "APP_DeviatingUserManagementListName";
			if (!entity.Properties.Contains(name))
			{
				// Up to 100 characters and nullable, so it may stay empty.
				entity.Properties.Add(new TextProperty() { Name = name, ElementGuid = new Guid("8C81CEE4-4DCE-4F13-9E07-1ED5A4E2FC91"), Ownership = Ownership.ApplicationSpecific, InvariantFriendlyName = "Deviating List for User Management in Account Information", MaxStorageSize = 100, IsNullable = true });
			}
		}

		/// <summary>
		/// Re-applies the create-invoice action code and rebuilds the article form and the
		/// article-selection form, all of which the invoicing batch creates.
		/// </summary>
		[Batch("AAC65E68-3DCA-498A-86DF-48553C907652", BatchMode.ExecuteAlways)]
		public static void ViewAndActionUpdate202311(BatchParameters parameters)
		{
			// InvoiceFeatureChanges also calls this through UpdateInvoiceActions; this separate
			// batch passes the action through UpdatePythonCode once more.
			ActionDefinitions.UpdatePythonCode(parameters.Model, "APP_CreateInvoiceAction");
			EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_ArticleForm");
			EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_SetArticleToInvoiceDetailActionParamForm");
		}

		#endregion Fixes

		#endregion

	}
}
