/*
 * Static helpers that add entities, properties, relations and role-based permissions to a writable
 * data model. Each element is keyed by name, so a repeated call finds the existing element instead
 * of adding a duplicate. Callers create or fetch an entity with AddEntity and pass it to the
 * property, relation and permission helpers. Some helpers reapply settings to an existing element
 * on every call, while AddBooleanProperty and the first AddRelation overload leave it untouched.
 * New elements get System ownership and the caller's element Guid.
 */
using System;
using System.Linq;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;



namespace DaldaVia.Programmability
{
    public class DataModelHelper
    {

        /// <summary>
        /// Creates or updates one permission per role and access type; a repeat call overwrites the
        /// condition and access type but keeps the original Guid and friendly name.
        /// </summary>
        public static void addEntityPermission(string roleName, PermissionType accessType, ModelEntityBase modelEntity, Guid guid, string actualCondition)
        {
            // The role name and CurrentUserRoles are inserted quoted, the caller's condition is
            // inserted raw as an expression, and {3} is the result used when the role test fails.
            string permissionCondition = ":Iif('{0}' In Set('{1}'), :Iif({2}, True, False), {3}) = True";
            string currentUserRoles = "CurrentUserRoles";
            // Example: roleName Manager and accessType View give APP_ManagerViewPermission, the
            // key used to find the permission on later calls.
            string permissionName = String.Format("APP_{0}{1}Permission", roleName, accessType.ToString());
            // The fallback is fixed to False, so a user outside the role never satisfies this
            // permission, whatever actualCondition says.
            string permissionStatement = String.Format(permissionCondition, roleName, currentUserRoles, actualCondition, "False");

            if (!modelEntity.Permissions.Contains(permissionName))
            {
                modelEntity.Permissions.Add(new Permission()
                {
                    Name = permissionName,
                    InvariantFriendlyName = permissionName,
                    AccessType = accessType,
                    ElementGuid = guid,
                    Condition = permissionStatement
                });
            }
            else
            {
                modelEntity.Permissions[permissionName].Condition = permissionStatement;
                modelEntity.Permissions[permissionName].AccessType = accessType;
            }
        }

        /// <summary>
        /// Adds the DateTime property when absent, then reapplies the friendly name and default
        /// expression and forces it nullable, for existing properties too.
        /// </summary>
        public static void AddDateTimeProperty(ModelEntityBase entity, string propertyName, string friendlyName,
            string defaultValueExpression, Guid elementGuid)
        {
            ModelProperty property;
            // Fills property when it already exists; the Contains check below decides whether a
            // new property replaces the null.
            entity.Properties.TryGetValue(propertyName, out property);

            if (!entity.Properties.Contains(propertyName))
            {
                property = new DateTimeProperty()
                {
                    Name = propertyName,
                    ElementGuid = elementGuid,
                    Ownership = Ownership.System
                };
                
                entity.Properties.Add(property);
            }
            property.InvariantFriendlyName = friendlyName;
            property.DefaultValueExpression = defaultValueExpression;
            property.IsNullable = true;
        }

        /// <summary>
        /// Adds the relation only when its name is absent; an existing relation keeps its target
        /// and back-reference settings unchanged.
        /// </summary>
        public static void AddRelation(ModelEntityBase entity,
            ModelEntityBase targetEntity, string relationName, string backReferenceName,
                                                     string backReferenceInvariantName, Guid elementGuid)
        {
            if (!entity.Relations.Contains(relationName))
            {
                entity.Relations.Add(new Relation()
                {
                    Name = relationName,
                    Target = targetEntity,
                    ElementGuid = elementGuid,
                    BackReferenceName = backReferenceName,
                    BackReferenceInvariantFriendlyName = backReferenceInvariantName
                });
            }
        }

        /// <summary>
        /// Adds the property only if absent; an existing property keeps its old friendly name,
        /// default and nullability.
        /// </summary>
        public static void AddBooleanProperty(ModelEntityBase entity, string propertyName, string friendlyName,
            string defaultValueExpression, Guid elementGuid, bool isNullable)
        {
            if (!entity.Properties.Contains(propertyName))
            {
                entity.Properties.Add(new BooleanProperty
                {
                    Name = propertyName,
                    InvariantFriendlyName = friendlyName,
                    DefaultValueExpression = defaultValueExpression,
                    ElementGuid = elementGuid,
                    Ownership = Ownership.System,
                    IsNullable = isNullable
                });
            }
        }

        /// <summary>
        /// Returns the entity named entityName, creating it with System ownership when the model
        /// has none, so callers can chain further additions on either result.
        /// </summary>
        public static ModelEntityBase AddEntity(Model writableModel, string entityName, Guid guid)
        {
            ModelEntityBase entity;
            if (!writableModel.Entities.TryGetValue(entityName, out entity))
            {
                entity = new ModelEntity()
                {
                    Name = entityName,
                    ElementGuid = guid,
                    Ownership = Ownership.System
                };
                writableModel.Entities.Add(entity);
            }
            return entity;
        }

        /// <summary>
        /// Works like the other DateTime overload, except that nullability comes from isNullable
        /// instead of being forced true.
        /// </summary>
        public static void AddDateTimeProperty(ModelEntityBase entity, string propertyName, string friendlyName,
            string defaultValueExpression, bool isNullable, Guid elementGuid)
        {
            ModelProperty property;
            entity.Properties.TryGetValue(propertyName, out property);

            if (!entity.Properties.Contains(propertyName))
            {
                property = new DateTimeProperty()
                {
                    Name = propertyName,
                    ElementGuid = elementGuid,
                    Ownership = Ownership.System
                };

                entity.Properties.Add(property);
            }
            property.InvariantFriendlyName = friendlyName;
            property.DefaultValueExpression = defaultValueExpression;
            property.IsNullable = isNullable;
        }

        /// <summary>
        /// Creates the relation when missing, then always reapplies nullability and back-reference
        /// names; the target and Guid of an existing relation are not changed.
        /// </summary>
        public static void AddRelation(ModelEntityBase entity,
            ModelEntityBase targetEntity, string relationName, string backReferenceName,
                                                     string backReferenceInvariantName, bool isNullable, Guid elementGuid)
        {
            Relation relation;
            if (!entity.Relations.TryGetValue(relationName, out relation))
            {
                relation = new Relation()
                {
                    Name = relationName,
                    Target = targetEntity,
                    ElementGuid = elementGuid
                };
                entity.Relations.Add(relation);
            }
            relation.IsNullable = isNullable;
            relation.BackReferenceName = backReferenceName;
            relation.BackReferenceInvariantFriendlyName = backReferenceInvariantName;
        }

        /// <summary>
        /// Creates a binary property that is not the default display property when missing;
        /// friendly name and content processing are reapplied on every call, while nullability is
        /// set only on creation.
        /// </summary>
        private static void AddBinaryProperty(ModelEntityBase entity, string propertyName, string friendlyName,
            ContentProcessing contentProcessing, bool isNullable, Guid guid) {
            ModelProperty property;
            if (!entity.Properties.TryGetValue(propertyName, out property)) {
                property = new BinaryProperty() {
                    Name = propertyName,
                    Ownership = Ownership.System,
                    IsDefaultDisplayProperty = false,
                    IsNullable = isNullable,
                    ElementGuid = guid
                };
                entity.Properties.Add(property);
            }
            // An existing property of this name must be a BinaryProperty, or the cast on the next
            // line throws InvalidCastException.
            property.InvariantFriendlyName = friendlyName;
            ((BinaryProperty)property).ContentProcessing = contentProcessing;
        }
    }
}
