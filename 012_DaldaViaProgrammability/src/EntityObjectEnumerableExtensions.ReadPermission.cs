/*
 * Filters a sequence of entity objects lazily, keeping those whose object on a named relation
 * carries the Read flag in its initial permission.
 */
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Security;

namespace DaldaVia.Programmability {
    public static class EntityObjectEnumerableExtensions {

        /// <summary>
        /// Removes entity objects whose related object cannot be viewed by the current user
        /// </summary>
        /// <param name="entityObjects">The entities which referenced entity objects should be checked</param>
        /// <param name="relationName">The name of the relation</param>
        /// <returns>An IEnumerable of entity objects whose related object can be seen (queried) by the current user</returns>
        public static IEnumerable<EntityObject> RemoveRelationsWithoutPermission(this IEnumerable<EntityObject> entityObjects,
            string relationName) {

            // Because Where is deferred, the check runs only on enumeration. A related object that
            // was not loaded (the select did not include the relation, so the member holds its
            // identifier) carries no permission to check, and the entity is kept.
            return entityObjects.Where(e =>
            {
                var related = e.GetMember(relationName, true) as EntityObject;
                return related == null || related.InitialPermission.HasFlag(PermissionType.Read);
            });
        }

    }
}
