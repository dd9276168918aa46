/*
 * User management on the users themselves: a user can be disabled, and tenant admins manage the
 * users' master data. Adds APP_IsEnabled and APP_IsTenantAdmin to APP_UserDetail and the trigger
 * APP_UserProvisioning that guards the users' master data; ImprovementsTrigger brings the
 * trigger's source up to date.
 */
namespace DaldaVia.UI.Common.DataModel
{
    using System;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.Data.DataModel.Triggers;
    using DaldaVia.Data.Install;
    using DaldaVia.Data.Localization.Default;
    using DaldaVia.UI.Common.DataModel.Localization;
    using DaldaVia.UI.Common.DataModel.Triggers;
    using DaldaVia.UI.Common.Version;

    /// <summary>
    /// Each element this batch adds is added only when no element of that name exists yet, so a
    /// rerun on a model that already has them adds nothing and leaves the existing ones as they
    /// are.
    /// </summary>
    [Feature("9E4B2C7A-1D3F-4A68-B5C2-7F0E8D6A4B31", "UserManagement")]
    public class UserManagement
    {
        /// <summary>
        /// The same name is used as the trigger's name, as its binding's name and as the second
        /// part of the embedded resource name, so the source is read from
        /// "APP_UserDetail.APP_UserProvisioning.py" when the entity is named APP_UserDetail.
        /// </summary>
        private const string TriggerName = "APP_UserProvisioning";

        [Batch("C3A5E8F1-6B2D-4F7A-9E0C-4D1B8A2F6E57", BatchMode.Install)]
        public static void AddUserManagement(BatchParameters parameters)
        {
            var userDetail = parameters.Model.Entities["APP_UserDetail"];
            if (!userDetail.Properties.Contains("APP_IsEnabled"))
            {
                // New user details get the default True, so a user counts as enabled until someone
                // sets the flag to false.
                userDetail.Properties.Add(new BooleanProperty { Name = "APP_IsEnabled", ElementGuid = new Guid("7A1C3E5F-2B4D-4F6A-8C0E-1D3F5A7B9C2E"), InvariantFriendlyName = "Enabled", IsNullable = true, DefaultValueExpression = "True", Ownership = Ownership.ApplicationSpecific });
            }

            if (!userDetail.Properties.Contains("APP_IsTenantAdmin"))
            {
                // With the default False, a new user detail is not a tenant admin until this flag
                // is set.
                userDetail.Properties.Add(new BooleanProperty { Name = "APP_IsTenantAdmin", ElementGuid = new Guid("4E6A8C0B-3D5F-4A7C-9E1B-2F4D6A8C0E3B"), InvariantFriendlyName = "Tenant Admin", IsNullable = true, DefaultValueExpression = "False", Ownership = Ownership.ApplicationSpecific });
            }

            if (!userDetail.Triggers.Contains(TriggerName))
            {
                // The trigger runs before each save that inserts, updates or deletes a user
                // detail. Its source is copied from the resource at install time, so later changes
                // to that resource reach the model only through ImprovementsTrigger.
                userDetail.Triggers.Add(new DaldaVia.Data.DataModel.Triggers.Trigger
                {
                    Name = TriggerName,
                    ElementGuid = new Guid("B8D0F2A4-5C7E-4B9D-A1C3-6E8F0A2C4D5F"),
                    InvariantFriendlyName = "User Provisioning",
                    TriggerType = TriggerType.BeforeSave,
                    ExecutionMode = TriggerExecutionMode.OnEverySave,
                    ExecutionTime = TriggerExecutionTime.OnInsert | TriggerExecutionTime.OnUpdate | TriggerExecutionTime.OnDelete,
                    Binding = new IronPythonBinding { Name = TriggerName, SourceCode = TriggerDefinitions.GetSource(userDetail.Name, TriggerName) }
                });
            }

            // Runs after the new elements are added so that their friendly names and texts are
            // taken into the application localizations.
            var localizer = DefaultLocalizationManager.GetApplicationLocalizations(parameters.DataContext);
            Entities.SetLocalizations(localizer);
            DefaultLocalizationManager.SaveDirtyApplicationLocalizations(parameters.DataContext, localizer);
        }

        /// <summary>
        /// Brings the source of the user provisioning trigger up to date.
        /// </summary>
        public static void ImprovementsTrigger(BatchParameters parameters)
        {
            // Reads the current resource text and writes it into the model only if the trigger's
            // binding is a SourceCodeBinding and its text differs.
            TriggerDefinitions.UpdatePythonCode(parameters.Model, "APP_UserDetail", TriggerName);
        }

        public static BatchDelegate[] CreateBatches()
        {
            // Returns only the install batch.
            return new BatchDelegate[] { AddUserManagement };
        }
    }
}
