/*
 * Adds an application-owned report entity tied to entity views, along with its views and
 * localizations, in one upgrade feature. The working batch builds the entity only when the model
 * lacks it and then separately ensures a Name property. It then generates the list and forms,
 * refreshes application localizations and finally saves the model through the data context.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
	[Feature("DA301F6C-B7FD-4125-A1A5-553E6F2E42C3", "EntityViewReport-Feature.")]
	public class EntityViewReport
	{
		[Batch("5D4DA965-2FC6-4F7F-9AD8-873579C2649B", BatchMode.Upgrade)]
		public static void AddEntityViewReport(BatchParameters parameters)
		{

		}

		[Batch("F3883690-0D17-4140-AA07-CA36B0F6BDA8", BatchMode.Upgrade)]
		public static void AddEntityViewReportFixed(BatchParameters parameters)
		{
			Model model = parameters.Model;
			DataContext dataContext = parameters.DataContext;

			// Creation is guarded by a lookup under the APP_-prefixed name, so a model that
			// already holds the entity keeps it as is and only gains what the later steps add.
			if (!model.Entities.Contains("APP_EntityViewReport"))
			{
				ModelEntity entity = new ModelEntity
				{
					ElementGuid = new Guid("A312F1D9-801D-4308-95CF-ACB78C26706C"),
					Name = "EntityViewReport",
					InvariantFriendlyName = "Entity View Report",
					Ownership = Ownership.Application
				};

				entity.Properties.Add(new TextProperty{
					Name = "EntityViewReportInvariantFriendlyName",
					InvariantFriendlyName = "Invariant Friendly Name",
					MaxStorageSize = 100,
					IsNullable = false,
					Ownership = Ownership.Application,
					ElementGuid = new Guid("D65132E5-B052-4CBF-9C73-6F0800350E70")
				});
				entity.Properties.Add(new TextProperty {
					Name = "IsVisibleExpression",
					InvariantFriendlyName = "Is Visible Expression",
					MaxStorageSize = 1024,
					ElementGuid = new Guid("24A3B0D7-DF42-4B3F-AB7B-2CEEBF95FA94"),
					Ownership = Ownership.Application
				});

				// Each report must belong to exactly one entity view because the relation is not
				// nullable; SYS_EntityView must already exist in the model when this runs.
				entity.Relations.Add(new Relation
				{
					Name = "EntityView",
					InvariantFriendlyName = "Entity View",
					Target = model.Entities["SYS_EntityView"],
					BackReferenceName = "EntityViewReports",
					BackReferenceInvariantFriendlyName = "Entity View Reports",
					IsNullable = false,
					ElementGuid = new Guid("3413B316-5167-462C-9352-5AC566274429"),
					Ownership = Ownership.Application
				});



				entity.Properties.Add(new NumericProperty{
					Name = "SortOrder",
					InvariantFriendlyName = "Sort Order",
					ElementGuid = new Guid("201108A7-A814-4AFA-931A-3FD030EB7854"),
					IsNullable = true,
					Ownership = Ownership.Application
				});
				// Report content is stored in the database without content processing and with a
				// size limit of int.MaxValue. The column is nullable, so a missing definition is
				// stopped by the validation rule below rather than by storage.
				entity.Properties.Add(new BinaryProperty {
					Name = "ReportDefinition",
					InvariantFriendlyName = "Report Definition",
					MaxStorageSize = int.MaxValue,
					ElementGuid = new Guid("B37D7CFB-5EB3-4708-9563-605677E59002"),
					IsNullable = true,
					Ownership = Ownership.Application,
					StorageType = StorageType.Database,
					ContentProcessing = ContentProcessing.None

				});
				entity.ValidationRules.Add(new ValidationRule
				                           	{
				                           		Name = "ReportDefinitionMustBeSet",
				                           		Condition = "Current.APP_ReportDefinition <> Null",
				                           		Message = "The report definition must be set.",
				                           		ElementGuid = new Guid("EF040D22-3195-4601-B458-6393B64CC5E2"),
				                           		Ownership = Ownership.Application
				                           	}
					);

				// Default list and form names are set once the entity is in the model; the views
				// they name are produced by the EntityViewDefinitions calls further down, which
				// run on every call, outside the creation guard.
				model.Entities.Add(entity);
				entity.DefaultListName = "APP_DefaultEntityViewReportList";
				entity.DefaultRelationListName = "APP_DefaultEntityViewReportList";
				entity.DefaultFormName = "APP_EntityViewReportForm";
			}

			ModelEntityBase entityViewReport = null;
			if (model.Entities.TryGetValue("APP_EntityViewReport", out entityViewReport))
			{
				// Runs whether the entity was just created or already existed, so a model that has
				// the entity without this property gains it, and a repeated run adds nothing.
				if(!entityViewReport.Properties.Contains("APP_EntityViewReportName"))
				{
					entityViewReport.Properties.Add(new TextProperty
					                                	{
					                                		Name = "APP_EntityViewReportName",
					                                		InvariantFriendlyName = "Name",
					                                		MaxStorageSize = 100,
					                                		IsNullable = true,
					                                		Ownership = Ownership.Application,
															ElementGuid = new Guid("D19BBE69-0EB4-4CF3-BD6D-062D3890D888")
					                                	});
				}
			}

			EntityViewDefinitions.CreateDefaultEntityViewReportList(parameters.Model);
			EntityViewDefinitions.CreateEntityViewReportAdminForm(parameters.Model);
			EntityViewDefinitions.CreateEntityViewReportForm(parameters.Model);


			// Localizations are loaded from the data context, filled for entities and entity
			// views, and only dirty entries are written back.
			var localizer = DefaultLocalizationManager.GetApplicationLocalizations(dataContext);
			Entities.SetLocalizations(localizer);
			Localization.EntityViews.SetLocalizations(localizer);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(dataContext, localizer);

			// Saves the model once, after all entity changes and views above have been applied.
			dataContext.SaveModel(model);
		}

		/// <summary>
		/// Lists both batches in declaration order for CreateFeatureFromType.
		/// </summary>
		public static BatchDelegate[] CreateBatches()
		{
		    return new BatchDelegate[]
		    {
				new BatchDelegate(AddEntityViewReport),
		        new BatchDelegate(AddEntityViewReportFixed)
				
		    };
	    }
	}
}
