/*
 * Extends the import data model so that a running import can report progress and be cancelled. An
 * import log gains a Completed flag and a logical link to its task state, and the task state gains
 * cancel, warning, error and last-update fields. UpdateImportState adds these elements once, then
 * on every run rebuilds the cancel action, the import log list and the translations.
 * ImportLogCompletedDefaultValue is listed after it and switches the Completed default from False
 * to True, so the default after both batches is True.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Structures;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.DataModel.Actions;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("7E381CBD-AD8D-4040-A5D9-C6EDC78F387D", "ImportStateUpdate")]
    public class ImportStateUpdate
    {
        [Batch("25A82225-BBC2-4AC9-9B03-CC2E6FB11B50", BatchMode.UpdateAndInstall)]
        public static void UpdateImportState(BatchParameters parameters)
        {
            // One check guards all six additions below, so they are added together or skipped
            // together. The lookup uses the APP_ prefixed name while the element is created as
            // ImportTaskState, the same pattern as Completed, which the later batch reads back as
            // APP_Completed.
            if (!parameters.Model.Entities["APP_ImportLog"].LogicalRelations.Contains("APP_ImportTaskState"))
            {
                // Links each import log to its task state by matching the state's Uuid to the
                // log's task id. The link is nullable, so a log with no matching state is allowed,
                // and no back reference is declared on the state side.
                LogicalRelation logicalRelation1 = new LogicalRelation()
                {
                    ElementGuid = new Guid("E8BF478E-610B-4A7B-8522-442BD10731E2"),
                    Ownership = Ownership.GlobalObject,
                    Name = "ImportTaskState",
                    InvariantFriendlyName = "State",
                    IsNullable = true,
                    Target = parameters.Model.Entities["APP_ImportTaskState"],
                    CorrespondingRelation = null,
                    Condition = "Target.APP_ImportTaskStateUuid = Current.APP_ImportTaskId"
                };
                parameters.Model.Entities["APP_ImportLog"].LogicalRelations.Add(logicalRelation1);
                // The default starts as False here; ImportLogCompletedDefaultValue then overwrites
                // it with True.
                BooleanProperty booleanProperty1 = new BooleanProperty()
                {
                    ElementGuid = new Guid("86694C05-3E5B-4928-9822-7BE0EA2AABA4"),
                    Ownership = Ownership.GlobalObject,
                    Name = "Completed",
                    InvariantFriendlyName = "Completed",
                    IsNullable = true,
                    DefaultValueExpression = "False"
                };
                parameters.Model.Entities["APP_ImportLog"].Properties.Add(booleanProperty1);
                BooleanProperty booleanProperty2 = new BooleanProperty()
                {
                    ElementGuid = new Guid("3E1FDC41-0139-4143-B2DF-D788973287E9"),
                    Ownership = Ownership.GlobalObject,
                    Name = "CancellationRequested",
                    InvariantFriendlyName = "Cancellation Requested",
                    IsNullable = true,
                    DefaultValueExpression = "False"
                };
                parameters.Model.Entities["APP_ImportTaskState"].Properties.Add(booleanProperty2);
                // Precision 10 with scale 0 holds whole numbers of up to ten digits, up to
                // 9,999,999,999 with no fractional part, and new rows start at 0.
                NumericProperty numericProperty1 = new NumericProperty()
                {
                    ElementGuid = new Guid("38A627AC-2FDC-441D-BA71-5CB746AEA48B"),
                    Ownership = Ownership.GlobalObject,
                    Name = "WarningMessageCount",
                    InvariantFriendlyName = "Warnings",
                    IsNullable = true,
                    DefaultValueExpression = "0",
                    Precision = 10,
                    Scale = 0
                };
                parameters.Model.Entities["APP_ImportTaskState"].Properties.Add(numericProperty1);
                NumericProperty numericProperty2 = new NumericProperty()
                {
                    ElementGuid = new Guid("E38214A0-7D27-4403-AB57-4F0B5269B3C4"),
                    Ownership = Ownership.GlobalObject,
                    Name = "ErrorMessageCount",
                    InvariantFriendlyName = "Errors",
                    IsNullable = true,
                    DefaultValueExpression = "0",
                    Precision = 10,
                    Scale = 0
                };
                parameters.Model.Entities["APP_ImportTaskState"].Properties.Add(numericProperty2);
                DateTimeProperty dateTimeProperty1 = new DateTimeProperty()
                {
                    ElementGuid = new Guid("3FA2D45D-008B-46FD-9F54-ACB733F68DCF"),
                    Ownership = Ownership.GlobalObject,
                    Name = "LastUpdate",
                    InvariantFriendlyName = "Last Update",
                    IsNullable = true,
                    DefaultValueExpression = ":UtcNow()"
                };
                parameters.Model.Entities["APP_ImportTaskState"].Properties.Add(dateTimeProperty1);
            }

            // These calls run on every execution, not only when the block above added elements, so
            // the cancel action and the import log list are rebuilt against the current model each
            // time.
            ActionDefinitions.CreateCancelImportAction(parameters.Model);

            EntityViewDefinitions.UpdateDefinition(parameters.Model, "APP_DefaultImportLogList");

            // Fetches the application translations once and lets each key group write into that
            // same object before it is saved; the Set calls have to come before
            // SaveDirtyApplicationLocalizations, which is the only save in this batch.
            DefaultLocalizer app = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Entities.SetLocalizations(app);
            GenericKeys.SetLocalizations(app);
            Localization.Actions.SetLocalizations(app);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, app);
        }

        [Batch("849B8DA7-A3E4-4456-8596-FE8101485683", BatchMode.UpdateAndInstall)]
        public static void ImportLogCompletedDefaultValue(BatchParameters parameters)
        {
            // Expects APP_Completed to exist already; it is added by UpdateImportState, which
            // comes before this batch in CreateBatches.
            parameters.Model.Entities["APP_ImportLog"].Properties["APP_Completed"].DefaultValueExpression = "True";
        }



        /// <summary>
        /// Returns this feature's batches in the order listed.
        /// </summary>
        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            UpdateImportState,
            ImportLogCompletedDefaultValue
        };

    }
}
