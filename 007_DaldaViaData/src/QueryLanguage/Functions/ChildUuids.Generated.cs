/*
 * Collects the Guid of a node and of all its descendants in a parent/child hierarchy stored as
 * rows of a relation entity. Main checks that the entity and its members exist and resolves each
 * member name to a Guid path with GetMemberPath. It then runs one query over all rows and groups
 * the edges by parent id. Process walks those edges depth-first into the result set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using DaldaVia.Data.DataModel;
using System.Data.SqlTypes;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    /// <summary>
    /// Get uuids of all child nodes including the passed node.
    /// </summary>
    [InMemory(typeof(Guid[]))]
    internal class ChildUuids : InMemoryFunction
    {
        /// <summary>
        /// Shared instance returned for a null or empty node id.
        /// </summary>
        static HashSet<Guid> Empty = new HashSet<Guid>();

        internal ChildUuids()
        {
        }

        internal ChildUuids(DataContext context)
            : base(context)
        {
        }

        internal HashSet<Guid> Main(Guid? nodeId, string relationEntityName, string parentIdMemberName)
        {
            return Main(nodeId, relationEntityName, parentIdMemberName, null, true);
        }

        internal HashSet<Guid> Main(Guid? nodeId, string relationEntityName, string parentIdMemberName, string childIdMemberName)
        {
            return Main(nodeId, relationEntityName, parentIdMemberName, childIdMemberName, true);
        }

        /// <summary>
        /// childIdMemberName falls back to the entity name plus "Uuid". Unless includeNodeId is
        /// false, the start node is part of the result.
        /// </summary>
        internal HashSet<Guid> Main(Guid? nodeId, string relationEntityName, string parentIdMemberName, string childIdMemberName, bool includeNodeId)
        {
            var result = new HashSet<Guid>();
            if (nodeId == null || nodeId == Guid.Empty)
                return Empty;
            if (string.IsNullOrEmpty(relationEntityName) || !Context.Model.Entities.Contains(relationEntityName))
                throw new ArgumentException(string.Format("Could not find relation entity '{0}'.", relationEntityName));
            var entity = Context.Model.Entities[relationEntityName];
            if (string.IsNullOrEmpty(childIdMemberName))
                childIdMemberName = entity.Name + "Uuid";
            var childIdMember = GetMemberPath(childIdMemberName, entity);
            var parentIdMember = GetMemberPath(parentIdMemberName, entity);
            // Doubled braces print literal braces in the query text; the two member paths fill the
            // ParentId and ChildId columns.
            var query = string.Format("From X In {0} Select New With {{ .ParentId = X.{1}, .ChildId = X.{2} }}", entity.Name, parentIdMember, childIdMember);
            // Rows without a parent are dropped, and the rest are grouped into a
            // parent-to-children lookup, so each node's children are found without a further
            // query.
            var edges = Context.Select(query).Select(e => new Edge() { ParentId = (Guid?)e.GetMember("ParentId"), ChildId = (Guid?)e.GetMember("ChildId") })
                .Where(e => e.ParentId != null).GroupBy(e => e.ParentId.Value)
                .ToDictionary(g => g.Key, g => g.ToArray());
            Process(nodeId.Value, result, edges);
            if (!includeNodeId)
                result.Remove(nodeId.Value);
            return result;
        }

        /// <summary>
        /// A relation member resolves to its target's Uuid. For example, a relation "Parent" to
        /// entity "Project" gives "Parent.ProjectUuid". Any other member must be a Guid property or
        /// the entity's own name plus Uuid, otherwise the method throws.
        /// </summary>
        static string GetMemberPath(string memberName, ModelEntityBase entity)
        {
            bool isRelation = entity.Relations.Contains(memberName);
            bool isSelfUuid = UuidNameCompare.EqualsNamePlusUuid(memberName, entity.Name) || UuidNameCompare.EqualsNamePlusUuid(memberName, entity.NonPrefixedName);
            if (!isRelation && !entity.Properties.Contains(memberName) && !isSelfUuid)
                throw new ArgumentException(string.Format("Could not find member '{0}' in entity '{1}'.", memberName, entity.Name));
            if (isRelation)
            {
                var relationEntity = entity.Relations[memberName].Target;
                return memberName + "." + relationEntity.Name + "Uuid";
            }
            if (!isSelfUuid && !(entity.Properties[memberName] is GuidProperty))
                throw new ArgumentException(string.Format("Member '{0}' in entity '{1}' is not a Guid property.", memberName, entity.Name));
            return memberName;
        }

        void Process(Guid nodeId, HashSet<Guid> children, Dictionary<Guid, Edge[]> edges)
        {
            // HashSet.Add returns false for a node already seen, so cycles and shared descendants
            // stop the recursion instead of looping. Children with a null id are skipped.
            if (children.Add(nodeId) && edges.ContainsKey(nodeId))
            {
                foreach (var edge in edges[nodeId])
                    if (edge.ChildId != null)
                        Process(edge.ChildId.Value, children, edges);
            }
        }

        struct Edge
        {
            public Guid? ParentId { get; set; }
            public Guid? ChildId { get; set; }
        }
    }
}
