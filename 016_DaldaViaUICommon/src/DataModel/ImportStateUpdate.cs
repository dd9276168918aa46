/*
 * Extends the import log and import task state entities so an import's progress can be tracked.
 * UpdateImportState links each log to its task state and adds completion, cancellation, warning
 * and error counter, and last-update fields. It then recreates the cancel import action, updates
 * the default import log list and refreshes localizations. ImportLogCompletedDefaultValue runs
 * after it and changes the Completed default from False to True. CreateBatches fixes that order.
 */
namespace DaldaVia.UI.Common.DataModel {
    using System;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Install;
    using DaldaVia.Data.Localization.Default;
    using DaldaVia.UI.Common.DataModel.Actions;
    using DaldaVia.UI.Common.DataModel.EntityViews;
    using DaldaVia.UI.Common.DataModel.Localization;
    using DaldaVia.UI.Common.Version;
    
    
    [Feature("7E381CBD-AD8D-4040-A5D9-C6EDC78F387D", "ImportStateUpdate", false)]
    public class ImportStateUpdate {
        
        [Batch("25A82225-BBC2-4AC9-9B03-CC2E6FB11B50", BatchMode.Install, false)]
        public static void UpdateImportState(BatchParameters parameters) {
            Model model = parameters.Model;

            // A single check gates every addition in the block. If the ImportTaskState relation
            // already exists, none of the five properties are added, even if some are missing.
            if (!model.Entities["APP_ImportLog"].LogicalRelations.Contains("APP_ImportTaskState")) {
                // Matches records by value through Condition (task state Uuid equals the log's
                // task id) rather than by a foreign key. CorrespondingRelation is null, so no
                // relation is declared back from the task state.
                LogicalRelation logicalRelation = new LogicalRelation() { ElementGuid = new Guid("E8BF478E-610B-4A7B-8522-442BD10731E2"), Ownership = Ownership.ApplicationSpecific, Name = "ImportTaskState", InvariantFriendlyName = "State", IsNullable = true, Target = model.Entities["APP_ImportTaskState"], CorrespondingRelation = null, Condition = "Target.APP_ImportTaskStateUuid = Current.APP_ImportTaskId" };
                model.Entities["APP_ImportLog"].LogicalRelations.Add(logicalRelation);
                // Completed goes on APP_ImportLog. The next four properties go on
                // APP_ImportTaskState.
                DaldaVia.Data.DataModel.BooleanProperty completedProp = new DaldaVia.Data.DataModel.BooleanProperty() { ElementGuid = new Guid("86694C05-3E5B-4928-9822-7BE0EA2AABA4"), Ownership = Ownership.ApplicationSpecific, Name = "Completed", InvariantFriendlyName = "Completed", IsNullable = true, DefaultValueExpression = "False" };
                model.Entities["APP_ImportLog"].Properties.Add(completedProp);
                DaldaVia.Data.DataModel.BooleanProperty cancellationRequestedProp = new DaldaVia.Data.DataModel.BooleanProperty() { ElementGuid = new Guid("3E1FDC41-0139-4143-B2DF-D788973287E9"), Ownership = Ownership.ApplicationSpecific, Name = "CancellationRequested", InvariantFriendlyName = "Cancellation Requested", IsNullable = true, DefaultValueExpression = "False" };
                model.Entities["APP_ImportTaskState"].Properties.Add(cancellationRequestedProp);
                // Precision 10 with Scale 0 gives whole-number counters starting at 0.
                NumericProperty warningMessageCountProp = new NumericProperty() { ElementGuid = new Guid("38A627AC-2FDC-441D-BA71-5CB746AEA48B"), Ownership = Ownership.ApplicationSpecific, Name = "WarningMessageCount", InvariantFriendlyName = "Warnings", IsNullable = true, DefaultValueExpression = "0", Precision = 10, Scale = 0 };
                model.Entities["APP_ImportTaskState"].Properties.Add(warningMessageCountProp);
                NumericProperty errorMessageCountProp = new NumericProperty() { ElementGuid = new Guid("E38214A0-7D27-4403-AB57-4F0B5269B3C4"), Ownership = Ownership.ApplicationSpecific, Name = "ErrorMessageCount", InvariantFriendlyName = "Errors", IsNullable = true, DefaultValueExpression = "0", Precision = 10, Scale = 0 };
                model.Entities["APP_ImportTaskState"].Properties.Add(errorMessageCountProp);
                // New task state rows default to the current UTC time.
                DateTimeProperty lastUpdateProp = new DateTimeProperty() { ElementGuid = new Guid("3FA2D45D-008B-46FD-9F54-ACB733F68DCF"), Ownership = Ownership.ApplicationSpecific, Name = "LastUpdate", InvariantFriendlyName = "Last Update", IsNullable = true, DefaultValueExpression = ":UtcNow()" };
                model.Entities["APP_ImportTaskState"].Properties.Add(lastUpdateProp);
            }

            // create or replace cancel import actions
            ActionDefinitions.CreateCancelImportAction(parameters.Model);

            // Called after the model changes so the default import log list definition is rebuilt
            // against the new fields.
            EntityViewDefinitions.UpdateDefinition(model, "APP_DefaultImportLogList");

            // Entity, generic and action localization keys are written into one localizer, then
            // only changed entries are saved.
            DaldaVia.Data.Localization.Default.DefaultLocalizer loc = DaldaVia.Data.Localization.Default.DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Entities.SetLocalizations(loc);
            GenericKeys.SetLocalizations(loc);
            Localization.Actions.SetLocalizations(loc);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, loc);
        }
        
        /// <summary>
        /// Looks up the property as "APP_Completed", although UpdateImportState adds it as
        /// "Completed". The indexer requires it to exist, so this batch must run after
        /// UpdateImportState.
        /// </summary>
        [Batch("849B8DA7-A3E4-4456-8596-FE8101485683", BatchMode.Install, false)]
        public static void ImportLogCompletedDefaultValue(BatchParameters parameters) {
            Model model = parameters.Model;
            // set new default value
            model.Entities["APP_ImportLog"].Properties["APP_Completed"].DefaultValueExpression = "True";
        }

        /// <summary>
        /// UpdateImportState must stay first so that APP_Completed exists when its default is
        /// changed.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
          return new BatchDelegate[]
                 {
                   UpdateImportState,
                   ImportLogCompletedDefaultValue
                 };
        }
    }
}
