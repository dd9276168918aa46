/*
 * Creates the product's invoicing, invoice-detail sorting and time-report actions in a Model, and
 * keeps their IronPython code in step with the scripts embedded in the assembly. Each Create
 * method first checks by name whether the action exists. If it doesn't, the method builds a
 * ModelAction with a fixed ElementGuid, input conditions, an optional typed parameter and
 * visibility flags, adds it to model.Actions, and then attaches an IronPythonBinding whose code
 * comes from GetSource. The Update methods instead compare each binding's stored SourceCode with
 * the embedded script and overwrite it only when the two differ. Every entity named through
 * model.Entities must already be in the model before the matching Create method runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Resources;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.Programmability.DataModel.Actions
{
    /// <summary>
    /// This class provides methods to create the system actions that are nor modelled with macros
    /// </summary>
    public static class ActionDefinitions
    {
        /// <summary>
        /// Returns the full text of the embedded script whose resource name is the action name plus
        /// ".py". The Type overload scopes the name by the namespace of ActionDefinitions, so
        /// "APP_CreateInvoiceAction" looks up
        /// "DaldaVia.Programmability.DataModel.Actions.APP_CreateInvoiceAction.py".
        /// </summary>
        public static string GetSource(string actionName)
        {
            // When no such resource exists, GetManifestResourceStream returns null and the
            // StreamReader constructor throws ArgumentNullException, so a caller never gets an
            // empty string for a missing script.
            using (Stream stream = typeof(ActionDefinitions).Assembly.GetManifestResourceStream(typeof(ActionDefinitions), actionName + ".py"))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Refreshes the code of one action if it exists in the model. It returns without any
        /// change when the name is unknown or the binding is not a SourceCodeBinding.
        /// </summary>
        public static void UpdatePythonCode(Model model, string actionName)
        {
            // The script is read before the lookup, so a missing resource throws even when the
            // model has no action of that name.
            var source = GetSource(actionName);

            ModelAction action = null;
            if (model.Actions.TryGetValue(actionName, out action))
            {
                // The pattern match leaves actions with any other binding type alone. The
                // inequality check means SourceCode is written only when the text really differs.
                if (action.Binding is SourceCodeBinding binding && binding.SourceCode != source)
                {
                    binding.SourceCode = source;
                }
            }
        }

        /// <summary>
        /// Goes through every action and refreshes the code of those that are Delivered and bound
        /// to source code whose text differs from the embedded script. Actions with any other
        /// ownership are never touched.
        /// </summary>
        public static void UpdateAllChanged(Model model)
        {
            // only update actions that were delivered with the product
            var actions = model.Actions.Where(a => a.Ownership == Ownership.ApplicationSpecific);

            foreach (var action in actions)
            {
                try
                {
                    // A delivered action with no embedded script makes GetSource throw, and
                    // control passes to the catch block below.
                    var source = GetSource(action.Name);
                    // Actions that already match are skipped without logging, so the debug log
                    // lists only the actions that really changed.
                    if (action.Binding is SourceCodeBinding binding && binding.SourceCode != source)
                    {                        
                        Logger.Write(LogLevel.Debug, "Updating action: {0}", action.Name);
                        binding.SourceCode = source;                        
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged. The loop goes on, so one failing
                    // action doesn't stop the rest from being updated.
                    Logger.Write(LogLevel.Error, "Failed to update action '{0}': {1}", action.Name, ex.Message);
                }                
            }
        }

        /// <summary>
        /// Creates the create-invoice and delete-invoice actions, each under its own existence
        /// check. If only one of them is missing, only that one is created, and calling the method
        /// again changes nothing.
        /// </summary>
        public static void CreateInvoiceActions(Model model)
        {
            if (!model.Actions.Contains("APP_CreateInvoiceAction"))
            {
                // The GUID is a constant, so every model that gets this action receives the same
                // ElementGuid.
                var action = new ModelAction {
                    Name = "APP_CreateInvoiceAction",
                    ElementGuid = Guid.Parse("3982F8EB-6E3E-4736-BC2E-027A68B01746")
                };
                                
                // The action applies to APP_Timesheet items, with a minimum input set size of one.
                action.Conditions.Add(new ModelEntityTypeCondition {
                    Name = "TimesheetCondition", 
                    ModelEntityName = "APP_Timesheet",
                    ModelEntity = model.Entities["APP_Timesheet"],
                    MinimumInputSetSize = 1
                });
                
                // The action's input is typed by the APP_CreateInvoiceParameter entity, which must
                // already exist in model.Entities.
                action.Parameter = new TypedParameter {ModelEntity = model.Entities["APP_CreateInvoiceParameter"]};
                
                model.Actions.Add(action);
                
                // The binding is attached only after the action is in model.Actions. Its Name is
                // the constant "IronPythonBinding", whereas most other methods here use the action
                // name.
                action.Binding = new IronPythonBinding
                {
                    Name = "IronPythonBinding",
                    SourceCode = GetSource(action.Name)
                };                
            }

            if (!model.Actions.Contains("APP_DeleteInvoiceAction"))
            {
                // ShowInFormsExpression is an expression string, so "False" is text, not a bool.
                // Lists are not restricted here.
                var action = new ModelAction {
                    Name = "APP_DeleteInvoiceAction",
                    ElementGuid = Guid.Parse("48B13FAE-CB80-46B9-B3A6-98D40572A586"),
                    ShowInFormsExpression = "False"
                };

                action.Conditions.Add(new ModelEntityTypeCondition {
                    Name = "InvoiceCondition", 
                    ModelEntityName = "APP_Invoice",
                    ModelEntity = model.Entities["APP_Invoice"],
                    MinimumInputSetSize = 1
                });

                model.Actions.Add(action);
                
                action.Binding = new IronPythonBinding
                {
                    Name = "IronPythonBinding",
                    SourceCode = GetSource(action.Name)
                };                
            }
        }

        /// <summary>
        /// Creates the invoice report action, which takes APP_Invoice items and has no parameter.
        /// </summary>
        public static void CreateCreateInvoiceReportAction(Model model)
        {
            var actionName = "APP_CreateInvoiceReportAction";

            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction {
                    Name = actionName, 
                    ElementGuid = Guid.Parse("38FDD031-D78D-4F33-B986-C4F64A3A533F")
                };

                action.Conditions.Add(new ModelEntityTypeCondition {
                    Name = "InvoiceCondition", 
                    ModelEntityName = "APP_Invoice",
                    ModelEntity = model.Entities["APP_Invoice"],
                    MinimumInputSetSize = 1
                });

                model.Actions.Add(action);

                // This action runs without a prompt and is hidden from both lists and forms. The
                // flags are set after the Add, unlike in the other methods, which set them before.
                action.ExecuteWithoutPrompt = true;
                action.ShowInListsExpression = "False";
                action.ShowInFormsExpression = "False";
                
                action.Binding = new IronPythonBinding
                {
                    Name = actionName, 
                    SourceCode = GetSource(action.Name)
                };                
            }   
        }                

        /// <summary>
        /// Creates the action that assigns selected timesheets to an invoice. Its parameter entity
        /// is APP_AssignTimesheetToInvoiceActionParam.
        /// </summary>
        public static void CreateAssignTimesheetToInvoiceAction(Model model)
        {
            var actionName = "APP_AssignTimesheetToInvoiceAction";
            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction {
                    Name = actionName, 
                    ElementGuid = Guid.Parse("2523C61A-878A-466B-9ECF-BDAF94452191")
                };
                
                action.Conditions.Add(new ModelEntityTypeCondition {
                    Name = "TimesheetCondition", 
                    ModelEntityName = "APP_Timesheet",
                    ModelEntity = model.Entities["APP_Timesheet"],
                    MinimumInputSetSize = 1
                });

                action.Parameter = new TypedParameter {ModelEntity = model.Entities["APP_AssignTimesheetToInvoiceActionParam"]};
                
                model.Actions.Add(action);

                action.Binding = new IronPythonBinding
                {
                    Name = actionName,
                    SourceCode = GetSource(action.Name)
                };
            }           
        }

        /// <summary>
        /// Creates the manual set-invoice-number action. It has no input condition, and it is
        /// hidden from lists and forms.
        /// </summary>
        public static void CreateSetInvoiceNumberAction(Model model)
        {
            var actionName = "APP_SetInvoiceNumberAction";
            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction {
                    Name = actionName, 
                    ElementGuid = Guid.Parse("07F7D4E5-B35B-4412-B63A-A3D74B792A26"),
                };

                // The parameter gets a named entry form here, and its ModelEntity is set on the
                // next line. Both are needed for the parameter to be fully defined.
                action.Parameter = new TypedParameter { ModelEntityForm = "APP_SetInvoiceNumberParameterForm" };
                action.Parameter.ModelEntity = model.Entities["APP_SetInvoiceNumberParameter"];
                action.ShowInListsExpression = "False";
                action.ShowInFormsExpression = "False";
               
                model.Actions.Add(action);                

                action.Binding = new IronPythonBinding
                {
                    Name = actionName,
                    SourceCode = GetSource(action.Name)
                };
            }            
        }

        /// <summary>
        /// Creates the automatic variant of the invoice-number action. It has no condition and runs
        /// without a prompt.
        /// </summary>
        public static void CreateSetInvoiceNumberAutomaticAction(Model model)
        {
            var actionName = "APP_SetInvoiceNumberAutomaticAction";
            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction
                {
                    Name = actionName,
                    ElementGuid = Guid.Parse("238541BC-FEF6-4014-B677-CE10462FE408")
                };

                // An empty TypedParameter, with no ModelEntity assigned.
                action.Parameter = new TypedParameter();
                action.ShowInListsExpression = "False";
                action.ShowInFormsExpression = "False";
                action.ExecuteWithoutPrompt = true;

                model.Actions.Add(action);

                action.Binding = new IronPythonBinding
                {
                    Name = actionName,
                    SourceCode = GetSource(action.Name)
                };
            }
        }

        /// <summary>
        /// Creates the action that moves invoice details up. Apart from its name and GUID, it is
        /// built exactly like the down action below.
        /// </summary>
        public static void CreateSortInvoiceDetailUpAction(Model model)
        {
            var actionName = "APP_SortInvoiceDetailUpAction";
            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction
                {
                    Name = actionName, 
                    ElementGuid = Guid.Parse("A4B666D3-10BE-4348-A8F6-3D2BAE5F4910")
                };

                action.Conditions.Add(new ModelEntityTypeCondition
                {
                    Name = "InvoiceDetailCondition",
                    ModelEntityName = "APP_InvoiceDetail",
                    ModelEntity = model.Entities["APP_InvoiceDetail"],
                    MinimumInputSetSize = 1
                });

                action.ShowInListsExpression = "False";
                action.ShowInFormsExpression = "False";
                action.ExecuteWithoutPrompt = true;
                // RunsOnUIThread is false for both sort actions and is left at its default for
                // every other action here.
                action.RunsOnUIThread = false;

                model.Actions.Add(action);

                action.Binding = new IronPythonBinding
                {
                    Name = actionName, 
                    SourceCode = GetSource(action.Name)
                };
            }
        }

        /// <summary>
        /// The counterpart of the up action. The two methods must be kept in step when either one
        /// changes.
        /// </summary>
        public static void CreateSortInvoiceDetailDownAction(Model model)
        {
            var actionName = "APP_SortInvoiceDetailDownAction";
            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction
                {
                    Name = actionName,
                    ElementGuid = Guid.Parse("C880F30F-54D6-4318-92DE-B2DF4E10A902")
                };

                action.Conditions.Add(new ModelEntityTypeCondition
                {
                    Name = "InvoiceDetailCondition",
                    ModelEntityName = "APP_InvoiceDetail",
                    ModelEntity = model.Entities["APP_InvoiceDetail"],
                    MinimumInputSetSize = 1
                });

                action.ShowInListsExpression = "False";
                action.ShowInFormsExpression = "False";
                action.ExecuteWithoutPrompt = true;
                action.RunsOnUIThread = false;

                model.Actions.Add(action);

                action.Binding = new IronPythonBinding
                {
                    Name = actionName,
                    SourceCode = GetSource(action.Name)
                };
            }
        }

        /// <summary>
        /// Creates the time-report print action for APP_UserDetail items, with an
        /// APP_PrintTimeReportActionParam parameter. Despite the plural in the method name, it
        /// creates one action.
        /// </summary>
        public static void CreatePrintTimeReportsActions(Model model)
        {
            var actionName = "APP_PrintTimeReportAction";

            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction
                {
                    Name = actionName,
                    ElementGuid = Guid.Parse("B95154AC-0165-4795-B2C7-55C016311BDE")
                };

                action.Conditions.Add(new ModelEntityTypeCondition
                {
                    Name = "UserDetailCondition",
                    ModelEntityName = "APP_UserDetail",
                    ModelEntity = model.Entities["APP_UserDetail"],
                    MinimumInputSetSize = 1
                });

                action.Parameter = new TypedParameter { ModelEntity = model.Entities["APP_PrintTimeReportActionParam"] };

                model.Actions.Add(action);

                action.Binding = new IronPythonBinding
                {
                    Name = "IronPythonBinding",
                    SourceCode = GetSource(action.Name)
                };
            }
        }

        /// <summary>
        /// Delegates only to CreateInvoiceActions, so only the create-invoice and delete-invoice
        /// actions are created through this entry point.
        /// </summary>
        public static void CreateActionsThatDoNotExist(Model targetModel)
        {
            CreateInvoiceActions(targetModel);
        }

        /// <summary>
        /// Creates the action that sets an article on invoice details. It is internal, unlike the
        /// other methods.
        /// </summary>
        internal static void CreateSetArticleToInvoiceDetailAction(Model model)
        {
            var actionName = "APP_SetArticleToInvoiceDetailAction";
            if (!model.Actions.Contains(actionName))
            {
                var action = new ModelAction
                {
                    Name = actionName,
                    ElementGuid = Guid.Parse("9C2D5C98-CFAF-480C-87EB-E9CE03095626")
                };

                action.Parameter = new TypedParameter();
                action.Parameter.ModelEntity = model.Entities["APP_SetArticleToInvoiceDetailActionParam"];
                // Only ShowInListsExpression is set to "False" here. ShowInFormsExpression keeps
                // its default.
                action.ShowInListsExpression = "False";

                action.Conditions.Add(new ModelEntityTypeCondition
                {
                    Name = "InvoiceDetailCondition",
                    ModelEntityName = "APP_InvoiceDetail",
                    ModelEntity = model.Entities["APP_InvoiceDetail"],
                    MinimumInputSetSize = 1
                });

                model.Actions.Add(action);

                action.Binding = new IronPythonBinding
                {
                    Name = actionName,
                    SourceCode = GetSource(action.Name)
                };
            }
        }
    }
}
