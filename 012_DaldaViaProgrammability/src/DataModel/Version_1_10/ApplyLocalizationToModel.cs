using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.Programmability.DataModel.Version_1_10
{
    /// <summary>
    /// Applies a <see cref="DefaultLocalizer"/> to the target <see cref="Model">model</see>.
    /// </summary>
    public static class ApplyLocalizationToModel
    {
        #region methods

        /// <summary>
        /// Applies localizations to the target model.
        /// </summary>
        /// <param name="targetModel">The model, that should be localized.</param>
        /// <param name="localizer">The localizer, that contains default localizations.</param>
        /// <param name="culture">The culture to localize to.</param>
        public static void Apply(Model targetModel, DefaultLocalizer localizer, string culture)
        {
            // Entities, views, actions and named sets are each matched to a localizer by Name.
            // Elements without a localizer entry, or whose localizer lacks the culture, keep their
            // current text.
            foreach (ModelEntityBase entity in targetModel.Entities)
            {
                EntityLocalizer entityLocalizer = null;
                if (localizer.Entities.TryGetLocalizer(entity.Name, out entityLocalizer))
                {
                    Apply(entity, entityLocalizer, culture);
                }
            }

            foreach (DaldaVia.Data.DataModel.EntityView view in targetModel.EntityViews)
            {
                EntityViewLocalizer viewLocalizer = null;
                if (localizer.EntityViews.TryGetLocalizer(view.Name, out viewLocalizer))
                {
                    Apply(view, viewLocalizer, culture);
                }
            }

            foreach (ModelAction action in targetModel.Actions)
            {
                ActionLocalizer actionLocalizer = null;
                if (localizer.Actions.TryGetLocalizer(action.Name, out actionLocalizer))
                {
                    Apply(action, actionLocalizer, culture);
                }
            }

            foreach (NamedSetDefinition namedSet in targetModel.NamedSetDefinitions)
            {
                NamedSetDefinitionLocalizer namedSetLocalizer = null;
                if (localizer.NamedSetDefinitions.TryGetLocalizer(namedSet.Name, out namedSetLocalizer))
                {
                    Apply(namedSet, namedSetLocalizer, culture);
                }
            }

        }

        /// <summary>
        /// Applies localization to a <see cref="NamedSetDefinition"/>.
        /// </summary>
        /// <param name="target">The <see cref="NamedSetDefinition"/> to apply the localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(NamedSetDefinition target, NamedSetDefinitionLocalizer localizer, string culture)
        {
            // The localized text overwrites the invariant friendly name, so after this runs the
            // model holds text in the chosen culture rather than a separate translation.
            if (localizer.FriendlyName.ContainsCulture(culture))
                target.InvariantFriendlyName = localizer.FriendlyName[culture];
        }

        /// <summary>
        /// Applies localization to a <see cref="ModelAction"/>.
        /// </summary>
        /// <param name="target">The <see cref="ModelAction"/> to apply the localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(ModelAction target, ActionLocalizer localizer, string culture)
        {
            if (localizer.FriendlyName.ContainsCulture(culture))
                target.InvariantFriendlyName = localizer.FriendlyName[culture];

            // Permissions under actions, views, properties and relations are looked up in the
            // localizer of their parent, so a permission name only needs to be unique within that
            // parent.
            foreach (DaldaVia.Data.Security.Permission permission in target.Permissions)
            {
                PermissionLocalizer permissionLocalizer = null;
                if (localizer.Permissions.TryGetLocalizer(permission.Name, out permissionLocalizer))
                {
                    Apply(permission, permissionLocalizer, culture);
                }
            }
        }

        /// <summary>
        /// Applies localization to an <see cref="EntityView"/>.
        /// </summary>
        /// <param name="target">The <see cref="EntityView"/> to apply the localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(DaldaVia.Data.DataModel.EntityView target, EntityViewLocalizer localizer, string culture)
        {
            if (localizer.FriendlyName.ContainsCulture(culture))
                target.InvariantFriendlyName = localizer.FriendlyName[culture];

            foreach (DaldaVia.Data.Security.Permission permission in target.Permissions)
            {
                PermissionLocalizer permissionLocalizer = null;
                if (localizer.Permissions.TryGetLocalizer(permission.Name, out permissionLocalizer))
                {
                    Apply(permission, permissionLocalizer, culture);
                }
            }
        }

        /// <summary>
        /// Applies localization to a <see cref="ValidationRule"/>.
        /// </summary>
        /// <param name="target">The <see cref="ValidationRule"/> to apply the localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(ValidationRule target, ValidationRuleLocalizer localizer, string culture)
        {
            // The friendly name and the error message are checked separately; a localizer that has
            // only one of them for the culture updates just that one.
            if (localizer.FriendlyName.ContainsCulture(culture))
                target.InvariantFriendlyName = localizer.FriendlyName[culture];
            if (localizer.ErrorMessage.ContainsCulture(culture))
                target.Message = localizer.ErrorMessage[culture];
        }

        /// <summary>
        /// Applies localization to a <see cref="Permission"/>.
        /// </summary>
        /// <param name="target">The <see cref="Permission"/> to apply the localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(DaldaVia.Data.Security.Permission target, PermissionLocalizer localizer, string culture)
        {
            if (localizer.FriendlyName.ContainsCulture(culture))
                target.InvariantFriendlyName = localizer.FriendlyName[culture];
            if (localizer.ErrorMessage.ContainsCulture(culture))
                target.Message = localizer.ErrorMessage[culture];
        }

        /// <summary>
        /// Applies localization to a <see cref="ModelEntityBase"/>.
        /// </summary>
        /// <param name="targetEntity">The <see cref="ModelEntityBase"/> to localize.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(ModelEntityBase targetEntity, EntityLocalizer localizer, string culture)
        {
            if (localizer.FriendlyName.ContainsCulture(culture))
                targetEntity.InvariantFriendlyName = localizer.FriendlyName[culture];

            // Properties, relations, logical relations, validation rules and permissions are each
            // matched by Name in the corresponding collection of the entity localizer.
            foreach (ModelProperty modelProperty in targetEntity.Properties)
            {
                PropertyLocalizer propertyLocalizer = null;
                if (localizer.Properties.TryGetLocalizer(modelProperty.Name, out propertyLocalizer))
                {
                    Apply(modelProperty, propertyLocalizer, culture);
                }
            }

            foreach (Relation relation in targetEntity.Relations)
            {
                RelationLocalizer relationLocalizer = null;
                if (localizer.Relations.TryGetLocalizer(relation.Name, out relationLocalizer))
                {
                    Apply(relation, relationLocalizer, culture);
                }
            }

            foreach (LogicalRelation logicalRelation in targetEntity.LogicalRelations)
            {
                LogicalRelationLocalizer logicalRelationLocalizer = null;
                if (localizer.LogicalRelations.TryGetLocalizer(logicalRelation.Name, out logicalRelationLocalizer))
                {
                    Apply(logicalRelation, logicalRelationLocalizer, culture);
                }
            }

            foreach (ValidationRule validationRule in targetEntity.ValidationRules)
            {
                ValidationRuleLocalizer validationRuleLocalizer = null;
                if (localizer.ValidationRules.TryGetLocalizer(validationRule.Name, out validationRuleLocalizer))
                {
                    Apply(validationRule, validationRuleLocalizer, culture);
                }
            }

            foreach (DaldaVia.Data.Security.Permission permission in targetEntity.Permissions)
            {
                PermissionLocalizer permissionLocalizer = null;
                if (localizer.Permissions.TryGetLocalizer(permission.Name, out permissionLocalizer))
                {
                    Apply(permission, permissionLocalizer, culture);
                }
            }

        }

        /// <summary>
        /// Applies localization to a <see cref="Relation"/>.
        /// </summary>
        /// <param name="relation">The <see cref="Relation"/> to apply localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(Relation relation, RelationLocalizer localizer, string culture)
        {
            if (localizer.FriendlyName.ContainsCulture(culture))
                relation.InvariantFriendlyName = localizer.FriendlyName[culture];

            // Relations carry a second name for the back-reference side, which is localized
            // separately from the forward name.
            if (localizer.BackReferenceFriendlyName.ContainsCulture(culture))
                relation.BackReferenceInvariantFriendlyName = localizer.BackReferenceFriendlyName[culture];

            foreach (DaldaVia.Data.Security.Permission permission in relation.Permissions)
            {
                PermissionLocalizer permissionLocalizer = null;
                if (localizer.Permissions.TryGetLocalizer(permission.Name, out permissionLocalizer))
                {
                    Apply(permission, permissionLocalizer, culture);
                }
            }
        }

        /// <summary>
        /// Applies localization to a <see cref="LogicalRelation"/>.
        /// </summary>
        /// <param name="logicalRelation">The <see cref="LogicalRelation"/> to apply localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(LogicalRelation logicalRelation, LogicalRelationLocalizer localizer, string culture)
        {
            if (localizer.FriendlyName.ContainsCulture(culture))
                logicalRelation.InvariantFriendlyName = localizer.FriendlyName[culture];

            foreach (DaldaVia.Data.Security.Permission permission in logicalRelation.Permissions)
            {
                PermissionLocalizer permissionLocalizer = null;
                if (localizer.Permissions.TryGetLocalizer(permission.Name, out permissionLocalizer))
                {
                    Apply(permission, permissionLocalizer, culture);
                }
            }
        }

        /// <summary>
        /// Applies localization to a <see cref="ModelProperty"/>.
        /// </summary>
        /// <param name="property">The <see cref="ModelProperty"/> to apply localization to.</param>
        /// <param name="localizer">The localization to apply.</param>
        /// <param name="culture">The culture.</param>
        private static void Apply(ModelProperty property, PropertyLocalizer localizer, string culture)
        {
            if (localizer.FriendlyName.ContainsCulture(culture))
                property.InvariantFriendlyName = localizer.FriendlyName[culture];

            foreach (DaldaVia.Data.Security.Permission permission in property.Permissions)
            {
                PermissionLocalizer permissionLocalizer = null;
                if (localizer.Permissions.TryGetLocalizer(permission.Name, out permissionLocalizer))
                {
                    Apply(permission, permissionLocalizer, culture);
                }
            }
        }

        #endregion
    }
}
