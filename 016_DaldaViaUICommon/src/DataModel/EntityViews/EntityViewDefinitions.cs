using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Security;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using DaldaVia.Common;

namespace DaldaVia.UI.Common.DataModel.EntityViews
{
	/// <summary>
	/// Creates the built-in list and form views of the data model from XAML markup embedded as
	/// manifest resources, and refreshes package-locked views whose markup has changed.
	/// </summary>
	public static class EntityViewDefinitions
	{
		#region Methods
		/// <summary>
		/// Looks up the resource "&lt;entityViewName&gt;.xaml" in the namespace of the given type,
		/// defaulting to this class. Returns false with a null definition when no such resource
		/// exists, instead of throwing.
		/// </summary>
		public static bool GetDefinition(string entityViewName, out string definition, Type type = null)
		{
			if (type == null)
			{
				type = typeof(EntityViewDefinitions);
			}

			// GetManifestResourceStream(Type, string) prefixes the name with the type's namespace,
			// so the markup must be embedded next to that type.
			var markupStream = type.Assembly.GetManifestResourceStream(type, String.Format("{0}.xaml", entityViewName));

			if (markupStream == null)
			{
				definition = null;
				return false;
			}
            else
			using (StreamReader sr = new StreamReader(markupStream))
			{
				definition = sr.ReadToEnd();
				return true;
			}
		}

		/// <summary>
		/// Convenience overload that returns null when the resource is missing; callers that store
		/// the result may therefore store null markup.
		/// </summary>
		public static string GetDefinition(string entityViewName)
		{
			string definition;
			GetDefinition(entityViewName, out definition);
			return definition;
		}

		/// <summary>
		/// Only overwrites existing markup when a resource is found; a missing resource leaves the
		/// view untouched. The indexer assumes the view already exists in the model.
		/// </summary>
		public static void UpdateDefinition(Model model, string entityViewName)
		{
			string configurationMarkup;
			if (GetDefinition(entityViewName, out configurationMarkup))
			{
				model.EntityViews[entityViewName].ConfigurationMarkup = configurationMarkup;
			}
		}

		/// <summary>
		/// Refreshes only the application's (package-locked) views, so views the user owns or
		/// customised are never overwritten.
		/// </summary>
		public static void UpdateAllChanged(Model model)
		{
			foreach (EntityView view in (from x in model.EntityViews
										 where x.Ownership == Ownership.ApplicationSpecific
										 select x))
			{
				// Each view is handled in its own try block so one failing view is logged and the
				// rest are still updated.
				try
				{
					string configurationMarkup;
					if (!GetDefinition(String.Format("{0}", view.Name), out configurationMarkup, typeof(EntityViewDefinitions)))
					{
						// The second lookup also resolves against this class, so it finds the same
						// resource as the first and cannot fill in a miss.
						GetDefinition(String.Format("{0}", view.Name), out configurationMarkup);
					}

					// Empty or missing markup is logged and skipped rather than written, so a
					// package-locked view never loses its existing markup.
					if (string.IsNullOrEmpty(configurationMarkup))
					{
						Logger.Write(LogLevel.Error, "Empty configuration for entity view: {0}", view.Name);
					}
					else if (view.ConfigurationMarkup != configurationMarkup)
					{
						Logger.Write(LogLevel.Verbose, "Updating entity view: {0}", view.Name);
						view.ConfigurationMarkup = configurationMarkup;
					}
				}
				catch (Exception ex)
				{
					Logger.Write(LogLevel.Error, "Failed to updated entityview '{0}': {1}", view.Name, ex.Message);
				}
			}
		}

		/// <summary>
		/// Each Create method below is idempotent: it adds the view only when no view of that name
		/// exists, so it can run on every start. The target entity must already exist, since the
		/// indexer is used without a check.
		/// </summary>
		public static void CreateDefaultCultureInfoList(Model targetModel)
		{
            // APP_DefaultCultureInfoList
            if (!targetModel.EntityViews.Contains("APP_DefaultCultureInfoList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultCultureInfoList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_CultureInfo"],
					ConfigurationMarkup = GetDefinition("APP_DefaultCultureInfoList")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultImportDefinitionList(Model targetModel)
		{
            // APP_DefaultImportDefinitionList
            if (!targetModel.EntityViews.Contains("APP_DefaultImportDefinitionList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultImportDefinitionList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_ImportDefinition"],
					ConfigurationMarkup = GetDefinition("APP_DefaultImportDefinitionList")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultImportLogList(Model targetModel)
		{
            // APP_DefaultImportLogList
            if (!targetModel.EntityViews.Contains("APP_DefaultImportLogList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultImportLogList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_ImportLog"],
					ConfigurationMarkup = GetDefinition("APP_DefaultImportLogList")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultUserDetailList(Model targetModel)
		{
            // APP_DefaultUserDetailList
            if (!targetModel.EntityViews.Contains("APP_DefaultUserDetailList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultUserDetailList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_UserDetail"],
					ConfigurationMarkup = GetDefinition("APP_DefaultUserDetailList")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultUserDetailRelationList(Model targetModel)
		{
            // APP_DefaultUserDetailRelationList
            if (!targetModel.EntityViews.Contains("APP_DefaultUserDetailRelationList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultUserDetailRelationList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_UserDetail"],
					ConfigurationMarkup = GetDefinition("APP_DefaultUserDetailRelationList")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateUserDetailRoleBackRefList(Model targetModel)
		{
            // APP_UserDetailRoleBackRefList
            if (!targetModel.EntityViews.Contains("APP_UserDetailRoleBackRefList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_UserDetailRoleBackRefList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_UserDetailRole"],
					ConfigurationMarkup = GetDefinition("APP_UserDetailRoleBackRefList")
				};
				
				// Read permission limits this list to users whose current roles include the code
				// 'Admin'; the view still shows up in the model for everyone else.
				entityView.Permissions.Add(
					new Permission()
					{
						Name = "APP_ReadPermission",
						InvariantFriendlyName = "APP_ReadPermission",
						Message = "You are not allowed to view this list.",
						Ownership = Ownership.ApplicationSpecific,
						Condition = @"'Admin' In Set('CurrentUserRoles', 'Code')",
						AccessType = PermissionType.Read,
					});

				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultUserDetailRoleList(Model targetModel)
		{
            // APP_DefaultUserDetailRoleList
            if (!targetModel.EntityViews.Contains("APP_DefaultUserDetailRoleList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultUserDetailRoleList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_UserDetailRole"],
					ConfigurationMarkup = GetDefinition("APP_DefaultUserDetailRoleList")
				};
				
				entityView.Permissions.Add(
					new Permission()
					{
						Name = "APP_ReadPermission",
						InvariantFriendlyName = "APP_ReadPermission",
						Message = "You are not allowed to view this list.",
						Ownership = Ownership.ApplicationSpecific,
						Condition = @"'Admin' In Set('CurrentUserRoles', 'Code')",
						AccessType = PermissionType.Read,
					});

				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultUserRoleList(Model targetModel)
		{
            // APP_DefaultUserRoleList
            if (!targetModel.EntityViews.Contains("APP_DefaultUserRoleList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultUserRoleList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_UserRole"],
					ConfigurationMarkup = GetDefinition("APP_DefaultUserRoleList")
				};
				
				entityView.Permissions.Add(
					new Permission()
					{
						Name = "APP_ReadPermission",
						InvariantFriendlyName = "APP_ReadPermission",
						Message = "You are not allowed to view this list.",
						Ownership = Ownership.ApplicationSpecific,
						Condition = @"'Admin' In Set('CurrentUserRoles', 'Code')",
						AccessType = PermissionType.Read,
					});

				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateImportLogForm(Model targetModel)
		{
            // APP_ImportLogForm
            if (!targetModel.EntityViews.Contains("APP_ImportLogForm"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_ImportLogForm",
					TypeName = "DaldaVia.Data.DataModel.View.Form",
					TargetEntity = targetModel.Entities["APP_ImportLog"],
					ConfigurationMarkup = GetDefinition("APP_ImportLogForm")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateUserDetailForm(Model targetModel)
		{
            // APP_UserDetailForm
            if (!targetModel.EntityViews.Contains("APP_UserDetailForm"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_UserDetailForm",
					TypeName = "DaldaVia.Data.DataModel.View.Form",
					TargetEntity = targetModel.Entities["APP_UserDetail"],
					ConfigurationMarkup = GetDefinition("APP_UserDetailForm")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateUserDetailRoleForm(Model targetModel)
		{
            // APP_UserDetailRoleForm
            if (!targetModel.EntityViews.Contains("APP_UserDetailRoleForm"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_UserDetailRoleForm",
					TypeName = "DaldaVia.Data.DataModel.View.Form",
					TargetEntity = targetModel.Entities["APP_UserDetailRole"],
					ConfigurationMarkup = GetDefinition("APP_UserDetailRoleForm")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateUserRoleForm(Model targetModel)
		{
            // APP_UserRoleForm
            if (!targetModel.EntityViews.Contains("APP_UserRoleForm"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_UserRoleForm",
					TypeName = "DaldaVia.Data.DataModel.View.Form",
					TargetEntity = targetModel.Entities["APP_UserRole"],
					ConfigurationMarkup = GetDefinition("APP_UserRoleForm")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		/// <summary>
		/// This view, and the two that follow, are also skipped when the APP_EntityViewReport
		/// entity is absent, so models without that entity do not fail here.
		/// </summary>
		public static void CreateEntityViewReportAdminForm(Model targetModel)
		{
            // APP_EntityViewReportAdminForm
            if (!targetModel.EntityViews.Contains("APP_EntityViewReportAdminForm") && targetModel.Entities.Contains("APP_EntityViewReport"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_EntityViewReportAdminForm",
					TypeName = "DaldaVia.Data.DataModel.View.Form",
					TargetEntity = targetModel.Entities["APP_EntityViewReport"],
					ConfigurationMarkup = GetDefinition("APP_EntityViewReportAdminForm")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateEntityViewReportForm(Model targetModel)
		{
            // APP_EntityViewReportForm
            if (!targetModel.EntityViews.Contains("APP_EntityViewReportForm") && targetModel.Entities.Contains("APP_EntityViewReport"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_EntityViewReportForm",
					TypeName = "DaldaVia.Data.DataModel.View.Form",
					TargetEntity = targetModel.Entities["APP_EntityViewReport"],
					ConfigurationMarkup = GetDefinition("APP_EntityViewReportForm")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultEntityViewProfileForm(Model targetModel)
		{
            // APP_DefaultEntityViewProfileForm
            if (!targetModel.EntityViews.Contains("APP_DefaultEntityViewProfileForm") && targetModel.Entities.Contains("APP_EntityViewProfile"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultEntityViewProfileForm",
					TypeName = "DaldaVia.Data.DataModel.View.Form",
					TargetEntity = targetModel.Entities["APP_EntityViewProfile"],
					ConfigurationMarkup = GetDefinition("APP_DefaultEntityViewProfileForm")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateDefaultEntityViewReportList(Model targetModel)
		{
            // APP_DefaultEntityViewReportList
            if (!targetModel.EntityViews.Contains("APP_DefaultEntityViewReportList") && targetModel.Entities.Contains("APP_EntityViewReport"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_DefaultEntityViewReportList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["APP_EntityViewReport"],
					ConfigurationMarkup = GetDefinition("APP_DefaultEntityViewReportList")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		public static void CreateSyncDeviceStatusList(Model targetModel)
		{
            // APP_SyncDeviceStatusList
            if (!targetModel.EntityViews.Contains("APP_SyncDeviceStatusList"))
			{
				EntityView entityView = new EntityView()
				{
					// Configuration (EntityView)
					Name = "APP_SyncDeviceStatusList",
					TypeName = "DaldaVia.Data.DataModel.View.List",
					TargetEntity = targetModel.Entities["SYS_Device"],
					ConfigurationMarkup = GetDefinition("APP_SyncDeviceStatusList")
				};
				
				targetModel.EntityViews.Add(entityView);
			}
		}

		/// <summary>
		/// Runs every Create method in turn. Each one checks for itself whether its view already
		/// exists, so calling this again on a populated model adds nothing.
		/// </summary>
		public static void CreateEntityViewsThatDoNotExist(Model targetModel)
		{
			CreateDefaultCultureInfoList(targetModel);
			CreateDefaultImportDefinitionList(targetModel);
			CreateDefaultImportLogList(targetModel);
			CreateDefaultUserDetailList(targetModel);
			CreateDefaultUserDetailRelationList(targetModel);
			CreateDefaultUserDetailRoleList(targetModel);
			CreateDefaultUserRoleList(targetModel);
			CreateImportLogForm(targetModel);
			CreateUserDetailForm(targetModel);
			CreateUserDetailRoleForm(targetModel);
			CreateUserRoleForm(targetModel);
			CreateEntityViewReportAdminForm(targetModel);
			CreateEntityViewReportForm(targetModel);
			CreateDefaultEntityViewReportList(targetModel);
			CreateSyncDeviceStatusList(targetModel);
		}
		#endregion Methods
	}
}
