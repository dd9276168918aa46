/*
 * Resolves a member name of an entity object to its relation or property model element and hands
 * out one MemberAccessPermission per element, caching it in a concurrent dictionary keyed by
 * element name. OnPropertyChanged forwards a permission change for a member to its cached wrapper.
 * The wrapper raises PropertyChanged under the permission type's name, which is the same name a
 * reader passes to get that permission.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Security
{
    /// <summary>
    /// Exposes the member permissions of an entity object by member name.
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
            ModelElement element = null;
            int position = -1;
            string dataType = string.Empty;
            bool isRelation = false;
            int size;
            // ContentMap decides whether the name is a relation or a property; a name it does not
            // know throws ArgumentException before any lookup.
            if (this.EntityObject.ContentMap.TryGetFullInfo(name, out position, out isRelation, out size, out dataType))
            {
                if (isRelation)
                {
                    RelationBase relation = null;
                    this.EntityObject.Entity.AllRelations.TryGetValue(name, out relation);
                    element = relation;
                }
                else
                {
                    ModelProperty property = null;
                    this.EntityObject.Entity.Properties.TryGetValue(name, out property);
                    element = property;
                }
            }
            else
            {
                throw new ArgumentException(string.Format("Property {0} does not exist in entity.", name));
            }

            // GetOrAdd makes repeated reads of the same member return the same wrapper, so later
            // change notifications reach every caller that got it.
            return this.CachedMemberAccessPermissions.GetOrAdd(
                element.Name,
                key => this.CreateMemberAccessPermission(this.EntityObject, element));
        }

        /// <summary>
        /// Virtual so a subclass can supply a different wrapper. It runs only on a cache miss, and
        /// under concurrent reads GetOrAdd may call it more than once while still keeping a single
        /// stored result.
        /// </summary>
        protected internal virtual MemberAccessPermission CreateMemberAccessPermission(EntityObject entityObject, ModelElement modelElement)
        {
            return new MemberAccessPermission(entityObject, modelElement);
        }

        /// <summary>
        /// Only members already read through GetMember have a cached wrapper, so a change for a
        /// member that was never read raises nothing.
        /// </summary>
        protected internal void OnPropertyChanged(string memberName, PermissionType permissionType)
        {
            this.CachedMemberAccessPermissions
                .Where(map => map.Key == memberName)
                .ToList()
                .ForEach(map => map.Value.OnPropertyChanged(permissionType.ToString()));
        }
    }
}
