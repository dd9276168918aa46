namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Orders entity objects by their relations to each other, for writing them without breaking foreign keys.
    /// </summary>
    internal static class EntityObjectRelationSort
    {
        /// <summary>
        /// Puts each object before the objects of the same set it relates to (referencing before referenced);
        /// objects in a relation cycle keep the order in which they are reached.
        /// </summary>
        internal static IEnumerable<EntityObject> Topological(IEnumerable<EntityObject> entityObjects)
        {
            var set = new Dictionary<Guid, EntityObject>();
            foreach (var entityObject in entityObjects)
            {
                set[entityObject.ObjectUuid] = entityObject;
            }

            var visited = new HashSet<Guid>();
            var referencedFirst = new List<EntityObject>();
            foreach (var entityObject in set.Values)
            {
                Visit(entityObject, set, visited, referencedFirst);
            }

            referencedFirst.Reverse();
            return referencedFirst;
        }

        private static void Visit(EntityObject entityObject, Dictionary<Guid, EntityObject> set, HashSet<Guid> visited, List<EntityObject> referencedFirst)
        {
            if (!visited.Add(entityObject.ObjectUuid))
            {
                return;
            }

            foreach (var relation in entityObject.Entity.Relations)
            {
                var target = entityObject.RelationIdentifiers.GetMember(relation.Name, true) as Guid?;
                EntityObject targetObject;
                if (target.HasValue && set.TryGetValue(target.Value, out targetObject))
                {
                    Visit(targetObject, set, visited, referencedFirst);
                }
            }

            referencedFirst.Add(entityObject);
        }
    }
}
