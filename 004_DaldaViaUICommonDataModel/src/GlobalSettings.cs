/*
 * Extends the global settings entity with a support e-mail address and two flags that disable
 * tenant and user management, each step as its own upgrade batch. Both batches modify the
 * APP_GlobalSettings entity of the model they are given. Each then refreshes application
 * localizations from the data context and writes back only dirty entries.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Install;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.Version;

namespace DaldaVia.UI.Common.DataModel
{
	[Feature("A48BD687-0095-4F75-930D-18274B1A8245", "GlobalSettings")]
	public class GlobalSettings
	{

		[Batch("B38EF038-5F79-47B2-A6FD-09A0B99E50B8", BatchMode.Install)]
		public static void AddSupportEmailAddress(BatchParameters parameters)
		{
			Model model = parameters.Model;
			// The entity must already be in the model; this batch does not create it.
			ModelEntityBase globalSettings = model.Entities["APP_GlobalSettings"];
			var properties = globalSettings.Properties;
			properties.Add(new TextProperty
			               	{
			               		Name = "APP_SupportEmailAddress",
			               		MaxStorageSize = 100,
			               		IsNullable = true,
			               		InvariantFriendlyName = "Support E-Mail Address",
			               		Ownership = Ownership.ApplicationSpecific
			               	});
			// Both GenericKeys and entity localizations are set here, while the flag batch below
			// sets only entity localizations.
			var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
			GenericKeys.SetLocalizations(localizer);
			Entities.SetLocalizations(localizer);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
		}

		[Batch("916A4A5E-036F-45A7-B5B4-3F97665820AB", BatchMode.Install)]
		public static void AddManagementFlags(BatchParameters parameters)
		{
			var globalSettings = parameters.Model.Entities["APP_GlobalSettings"];
			var properties = globalSettings.Properties;
			// Both flags are nullable but default to False through the expression, so new rows
			// start with neither management area disabled.
			properties.Add(new BooleanProperty()
			               	{
			               		Name = "APP_DisableTenantManagement",
			               		IsNullable = true,
			               		InvariantFriendlyName = "Disable Tenant Management",
			               		Ownership = Ownership.ApplicationSpecific,
			               		DefaultValueExpression = "False"
			               	});
			properties.Add(new BooleanProperty()
			               	{
			               		Name = "APP_DisableUserManagement",
			               		IsNullable = true,
			               		InvariantFriendlyName = "Disable User Management",
			               		Ownership = Ownership.ApplicationSpecific,
			               		DefaultValueExpression = "False"
			               	});
			var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
			Entities.SetLocalizations(localizer);
			DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
		}

		/// <summary>
		/// The e-mail address batch comes first, then the management flags.
		/// </summary>
		public static BatchDelegate[] CreateBatches()
		{
			return new BatchDelegate[]
			       	{
						new BatchDelegate(AddSupportEmailAddress),
			       		new BatchDelegate(AddManagementFlags)
			       	};
		}


	}
}
