/*
 * Defines a single 1.55 install batch that adds a deviating-revenue field to invoices and
 * invoice-creation parameters, makes the read-only revenue prefer it, and renames the calculated
 * revenue label. It then refreshes invoice, task and user views and an action's Python code. It
 * updates application and user localizations and saves the model once at the end through the data
 * context. CreateBatches returns that one batch.
 */
using System;
using DaldaVia.Data.DataModel;
using System.ComponentModel.Composition;
using DaldaVia.Data.Install;
using DaldaVia.Programmability.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.Programmability.DataModel.Version_1_55
{
    [DaldaVia.UI.Common.Version.Feature("BE60860F-2A20-4568-8A0A-7DFF54FCBA08", "Features/Fixes for 1.55", false)]
    public class Feature
    {
        [Batch("48774D59-EA96-4868-9864-7E12C236D43C", BatchMode.Immediate, false)]
        public static void Feature155(DaldaVia.Data.Install.BatchParameters parameters)
        {
            var model = parameters.Model;
            var dc = parameters.DataContext;


            {
                var entity = model.Entities["APP_Invoice"];
                // Assumes APP_Revenue is a NumericProperty; with any other type the as cast yields
                // null and the next line throws. The label is renamed only while it still holds
                // the default "Revenue", so a custom name is kept.
                var numProp = entity.Properties["APP_Revenue"] as NumericProperty;
                if (numProp.InvariantFriendlyName == "Revenue") numProp.InvariantFriendlyName = "Calculated Revenue";
                numProp.FormatPattern = "#,##0.00";

                // The Contains check keeps a rerun from adding the property twice. Precision 18
                // with scale 2 leaves 16 digits before the decimal point.
                if (!entity.Properties.Contains("APP_DeviatingRevenue"))
                {
                    entity.Properties.Add(new NumericProperty()
                    {
                        Name = "APP_DeviatingRevenue",
                        Precision = 18,
                        Scale = 2,
                        IsNullable = true,
                        FormatPattern = "#,##0.00",
                        InvariantFriendlyName = "Deviating Revenue",
                        Ownership = Ownership.ApplicationSpecific
                    });
                }


                var readOnlyRevenueProperty = entity.Properties["APP_ReadOnlyRevenue"] as CalculatedProperty;
                // The formula picks the deviating value when one is set. With APP_DeviatingRevenue
                // null and APP_Revenue 1200.50 it yields 1200.50; with APP_DeviatingRevenue 1000
                // it yields 1000.
                readOnlyRevenueProperty.Formula = @":Iif(Current.APP_DeviatingRevenue <> Null, Current.APP_DeviatingRevenue, Current.APP_Revenue)";
            }

            {
                var entity = model.Entities["APP_CreateInvoiceParameter"];
                // Same guarded addition for the parameter entity, with the same precision, scale
                // and format as on the invoice.
                if (!entity.Properties.Contains("APP_DeviatingRevenue"))
                {
                    entity.Properties.Add(new NumericProperty()
                    {
                        Name = "APP_DeviatingRevenue",
                        Precision = 18,
                        Scale = 2,
                        IsNullable = true,
                        FormatPattern = "#,##0.00",
                        InvariantFriendlyName = "Deviating Revenue",
                        Ownership = Ownership.ApplicationSpecific
                    });
                }

                // Refreshes the Python code of the invoice-creation action after the parameter
                // property exists in the model.
                DaldaVia.Programmability.DataModel.Actions.ActionDefinitions.UpdatePythonCode(model, "APP_CreateInvoiceAction");
            }

            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultInvoiceList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultTaskList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_BudgetaryControlOfTasksList");
            EntityViewDefinitions.UpdateDefinition(model, "APP_InvoiceForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_CreateInvoiceParameterForm");
            EntityViewDefinitions.UpdateDefinition(model, "APP_UserDetailForm");
            DaldaVia.UI.Common.DataModel.EntityViews.EntityViewDefinitions.CreateUserDetailRoleBackRefList(parameters.Model);

            // Application localizations are loaded once, updated by five key sets from UI.Common
            // and Programmability, and saved back together.
            var appLocalized = Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            DaldaVia.UI.Common.DataModel.Localization.GenericKeys.SetLocalizations(appLocalized);
            DaldaVia.UI.Common.DataModel.Localization.EntityViews.SetLocalizations(appLocalized);
            DaldaVia.Programmability.DataModel.Localization.GenericKeys.SetLocalizations(appLocalized);
            DaldaVia.Programmability.DataModel.Localization.Entities.SetLocalizations(appLocalized);
            DaldaVia.Programmability.DataModel.Localization.EntityViews.SetLocalizations(appLocalized);
            Data.Localization.Default.DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, appLocalized);

            var userLocalized = Data.Localization.Default.DefaultLocalizationManager.GetUserLocalizations(parameters.DataContext);

            // User overrides are cleared only if the English label is still "Revenue" or the
            // German one is still "Umsatz". RemoveAllCultures then drops every culture of that
            // friendly name, not just the matching one. Each culture is checked with
            // ContainsCulture before its value is read.
            if ((userLocalized.Entities["APP_Invoice"].Properties["APP_Revenue"].FriendlyName.ContainsCulture("en") &&
                    userLocalized.Entities["APP_Invoice"].Properties["APP_Revenue"].FriendlyName["en"] == "Revenue")
                ||
                (userLocalized.Entities["APP_Invoice"].Properties["APP_Revenue"].FriendlyName.ContainsCulture("de") &&
                userLocalized.Entities["APP_Invoice"].Properties["APP_Revenue"].FriendlyName["de"] == "Umsatz"))
            {
                userLocalized.Entities["APP_Invoice"].Properties["APP_Revenue"].FriendlyName.RemoveAllCultures();
            }
            // The invariant name is adjusted here as well: "Revenue" becomes "Calculated Revenue"
            // and "Umsatz" becomes "Berechneter Umsatz"; any other name stays.
            if (model.Entities["APP_Invoice"].Properties["APP_Revenue"].InvariantFriendlyName == "Revenue")
            {
                model.Entities["APP_Invoice"].Properties["APP_Revenue"].InvariantFriendlyName = "Calculated Revenue";
            }
            if (model.Entities["APP_Invoice"].Properties["APP_Revenue"].InvariantFriendlyName == "Umsatz")
            {
                model.Entities["APP_Invoice"].Properties["APP_Revenue"].InvariantFriendlyName = "Berechneter Umsatz";
            }
            // Only user localizations are saved here. The invariant name changes are part of the
            // model and are written by SaveModel below.
            Data.Localization.Default.DefaultLocalizationManager.SaveDirtyUserLocalizations(parameters.DataContext, userLocalized);


            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultTimeReportList");
            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_UserDetailForm");


            EntityViewDefinitions.UpdateDefinition(model, "APP_GlobalSettingsForm");

            // One save covers the new properties, the formula, the renamed labels and all the view
            // updates.
            dc.SaveModel(model);
        }

        public static BatchDelegate[] CreateBatches()
        {
            return new BatchDelegate[]{
                Feature155
            };
        }
    }
}
