/*
 * Adds the EntityViewReport entity to the data model through install batches. The entity links a
 * stored, compressed report definition to an existing entity view. AddEntityViewReportFixed
 * creates the entity only when it is missing and then adds the Name property behind its own check.
 * It then creates the list and form views whose names the entity references, refreshes application
 * localizations and saves the model. CreateBatches hands both batch methods to the feature
 * provider in a fixed order.
 */
namespace DaldaVia.UI.Common.DataModel {
    using System;
    using DaldaVia.Data;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Install;
    using DaldaVia.Data.Localization.Default;
    using DaldaVia.UI.Common.DataModel.EntityViews;
    using DaldaVia.UI.Common.DataModel.Localization;
    using DaldaVia.UI.Common.Version;
    
    
    [Feature("DA301F6C-B7FD-4125-A1A5-553E6F2E42C3", "EntityViewReport-Feature.", false)]
    public class EntityViewReport {
        
        [Batch("5D4DA965-2FC6-4F7F-9AD8-873579C2649B", BatchMode.Install, false)]
        public static void AddEntityViewReport(BatchParameters parameters) {
        }
        
        /// <summary>
        /// Safe to run on a model that already has the entity, because each model addition is
        /// guarded by a lookup of the prefixed name.
        /// </summary>
        [Batch("F3883690-0D17-4140-AA07-CA36B0F6BDA8", BatchMode.Install, false)]
        public static void AddEntityViewReportFixed(BatchParameters parameters) {
            // add entity EntityViewReport to the model
            Model model = parameters.Model;
            DataContext dataContext = parameters.DataContext;

            // The check uses "APP_EntityViewReport" even though the entity is created with Name
            // "EntityViewReport". The TryGetValue below looks it up by the same prefixed name.
            if (!model.Entities.Contains("APP_EntityViewReport")) {
                ModelEntity entity = new ModelEntity() { ElementGuid = new Guid("A312F1D9-801D-4308-95CF-ACB78C26706C"), Name = "EntityViewReport", InvariantFriendlyName = "Entity View Report", Ownership = Ownership.ApplicationSpecific };
                entity.Properties.Add(new TextProperty() { Name = "EntityViewReportInvariantFriendlyName", InvariantFriendlyName = "Invariant Friendly Name", MaxStorageSize = 100, IsNullable = false, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("D65132E5-B052-4CBF-9C73-6F0800350E70") });
                entity.Properties.Add(new TextProperty() { Name = "IsVisibleExpression", InvariantFriendlyName = "Is Visible Expression", MaxStorageSize = 1024, ElementGuid = new Guid("24A3B0D7-DF42-4B3F-AB7B-2CEEBF95FA94"), Ownership = Ownership.ApplicationSpecific });
                // Resolves SYS_EntityView through the indexer, so the entity view entity must
                // already be in the model. Each report must point at one entity view (IsNullable
                // false), and the entity view gets an EntityViewReports back reference.
                entity.Relations.Add(new Relation() { Name = "EntityView", InvariantFriendlyName = "Entity View", Target = model.Entities["SYS_EntityView"], BackReferenceName = "EntityViewReports", BackReferenceInvariantFriendlyName = "Entity View Reports", IsNullable = false, ElementGuid = new Guid("3413B316-5167-462C-9352-5AC566274429"), Ownership = Ownership.ApplicationSpecific });
                entity.Properties.Add(new NumericProperty() { Name = "SortOrder", InvariantFriendlyName = "Sort Order", ElementGuid = new Guid("201108A7-A814-4AFA-931A-3FD030EB7854"), IsNullable = true, Ownership = Ownership.ApplicationSpecific });
                // Stored out of line and compressed, with no practical size limit (int.MaxValue).
                entity.Properties.Add(new BinaryProperty() { Name = "ReportDefinition", InvariantFriendlyName = "Report Definition", MaxStorageSize = int.MaxValue, ElementGuid = new Guid("B37D7CFB-5EB3-4708-9563-605677E59002"), IsNullable = true, Ownership = Ownership.ApplicationSpecific, StorageType = StorageType.OutOfLineStorage, ContentProcessing = ContentProcessing.Compress });
                // The column itself is nullable, but this rule rejects saving a record without a
                // report definition.
                entity.ValidationRules.Add(new ValidationRule() { Name = "ReportDefinitionMustBeSet", Condition = "Current.APP_ReportDefinition <> Null", Message = "The report definition must be set.", ElementGuid = new Guid("EF040D22-3195-4601-B458-6393B64CC5E2"), Ownership = Ownership.ApplicationSpecific });

                // The default list and form names set next refer to views that
                // CreateDefaultEntityViewReportList and CreateEntityViewReportForm build further
                // down.
                model.Entities.Add(entity);
                entity.DefaultListName = "APP_DefaultEntityViewReportList";
                entity.DefaultRelationListName = "APP_DefaultEntityViewReportList";
                entity.DefaultFormName = "APP_EntityViewReportForm";
            }

            ModelEntityBase modelEntityBase = null;
            // Runs on every execution, outside the creation block. A model whose entity came from
            // an earlier run still gets the Name property.
            if (model.Entities.TryGetValue("APP_EntityViewReport", out modelEntityBase)) {
                if (!modelEntityBase.Properties.Contains("APP_EntityViewReportName")) {
                    modelEntityBase.Properties.Add(new TextProperty() { Name = "APP_EntityViewReportName", InvariantFriendlyName = "Name", MaxStorageSize = 100, IsNullable = true, Ownership = Ownership.ApplicationSpecific, ElementGuid = new Guid("D19BBE69-0EB4-4CF3-BD6D-062D3890D888") });
                }
            }

            // create EntityViews
            EntityViewDefinitions.CreateDefaultEntityViewReportList(parameters.Model);
            // The admin form is created too, although the entity's DefaultFormName points at the
            // non-admin form.
            EntityViewDefinitions.CreateEntityViewReportAdminForm(parameters.Model);
            EntityViewDefinitions.CreateEntityViewReportForm(parameters.Model);

            // Loads application localizations, lets the entity and view localization sets write
            // their keys into them, and saves only the entries that changed.
            DefaultLocalizer localizations = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
            Entities.SetLocalizations(localizations);
            Localization.EntityViews.SetLocalizations(localizations);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizations);

            // Of the batches shown, only this one explicitly persists the model.
            dataContext.SaveModel(model);
        }

        /// <summary>
        /// Order matters: the empty AddEntityViewReport batch comes first, followed by the batch
        /// that does the work.
        /// </summary>
        public static BatchDelegate[] CreateBatches()
        {
          return new BatchDelegate[]
                 {
                   AddEntityViewReport,
                   AddEntityViewReportFixed
                 };
        }
    }
}
