/*
 * Filters a sequence of entity objects lazily, keeping those whose object on a named relation
 * carries the View flag in its initial permission.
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

            // Because Where is deferred, the check runs only on enumeration; every element's
            // relation must resolve to a non-null EntityObject, since the cast and the
            // InitialPermission access are unguarded.
            return entityObjects.Where(
                e => ((EntityObject)e.GetMember(relationName, true)).InitialPermission.HasFlag(PermissionType.Read));
        }

    }
}
