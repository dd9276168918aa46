/*
 * Adds a per-user store for list layouts: an entity that ties a user detail and an entity view to
 * a named binary configuration with a default flag. The entity and its fields are created only
 * when missing. The localizations, the default form, the form assignment and a before-change
 * Python trigger are set up on every run, against whichever entity ends up in entityViewProfile,
 * new or existing.
 */
using System;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Install;
using DaldaVia.UI.Common.DataModel.EntityViews;
using DaldaVia.UI.Common.DataModel.Localization;
using DaldaVia.UI.Common.DataModel.Triggers;
using DaldaVia.UI.Common.Version;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel
{
    [Feature("3691B057-8D5F-41DF-B701-4FB86BA9C097", "Allow to persist column layout, sorting, grouping etc. for lists")]
    public class PersistableColumnLayout
    {
        [Batch("1F8178CF-AED0-43C6-8621-7683F8E61E91", BatchMode.Install)]
        public static void AddEntityViewProfile(BatchParameters parameters)
        {
            string entityViewProfilename = "APP_EntityViewProfile";
            ModelEntityBase entityViewProfile;

            // When the entity is found, TryGetValue leaves entityViewProfile pointing at it, so
            // the trigger steps at the end work on both fresh and already upgraded models.
            if (!parameters.Model.Entities.TryGetValue(entityViewProfilename, out entityViewProfile))
            {
                entityViewProfile = new ModelEntity()
                {
                    Name = entityViewProfilename,
                    ElementGuid = new Guid("85079DF8-63CD-4F08-902D-5E78E7CE7A37"),
                    Ownership = Ownership.ApplicationSpecific
                };

                parameters.Model.Entities.Add(entityViewProfile);


                // Both relations are non-nullable, so every profile needs a user detail and an
                // entity view. Both publish their back reference as EntityViewProfiles, once on
                // the user detail side and once on the entity view side.
                Relation rel = new Relation()
                {
                    Name = "APP_UserDetail",
                    ElementGuid = new Guid("3118F181-47FF-42E8-9953-417131808B28"),
                    Target = parameters.Model.Entities["APP_UserDetail"],
                    Ownership = Ownership.ApplicationSpecific,
                    BackReferenceName = "EntityViewProfiles",
                    BackReferenceInvariantFriendlyName = "EntityViewProfiles",
                    IsNullable = false
                };

                entityViewProfile.Relations.Add(rel);

                rel = new Relation()
                {
                    Name = "APP_EntityView",
                    ElementGuid = new Guid("9F655078-B2A6-488C-8B2C-CC0F07396061"),
                    Target = parameters.Model.Entities["SYS_EntityView"],
                    Ownership = Ownership.ApplicationSpecific,
                    BackReferenceName = "EntityViewProfiles",
                    BackReferenceInvariantFriendlyName = "EntityViewProfiles",
                    IsNullable = false
                };

                entityViewProfile.Relations.Add(rel);

                // The profile name is required and capped at 100 stored characters; it becomes the
                // default display property once it has been added to the entity.
                TextProperty name = new TextProperty()
                {
                    Name = "APP_EntityViewProfileName",
                    ElementGuid = new Guid("D85BC3FF-5496-4544-ABBE-67BA8031D15D"),
                    Ownership = Ownership.ApplicationSpecific,
                    MaxStorageSize = 100,
                    IsNullable = false
                };

                entityViewProfile.Properties.Add(name);
                name.IsDefaultDisplayProperty = true;

                // Layout data is kept as raw binary with no content processing and may be null.
                BinaryProperty configuration = new BinaryProperty()
                {
                    Name = "APP_Configuration",
                    ElementGuid = new Guid("B6C98990-5D8D-4210-8C9C-D003E877ED66"),
                    Ownership = Ownership.ApplicationSpecific,
                    ContentProcessing = ContentProcessing.None,
                    StorageType = StorageType.InlineStorage,
                    IsNullable = true
                };

                entityViewProfile.Properties.Add(configuration);

                // A non-nullable flag that marks a profile as the default; no default value
                // expression is set for it here.
                BooleanProperty isDefault = new BooleanProperty()
                {
                    Name = "APP_IsDefault",
                    ElementGuid = new Guid("A4788248-9A84-45F0-9331-B593E845BFF1"),
                    Ownership = Ownership.ApplicationSpecific,
                    IsNullable = false
                };

                entityViewProfile.Properties.Add(isDefault);
            }

            // Generic keys are written and saved before the form is built below.
            DefaultLocalizer app = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            GenericKeys.SetLocalizations(app);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, app);

            // The default form name is assigned only after CreateDefaultEntityViewProfileForm has
            // run.
            EntityViewDefinitions.CreateDefaultEntityViewProfileForm(parameters.Model);

            parameters.Model.Entities["APP_EntityViewProfile"].DefaultFormName = "APP_DefaultEntityViewProfileForm";

            string trgName = "APP_EnsureSingleProfilePerUserAndEntityView";

            // The trigger is added only if no trigger of this name exists, so reruns do not
            // duplicate it. It runs per instance before changes are applied, through an IronPython
            // binding that shares the trigger's name.
            if (!entityViewProfile.Triggers.Contains(trgName))
                entityViewProfile.Triggers.Add(new DaldaVia.Data.DataModel.Triggers.Trigger()
                {
                    Name = trgName,
                    InvariantFriendlyName = "Ensure Single",
                    TriggerType = TriggerType.BeforeSave,
                    ExecutionMode = TriggerExecutionMode.OnEverySave,
                    ExecutionTime = TriggerExecutionTime.OnInsert | TriggerExecutionTime.OnUpdate,
                    Binding = new IronPythonBinding()
                    {
                        Name = trgName
                    }
                });

            // This call sits outside the check, so the trigger's Python code is refreshed on every
            // run, even when the trigger already existed.
            TriggerDefinitions.UpdatePythonCode(parameters.Model, entityViewProfile.Name, trgName);
        }

        public static BatchDelegate[] CreateBatches() => new BatchDelegate[] {
            AddEntityViewProfile
        };

    }
}
