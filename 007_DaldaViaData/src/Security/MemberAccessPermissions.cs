/*
 * Resolves a dynamic member name to a relation or property of the entity's model and returns a
 * cached MemberAccessPermission for it. The cache lives as long as this object, so repeated reads
 * return the same instance. That reuse is what lets OnPropertyChanged reach the permission objects
 * that bindings already hold.
 */
using System;
using System.Collections.Concurrent;
using DaldaVia.Data.DataModel;
using System.Linq;

namespace DaldaVia.Data.Security
{
    /// <summary>
    /// Represents CRUD permissions on entity members.
    /// </summary>
    public class MemberAccessPermissions : DynamicObject
    {
        public MemberAccessPermissions(EntityObject entityObject)
        {
            this.EntityObject = entityObject;
            this.CachedMemberAccessPermissions = new ConcurrentDictionary<string, MemberAccessPermission>();
        }

        private EntityObject EntityObject { get; set; }

        private ConcurrentDictionary<string, MemberAccessPermission> CachedMemberAccessPermissions { get; set; }

        public override object GetMember(string name)
        {
            ModelElement modelElement = null;
            int id = -1;
            var columnPath = string.Empty;
            bool isEntityRelation = false;
            int index;
            // The content map decides whether the name is a relation or a plain property; a name
            // it does not know raises ArgumentException.
            if (this.EntityObject.ContentMap.TryGetFullInfo(name, out id, out isEntityRelation, out index, out columnPath))
            {
                if (isEntityRelation)
                {
                    RelationBase relation = null;
                    // If the chosen dictionary lacks the name, modelElement stays null and reading
                    // its Name below throws.
                    this.EntityObject.Entity.AllRelations.TryGetValue(name, out relation);
                    modelElement = relation;
                }
                else
                {
                    ModelProperty property = null;
                    this.EntityObject.Entity.Properties.TryGetValue(name, out property);
                    modelElement = property;
                }
            }
            else
            {
                throw new ArgumentException(string.Format("Property {0} does not exist in entity.", name));
            }
            // The cache is keyed by the model element's name. On concurrent first reads the
            // factory may run more than once, but only one instance is kept.
            return this.CachedMemberAccessPermissions.GetOrAdd(modelElement.Name, e => this.CreateMemberAccessPermission(this.EntityObject, modelElement));
        }

        /// <summary>
        /// Virtual so that a subclass can supply its own permission objects.
        /// </summary>
        protected internal virtual MemberAccessPermission CreateMemberAccessPermission(EntityObject entityObject, ModelElement modelElement)
        {
            return new MemberAccessPermission(entityObject, modelElement);
        }

        protected internal void OnPropertyChanged(string memberName, PermissionType permissionType)
        {
            // Only members that are already cached get notified; a member never read has no
            // instance, so nothing can be bound to it.
            this.CachedMemberAccessPermissions.Where(map => map.Key == memberName).ToList().ForEach(map =>
            {
                map.Value.OnPropertyChanged(permissionType.ToString());
            });
        }
    }
}
