/*
 * Adds predefined list and form entity views to a Model by name and keeps their markup in step
 * with the stored definitions. Each Create method checks Model.EntityViews for one fixed view
 * name. Only when that name is absent does it build an EntityView with that name, a list or form
 * type name and a target entity taken from Model.Entities, fill ConfigurationMarkup from
 * GetDefinition, and add the view. GetDefinition is the single source of markup on every path and
 * asks DaldaVia.UI.Common's GetDefinition twice, first with this class's type and then without
 * one. CreateEntityViewsThatDoNotExist runs most creators in one fixed sequence. UpdateAllChanged,
 * UpdateDefinition and two creators with an else branch overwrite the markup of views that already
 * exist.
 */
namespace DaldaVia.Programmability.DataModel.EntityViews
 {
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Text;
    using global::System.Threading.Tasks;
    using global::System.Xml.Linq;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// Creates and updates the predefined entity views.
    /// </summary>
    public static class EntityViewDefinitions
    {
        /// <summary>
        /// Gets the entity view definition.
        /// </summary>
        /// <param name="entityViewName">Name of the entity view.</param>
        /// <returns></returns>
        public static string GetDefinition(string entityViewName)
        {
            // Starts as null and is passed as the out argument of both lookups. It is returned as
            // null only if neither lookup finds the markup, and callers copy the result straight
            // into ConfigurationMarkup, so a null here becomes the view's markup.
            string xml = null;

            // The first lookup passes this class's type, and only its Boolean result decides
            // whether the second lookup runs. Example: a name this call resolves returns true, so
            // its xml is returned at once. A name it does not resolve returns false and leads to
            // the second call.
            if (!DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.GetDefinition(entityViewName, out xml, typeof(EntityViewDefinitions)))
            {
                // The second lookup passes null instead of a type (the UI.Common markup), and its
                // return value is ignored. Whatever it assigns to xml becomes the result, possibly
                // null.
                DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.GetDefinition(entityViewName, out xml, null);
            }

            // There is no caching. Every creator, UpdateDefinition and each pass of
            // UpdateAllChanged repeats both lookups for the name it asks about.
            return xml;
        }

        /// <summary>
        /// Updates the definition.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="entityViewName">Name of the entity view.</param>
        public static void UpdateDefinition(Model model, string entityViewName)
        {
            // Overwrites the markup unconditionally. Unlike UpdateAllChanged it does not compare
            // with the current markup, does not check Ownership and writes no log entry.
            var definition = GetDefinition(entityViewName);
            // The view is fetched by name through the indexer, so it must already exist.
            // CreateInvoiceDetailList calls this method only in its else branch, after Contains
            // has reported the name as present.
            var entityView = model.EntityViews[entityViewName];
            // Only the markup changes. The existing view keeps its name, type name and target
            // entity, so this cannot switch a list to a form or retarget it.
            entityView.ConfigurationMarkup = definition;
        }

        /// <summary>
        /// Brings every programmable view's markup in line with GetDefinition. It writes only where
        /// the text differs, so unchanged views are neither touched nor logged. Failures are
        /// isolated per view, so one bad definition does not stop the loop.
        /// </summary>
        public static void UpdateAllChanged(Model model)
        {
            // Only views whose Ownership is Programmable are visited. Views of any other ownership
            // keep their markup even when a definition exists for their name. The loop body
            // changes only each view's ConfigurationMarkup, never the EntityViews collection being
            // enumerated.
            foreach (var entityView in 
                model.EntityViews.Where(x => x.Ownership == Ownership.ApplicationSpecific))
            {
                // The try sits inside the loop, so an exception from one view's lookup or
                // assignment is logged and the next view is still processed. Example: with three
                // programmable views where the second lookup throws, the first and third are still
                // compared and updated, and exactly one warning is written.
                try
                {
                    // Keyed by the view's own name, so a view added by any creator below is
                    // compared against the same definition name it was created from.
                    var xml = GetDefinition(entityView.Name);

                    // This is ordinal string inequality, so any difference counts as a change,
                    // even whitespace or line endings. A null definition compared with non-null
                    // stored markup also counts as a change, and null is then written over the
                    // stored markup.
                    if (entityView.ConfigurationMarkup != xml) 
                    { 
                        // The info entry is written before the assignment. The log therefore names
                        // the view even if the assignment that follows throws and the warning
                        // below is logged too.
                        Logger.Write(LogLevel.Info, "Updating entity view: {0}", entityView.Name);
                        entityView.ConfigurationMarkup = xml; 
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged, not its type or stack. If the failure
                    // happened during the lookup, the view keeps its previous markup.
                    Logger.Write(LogLevel.Warning, "Failed to updated entityview '{0}': {1}", entityView.Name, ex.Message);
                }
            }
        }

        /// <summary>
        /// Creates the budgetary control of projects list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateBudgetaryControlOfProjectsList(Model targetModel)
        {
            // Existence is checked by view name only. If a view with this name already exists, its
            // markup, type and target stay untouched, so calling this repeatedly adds the view at
            // most once and never refreshes it.
            if (!targetModel.EntityViews.Contains("APP_BudgetaryControlOfProjectsList"))
            {
                // The new view is fully configured before Add, so this method never puts a view
                // into the model that lacks its name, type name, target or markup.
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                // Name is assigned first because the markup lookup further down reads
                // entityView.Name rather than the literal. Moving the lookup above this line would
                // look up whatever Name holds before assignment.
                entityView.Name = "APP_BudgetaryControlOfProjectsList";
                // This type name string makes the view a list. The form creators use the View.Form
                // string instead, and these two strings are the only type names this class
                // assigns.
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                // The entity is fetched through the indexer without a Contains check, unlike the
                // compensatory time and working time limit creators, so this method relies on
                // APP_Project being present in the model.
                entityView.TargetEntity = targetModel.Entities["APP_Project"];
                // Although qualified with the class name, this call resolves to GetDefinition in
                // this class, so the markup comes from the same two-step lookup as everywhere
                // else.
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                // Add comes last, after every property is set. If the model already held this
                // name, the guard above would have skipped the whole block.
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the budgetary control of tasks list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateBudgetaryControlOfTasksList(Model targetModel)
        {
            // Same name-only guard as the projects budgetary list. Each of the two budgetary
            // control lists checks only its own name, so either can be created without the other.
            if (!targetModel.EntityViews.Contains("APP_BudgetaryControlOfTasksList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_BudgetaryControlOfTasksList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                // This list is also rooted on APP_Project, so both budgetary control views are
                // lists of project records. What each shows comes from the markup looked up by its
                // own name.
                entityView.TargetEntity = targetModel.Entities["APP_Project"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the compensatory time form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateCompensatoryTimeForm(Model targetModel)
        {
            // Both conditions must hold: the view must be missing and the APP_CompensatoryTime
            // entity must exist. Example: in a model without that entity the method returns
            // without change instead of reaching the indexer below. With the entity and an
            // existing view it also does nothing.
            if (!targetModel.EntityViews.Contains("APP_CompensatoryTimeForm") && targetModel.Entities.Contains("APP_CompensatoryTime"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_CompensatoryTimeForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                // Reached only after Contains has reported APP_CompensatoryTime as present, so
                // this indexer is used only for an entity the model is known to contain.
                entityView.TargetEntity = targetModel.Entities["APP_CompensatoryTime"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the country form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateCountryForm(Model targetModel)
        {
            // Unlike the compensatory time creators, this checks only the view name, so a model
            // lacking APP_Country is not filtered out before the indexer below is used.
            if (!targetModel.EntityViews.Contains("APP_CountryForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_CountryForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Country"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the create invoice parameter form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateCreateInvoiceParameterForm(Model targetModel)
        {
            // This is a form only; this class creates no list for APP_CreateInvoiceParameter. The
            // guard checks the view name and not the entity.
            if (!targetModel.EntityViews.Contains("APP_CreateInvoiceParameterForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_CreateInvoiceParameterForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_CreateInvoiceParameter"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the customer form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateCustomerForm(Model targetModel)
        {
            // The customer form and the customer lists are created by separate methods. Each
            // guards only its own view name, so any of them can be created while the others
            // already exist.
            if (!targetModel.EntityViews.Contains("APP_CustomerForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_CustomerForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Customer"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default compensatory time list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultCompensatoryTimeList(Model targetModel)
        {
            // Guarded on the entity exactly like the compensatory time form. In a model without
            // APP_CompensatoryTime neither view is created, and CreateEntityViewsThatDoNotExist
            // continues past both without error.
            if (!targetModel.EntityViews.Contains("APP_DefaultCompensatoryTimeList") && targetModel.Entities.Contains("APP_CompensatoryTime"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultCompensatoryTimeList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_CompensatoryTime"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default country list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultCountryList(Model targetModel)
        {
            // Pairs with CreateCountryForm. Both target APP_Country and are independent: either
            // one's presence does not stop the other from being created.
            if (!targetModel.EntityViews.Contains("APP_DefaultCountryList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultCountryList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Country"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default customer list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultCustomerList(Model targetModel)
        {
            // The first of two lists on APP_Customer. Its markup is looked up under its own name,
            // so the default and relation lists can carry different layouts over the same entity.
            if (!targetModel.EntityViews.Contains("APP_DefaultCustomerList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultCustomerList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Customer"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default customer relation list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultCustomerRelationList(Model targetModel)
        {
            // The second list on APP_Customer. Because it has its own name, UpdateAllChanged and
            // the creators treat it as a separate view, with a separate definition lookup and a
            // separate existence check.
            if (!targetModel.EntityViews.Contains("APP_DefaultCustomerRelationList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultCustomerRelationList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Customer"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default department list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultDepartmentList(Model targetModel)
        {
            // The guard and the definition lookup use the same name, so a department list added
            // here is later refreshed by UpdateAllChanged under that name if it is programmable.
            if (!targetModel.EntityViews.Contains("APP_DefaultDepartmentList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultDepartmentList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Department"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default global settings list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultGlobalSettingsList(Model targetModel)
        {
            // The list and the form for APP_GlobalSettings are both created by
            // CreateEntityViewsThatDoNotExist, each by its own method, so their guards are
            // independent.
            if (!targetModel.EntityViews.Contains("APP_DefaultGlobalSettingsList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultGlobalSettingsList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_GlobalSettings"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default invoice list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultInvoiceList(Model targetModel)
        {
            // APP_Invoice also gets a form and the invoice report list. The report list is created
            // only by CreateDefaultInvoiceReportList, which CreateEntityViewsThatDoNotExist does
            // not call.
            if (!targetModel.EntityViews.Contains("APP_DefaultInvoiceList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultInvoiceList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Invoice"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default legal holiday calendar list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultLegalHolidayCalendarList(Model targetModel)
        {
            // Targets APP_LegalHolidayCalendar, a different entity from the legal holiday list
            // below. Each is created only if its own name is missing.
            if (!targetModel.EntityViews.Contains("APP_DefaultLegalHolidayCalendarList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultLegalHolidayCalendarList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_LegalHolidayCalendar"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default legal holiday list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultLegalHolidayList(Model targetModel)
        {
            // Targets APP_LegalHoliday rather than the calendar entity. Like the other name-only
            // guards, it relies on that entity being in the model.
            if (!targetModel.EntityViews.Contains("APP_DefaultLegalHolidayList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultLegalHolidayList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_LegalHoliday"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default means of transport list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultMeansOfTransportList(Model targetModel)
        {
            // The name-only guard means an existing APP_DefaultMeansOfTransportList is left
            // exactly as it is. Only UpdateAllChanged, for programmable views, would change its
            // markup afterwards.
            if (!targetModel.EntityViews.Contains("APP_DefaultMeansOfTransportList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultMeansOfTransportList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_MeansOfTransport"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default overtime correction list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultOvertimeCorrectionList(Model targetModel)
        {
            // Pairs with CreateOvertimeCorrectionForm on APP_OvertimeCorrection. Both are created
            // in the same pass of CreateEntityViewsThatDoNotExist when missing.
            if (!targetModel.EntityViews.Contains("APP_DefaultOvertimeCorrectionList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultOvertimeCorrectionList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_OvertimeCorrection"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default project list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultProjectList(Model targetModel)
        {
            // One of four list views on APP_Project, along with the two budgetary control lists
            // and the project relation list. Each is distinguished only by its name and the markup
            // looked up for it.
            if (!targetModel.EntityViews.Contains("APP_DefaultProjectList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultProjectList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Project"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default project relation list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultProjectRelationList(Model targetModel)
        {
            // A second, separately named list on APP_Project. Its existence check does not look at
            // the default project list, so both may be added in one pass.
            if (!targetModel.EntityViews.Contains("APP_DefaultProjectRelationList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultProjectRelationList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Project"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default sick leave list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultSickLeaveList(Model targetModel)
        {
            // The guard checks only the view name, so this creator relies on APP_SickLeave being
            // present before the indexer below is used.
            if (!targetModel.EntityViews.Contains("APP_DefaultSickLeaveList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultSickLeaveList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_SickLeave"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default task list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultTaskList(Model targetModel)
        {
            // First of two lists on APP_Task; the task relation list below is the other. Each has
            // its own definition lookup keyed by its name.
            if (!targetModel.EntityViews.Contains("APP_DefaultTaskList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultTaskList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Task"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default task relation list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultTaskRelationList(Model targetModel)
        {
            // Independent of the default task list: a model that already has that list still gets
            // this one if its own name is missing.
            if (!targetModel.EntityViews.Contains("APP_DefaultTaskRelationList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultTaskRelationList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Task"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default template query list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultTemplateQueryList(Model targetModel)
        {
            // Pairs with CreateTemplateQueryForm on APP_TemplateQuery. The entity is fetched by
            // the indexer without a prior Contains check.
            if (!targetModel.EntityViews.Contains("APP_DefaultTemplateQueryList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultTemplateQueryList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_TemplateQuery"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default timesheet list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultTimesheetList(Model targetModel)
        {
            // APP_Timesheet is the target of six views here: this list, the admin and normal
            // forms, the unbilled list, the time report list and the working time violation list.
            // Each view is guarded by its own name.
            if (!targetModel.EntityViews.Contains("APP_DefaultTimesheetList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultTimesheetList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Timesheet"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default timesheet template list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultTimesheetTemplateList(Model targetModel)
        {
            // Pairs with CreateTimesheetTemplateForm on APP_TimesheetTemplate. Repeated calls add
            // the list at most once.
            if (!targetModel.EntityViews.Contains("APP_DefaultTimesheetTemplateList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultTimesheetTemplateList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_TimesheetTemplate"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default user detail list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultUserDetailList(Model targetModel)
        {
            // APP_UserDetail is targeted by seven views: the default and relation lists, the
            // overtime and vacation per effective date lists, the target/actual comparison list,
            // the status list and the form. All rely on that entity being present.
            if (!targetModel.EntityViews.Contains("APP_DefaultUserDetailList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultUserDetailList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_UserDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default user detail relation list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultUserDetailRelationList(Model targetModel)
        {
            // A separately named second list on APP_UserDetail. Its markup lookup and existence
            // check are independent of the default user detail list.
            if (!targetModel.EntityViews.Contains("APP_DefaultUserDetailRelationList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultUserDetailRelationList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_UserDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default vacation entitlement list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultVacationEntitlementList(Model targetModel)
        {
            // Pairs with CreateVacationEntitlementForm on APP_VacationEntitlement. The guard
            // checks only the view name.
            if (!targetModel.EntityViews.Contains("APP_DefaultVacationEntitlementList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultVacationEntitlementList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_VacationEntitlement"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default vacation list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultVacationList(Model targetModel)
        {
            // Targets APP_Vacation, a different entity from the entitlement list above, so the two
            // lists have separate targets as well as separate names.
            if (!targetModel.EntityViews.Contains("APP_DefaultVacationList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultVacationList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Vacation"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default weekly hours of work list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultWeeklyHoursOfWorkList(Model targetModel)
        {
            // Pairs with CreateWeeklyHoursOfWorkForm and the back-reference list, all on
            // APP_WeeklyHoursOfWork. Only this list and the form are created by
            // CreateEntityViewsThatDoNotExist.
            if (!targetModel.EntityViews.Contains("APP_DefaultWeeklyHoursOfWorkList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultWeeklyHoursOfWorkList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_WeeklyHoursOfWork"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the default working time weight list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDefaultWorkingTimeWeightList(Model targetModel)
        {
            // Pairs with CreateWorkingTimeWeightForm on APP_WorkingTimeWeight. Nothing is changed
            // when a view with this name already exists.
            if (!targetModel.EntityViews.Contains("APP_DefaultWorkingTimeWeightList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultWorkingTimeWeightList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_WorkingTimeWeight"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the department form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateDepartmentForm(Model targetModel)
        {
            // The form for APP_Department uses the Form type string. Its guard is independent of
            // the department list's guard.
            if (!targetModel.EntityViews.Contains("APP_DepartmentForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DepartmentForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Department"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the global settings form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateGlobalSettingsForm(Model targetModel)
        {
            // The only form on APP_GlobalSettings. Once added, it is changed afterwards only by
            // UpdateAllChanged and only if its Ownership is Programmable.
            if (!targetModel.EntityViews.Contains("APP_GlobalSettingsForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_GlobalSettingsForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_GlobalSettings"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the invoice form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateInvoiceForm(Model targetModel)
        {
            // The invoice form is created by CreateEntityViewsThatDoNotExist, but the invoice
            // detail, invoice number and invoice report views are created only by their own
            // methods.
            if (!targetModel.EntityViews.Contains("APP_InvoiceForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_InvoiceForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Invoice"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the legal holiday calendar form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateLegalHolidayCalendarForm(Model targetModel)
        {
            // The form on APP_LegalHolidayCalendar. The entity is indexed directly, so this relies
            // on the entity being in the model.
            if (!targetModel.EntityViews.Contains("APP_LegalHolidayCalendarForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_LegalHolidayCalendarForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_LegalHolidayCalendar"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the legal holiday form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateLegalHolidayForm(Model targetModel)
        {
            // The form on APP_LegalHoliday, separate from the calendar form above. Each is guarded
            // by its own name.
            if (!targetModel.EntityViews.Contains("APP_LegalHolidayForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_LegalHolidayForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_LegalHoliday"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the means of transport form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateMeansOfTransportForm(Model targetModel)
        {
            // The form on APP_MeansOfTransport. If the view exists, its markup is not refreshed
            // here, however the stored definition has changed.
            if (!targetModel.EntityViews.Contains("APP_MeansOfTransportForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_MeansOfTransportForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_MeansOfTransport"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the overtime correction form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateOvertimeCorrectionForm(Model targetModel)
        {
            // The form on APP_OvertimeCorrection. It follows the same create-only-if-missing rule
            // as the overtime correction list.
            if (!targetModel.EntityViews.Contains("APP_OvertimeCorrectionForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_OvertimeCorrectionForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_OvertimeCorrection"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the overtime per effective date list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateOvertimePerEffectiveDateList(Model targetModel)
        {
            // A list on APP_UserDetail rather than on an overtime entity. Which columns it shows
            // comes entirely from the markup looked up under its name.
            if (!targetModel.EntityViews.Contains("APP_OvertimePerEffectiveDateList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_OvertimePerEffectiveDateList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_UserDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the project form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateProjectForm(Model targetModel)
        {
            // The only form on APP_Project. The four project lists are guarded separately, so this
            // form is added even when all of them already exist.
            if (!targetModel.EntityViews.Contains("APP_ProjectForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_ProjectForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Project"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the sick leave form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateSickLeaveForm(Model targetModel)
        {
            // The form on APP_SickLeave. It relies on the entity being present, like the sick
            // leave list.
            if (!targetModel.EntityViews.Contains("APP_SickLeaveForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_SickLeaveForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_SickLeave"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the target actual hours comparison list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateTargetActualHoursComparisonList(Model targetModel)
        {
            // Another list rooted on APP_UserDetail. Its guard checks only the view name, not
            // whether any other user detail view exists.
            if (!targetModel.EntityViews.Contains("APP_TargetActualHoursComparisonList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_TargetActualHoursComparisonList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_UserDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the task form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateTaskForm(Model targetModel)
        {
            // The form on APP_Task. It is created independently of the two task lists.
            if (!targetModel.EntityViews.Contains("APP_TaskForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_TaskForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Task"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the template query form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateTemplateQueryForm(Model targetModel)
        {
            // The form on APP_TemplateQuery. Nothing is done when the name exists, so an outdated
            // layout stays until it is updated by other means.
            if (!targetModel.EntityViews.Contains("APP_TemplateQueryForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_TemplateQueryForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_TemplateQuery"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the timesheet admin form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateTimesheetAdminForm(Model targetModel)
        {
            // One of two forms on APP_Timesheet. This one and the timesheet form below have
            // different names, so both can exist and each gets its own markup.
            if (!targetModel.EntityViews.Contains("APP_TimesheetAdminForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_TimesheetAdminForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Timesheet"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the timesheet form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateTimesheetForm(Model targetModel)
        {
            // The second form on APP_Timesheet. Its existence check is independent of the admin
            // form's check.
            if (!targetModel.EntityViews.Contains("APP_TimesheetForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_TimesheetForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Timesheet"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the timesheet template form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateTimesheetTemplateForm(Model targetModel)
        {
            // The form on APP_TimesheetTemplate. It pairs with the timesheet template list.
            if (!targetModel.EntityViews.Contains("APP_TimesheetTemplateForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_TimesheetTemplateForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_TimesheetTemplate"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the unbilled timesheets list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateUnbilledTimesheetsList(Model targetModel)
        {
            // A list on APP_Timesheet under its own name. What makes it unbilled lies in its
            // markup, not in anything set here.
            if (!targetModel.EntityViews.Contains("APP_UnbilledTimesheetsList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_UnbilledTimesheetsList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Timesheet"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the user detail form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateUserDetailForm(Model targetModel)
        {
            // The form on APP_UserDetail. It is the only form among the seven views on that
            // entity.
            if (!targetModel.EntityViews.Contains("APP_UserDetailForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_UserDetailForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_UserDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the user detail status list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateUserDetailStatusList(Model targetModel)
        {
            // A list on APP_UserDetail. Like the others on that entity, it relies on
            // APP_UserDetail being present.
            if (!targetModel.EntityViews.Contains("APP_UserDetailStatusList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_UserDetailStatusList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_UserDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the vacation entitlement form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateVacationEntitlementForm(Model targetModel)
        {
            // The form on APP_VacationEntitlement. It pairs with the vacation entitlement list.
            if (!targetModel.EntityViews.Contains("APP_VacationEntitlementForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_VacationEntitlementForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_VacationEntitlement"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the vacation form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateVacationForm(Model targetModel)
        {
            // The form on APP_Vacation. It pairs with the default vacation list.
            if (!targetModel.EntityViews.Contains("APP_VacationForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_VacationForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Vacation"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the vacation per effective date list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateVacationPerEffectiveDateList(Model targetModel)
        {
            // A list on APP_UserDetail, independent of the overtime per effective date list
            // despite the shared target entity.
            if (!targetModel.EntityViews.Contains("APP_VacationPerEffectiveDateList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_VacationPerEffectiveDateList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_UserDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the time report list.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateTimeReportList(Model targetModel)
        {
            // The guard, the name and the lookup use APP_DefaultTimeReportList, not a name
            // matching the method. Contains checks, definition lookups and UpdateAllChanged see
            // this view only under that name.
            if (!targetModel.EntityViews.Contains("APP_DefaultTimeReportList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultTimeReportList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Timesheet"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the weekly hours of work form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateWeeklyHoursOfWorkForm(Model targetModel)
        {
            // The form on APP_WeeklyHoursOfWork. The back-reference list on the same entity is
            // created only by CreateWeeklyHoursOfWorkBackRefList.
            if (!targetModel.EntityViews.Contains("APP_WeeklyHoursOfWorkForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_WeeklyHoursOfWorkForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_WeeklyHoursOfWork"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Creates the working time weight form.
        /// </summary>
        /// <param name="targetModel">The target model.</param>
        public static void CreateWorkingTimeWeightForm(Model targetModel)
        {
            // The form on APP_WorkingTimeWeight. It pairs with the working time weight list.
            if (!targetModel.EntityViews.Contains("APP_WorkingTimeWeightForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_WorkingTimeWeightForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_WorkingTimeWeight"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Guarded on the APP_WorkingTimeLimit entity as well as the view name, so it does nothing
        /// in models without that entity. When called from CreateEntityViewsThatDoNotExist, the
        /// sequence then moves on to the next creator.
        /// </summary>
        public static void CreateWorkingTimeLimitForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            if (!targetModel.EntityViews.Contains("APP_WorkingTimeLimitForm") && targetModel.Entities.Contains("APP_WorkingTimeLimit"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_WorkingTimeLimitForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                // Reached only after Contains has reported APP_WorkingTimeLimit as present in the
                // model.
                entityView.TargetEntity = targetModel.Entities["APP_WorkingTimeLimit"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// The list counterpart of the working time limit form, with the same two-part guard. The
        /// view it creates is named APP_DefaultWorkingTimeLimitList.
        /// </summary>
        public static void CreateWorkingTimeLimitList(DaldaVia.Data.DataModel.Model targetModel)
        {
            if (!targetModel.EntityViews.Contains("APP_DefaultWorkingTimeLimitList") && targetModel.Entities.Contains("APP_WorkingTimeLimit"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultWorkingTimeLimitList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_WorkingTimeLimit"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Checks only the view name, not the entity. The target is APP_Timesheet, which is indexed
        /// directly, so this list is not skipped when APP_WorkingTimeLimit is absent.
        /// </summary>
        public static void CreateWorkingTimeViolationList(DaldaVia.Data.DataModel.Model targetModel)
        {
            if (!targetModel.EntityViews.Contains("APP_DefaultWorkingTimeViolationList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_DefaultWorkingTimeViolationList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Timesheet"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Two independent guards in one method, so a model holding only the form gets the list
        /// added, and the reverse. The second check tests a different name, so the first Add cannot
        /// change its outcome. CreateEntityViewsThatDoNotExist does not call this method.
        /// </summary>
        public static void CreateFormattingProfileColorViews(DaldaVia.Data.DataModel.Model targetModel)
        {
            if (!targetModel.EntityViews.Contains("APP_FormattingProfileColorForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_FormattingProfileColorForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_FormattingProfileColor"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
            // Evaluated whether or not the form was just added. Both views target
            // APP_FormattingProfileColor.
            if (!targetModel.EntityViews.Contains("APP_FormattingProfileColorList"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_FormattingProfileColorList";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_FormattingProfileColor"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Unlike the plain creators, an existing view is not left alone. Its markup is replaced on
        /// every call, whatever its Ownership and whether or not the text differs.
        /// </summary>
        public static void CreateOrUpdatePrintTimeReportActionViews(DaldaVia.Data.DataModel.Model targetModel)
        {
            if (!targetModel.EntityViews.Contains("APP_PrintTimeReportActionParamForm"))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = "APP_PrintTimeReportActionParamForm";
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_PrintTimeReportActionParam"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityView.Name);
                targetModel.EntityViews.Add(entityView);
            }
            else
            {
                // The name is repeated as a literal. It must stay identical to the guard's
                // literal, or this branch would index a different view than the one Contains
                // found.
                var entityViewName = "APP_PrintTimeReportActionParamForm";
                // The definition is fetched the same way as in the create branch, so after either
                // branch the view holds the current lookup result.
                var xml = EntityViewDefinitions.GetDefinition(entityViewName);
                var entityView = targetModel.EntityViews[entityViewName];
                // Overwrites without comparing or logging. UpdateAllChanged, by contrast, writes
                // only on change and only for programmable views.
                entityView.ConfigurationMarkup = xml;
            }
        }

        public static void CreateWeeklyHoursOfWorkBackRefList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // From here on, creators hold the name in a local, so the guard, the view's Name and
            // the definition lookup all use one value and cannot drift apart.
            var entityViewName = "APP_WeeklyHoursOfWorkBackRefList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                // Although it targets APP_WeeklyHoursOfWork, this list is distinct from the
                // default weekly hours list and has its own markup lookup.
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_WeeklyHoursOfWork"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateDefaultInvoiceReportList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // APP_Invoice gets this second list, which only this method creates.
            var entityViewName = "APP_DefaultInvoiceReportList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Invoice"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateAssignTimesheetToInvoiceActionParamForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            // A form on the APP_AssignTimesheetToInvoiceActionParam entity, indexed directly
            // without a Contains check.
            var entityViewName = "APP_AssignTimesheetToInvoiceActionParamForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_AssignTimesheetToInvoiceActionParam"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        /// <summary>
        /// Runs the creators in one fixed sequence without a try/catch. An exception from any of
        /// them stops the remaining calls, while views added by earlier calls stay in the model.
        /// Each creator checks only its own name, so the sequence affects only the order in which
        /// views are added. Running it again only fills in views that are still missing.
        /// </summary>
        public static void CreateEntityViewsThatDoNotExist(DaldaVia.Data.DataModel.Model targetModel)
        {
            CreateBudgetaryControlOfProjectsList(targetModel);
            CreateBudgetaryControlOfTasksList(targetModel);
            // This call and the compensatory time list call below do nothing when
            // APP_CompensatoryTime is absent, and the sequence continues.
            CreateCompensatoryTimeForm(targetModel);
            CreateCountryForm(targetModel);
            CreateCreateInvoiceParameterForm(targetModel);
            CreateCustomerForm(targetModel);
            CreateDefaultCompensatoryTimeList(targetModel);
            CreateDefaultCountryList(targetModel);
            // Calls into DaldaVia.UI.Common's EntityViewDefinitions are interleaved with this
            // class's creators. There are eight of them in total, for culture, import, user role
            // and user detail role views.
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultCultureInfoList(targetModel);
            CreateDefaultCustomerList(targetModel);
            CreateDefaultCustomerRelationList(targetModel);
            CreateDefaultDepartmentList(targetModel);
            CreateDefaultGlobalSettingsList(targetModel);
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultImportDefinitionList(targetModel);
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultImportLogList(targetModel);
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
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultUserDetailRoleList(targetModel);
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateDefaultUserRoleList(targetModel);
            CreateDefaultVacationEntitlementList(targetModel);
            CreateDefaultVacationList(targetModel);
            CreateDefaultWeeklyHoursOfWorkList(targetModel);
            CreateDefaultWorkingTimeWeightList(targetModel);
            CreateDepartmentForm(targetModel);
            CreateGlobalSettingsForm(targetModel);
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateImportLogForm(targetModel);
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
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateUserDetailRoleForm(targetModel);
            CreateUserDetailStatusList(targetModel);
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateUserRoleForm(targetModel);
            CreateVacationEntitlementForm(targetModel);
            CreateVacationForm(targetModel);
            CreateVacationPerEffectiveDateList(targetModel);
            // Creates the view named APP_DefaultTimeReportList.
            CreateTimeReportList(targetModel);
            CreateWeeklyHoursOfWorkForm(targetModel);
            CreateWorkingTimeWeightForm(targetModel);
            // These two creators skip themselves when APP_WorkingTimeLimit is absent. The
            // violation list after them has no entity guard and targets APP_Timesheet.
            CreateWorkingTimeLimitForm(targetModel);
            CreateWorkingTimeLimitList(targetModel);
            // The formatting profile color, print time report, weekly hours back-reference,
            // invoice report, invoice number, company, unit, article, invoice detail and action
            // parameter creators are not reached through this method.
            CreateWorkingTimeViolationList(targetModel);
        }

        public static void CreateInvoiceNumberForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            // A form on APP_InvoiceNumber. The matching list is created by
            // CreateInvoiceNumberList, and each checks only its own name.
            var entityViewName = "APP_InvoiceNumberForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_InvoiceNumber"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateInvoiceNumberList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The list on APP_InvoiceNumber. It is created only when missing and never refreshed
            // here.
            var entityViewName = "APP_InvoiceNumberList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_InvoiceNumber"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateSetInvoiceNumberParameterForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            // A form on the APP_SetInvoiceNumberParameter entity. The entity is indexed without a
            // prior Contains check.
            var entityViewName = "APP_SetInvoiceNumberParameterForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_SetInvoiceNumberParameter"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateCompanyForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The form on APP_Company, paired with CreateCompanyList. Each checks only its own
            // name.
            var entityViewName = "APP_CompanyForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Company"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateCompanyList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The list on APP_Company. An existing view with this name is left unchanged.
            var entityViewName = "APP_CompanyList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Company"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateUnitForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The form on APP_Unit, paired with CreateUnitList.
            var entityViewName = "APP_UnitForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Unit"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateUnitList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The list on APP_Unit. It follows the create-only-if-missing rule.
            var entityViewName = "APP_UnitList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Unit"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateArticleForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The form on APP_Article. Two lists on the same entity are created by the next two
            // methods.
            var entityViewName = "APP_ArticleForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_Article"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateArticleList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The default list on APP_Article. Its guard ignores the article relation list.
            var entityViewName = "APP_ArticleList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Article"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateArticleRelationList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // A second, separately named list on APP_Article. It has its own existence check and
            // definition lookup.
            var entityViewName = "APP_ArticleRelationList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_Article"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateInvoiceDetailForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            // The form on APP_InvoiceDetail. Unlike the invoice detail list, it is not refreshed
            // when it already exists.
            var entityViewName = "APP_InvoiceDetailForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_InvoiceDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }

        public static void CreateInvoiceDetailList(DaldaVia.Data.DataModel.Model targetModel)
        {
            // Either branch leaves the list holding the current definition. A missing view is
            // created, and an existing one is resynchronised on every call.
            var entityViewName = "APP_InvoiceDetailList";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.List";
                entityView.TargetEntity = targetModel.Entities["APP_InvoiceDetail"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
            else
            {
                // UpdateDefinition indexes the view by the name Contains just reported as present
                // and overwrites its markup without comparing, checking Ownership or logging.
                EntityViewDefinitions.UpdateDefinition(targetModel, entityViewName);
            }
        }

        /// <summary>
        /// Internal rather than public, so it can be called only from within this assembly.
        /// Otherwise it follows the create-if-missing pattern for the
        /// APP_SetArticleToInvoiceDetailActionParam entity.
        /// </summary>
        internal static void CreateSetArticleToInvoiceDetailActionParamForm(DaldaVia.Data.DataModel.Model targetModel)
        {
            var entityViewName = "APP_SetArticleToInvoiceDetailActionParamForm";
            if (!targetModel.EntityViews.Contains(entityViewName))
            {
                var entityView = new DaldaVia.Data.DataModel.EntityView();
                entityView.Name = entityViewName;
                entityView.TypeName = "DaldaVia.Data.DataModel.View.Form";
                entityView.TargetEntity = targetModel.Entities["APP_SetArticleToInvoiceDetailActionParam"];
                entityView.ConfigurationMarkup = EntityViewDefinitions.GetDefinition(entityViewName);
                targetModel.EntityViews.Add(entityView);
            }
        }
    }
}
