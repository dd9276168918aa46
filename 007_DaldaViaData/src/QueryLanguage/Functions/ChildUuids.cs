/*
 * Collects the IDs of all nodes reachable from a starting node in a graph stored as relation
 * entities, each row linking a parent ID to a child ID. Main checks the names it is given against
 * the model and resolves the two members to query paths with GetMemberPath. It then selects every
 * relation row, groups the rows by parent into an adjacency dictionary and walks it depth-first
 * with Process, which collects nodes into a shared HashSet. The starting node is in the result
 * unless includeNodeId is false.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Data.SqlTypes;
using System.Linq.Expressions;
using System.Collections.Generic;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    [InMemory(typeof(Guid[]))]
    internal class ChildUuids : InMemoryFunction
    {
        internal ChildUuids()
        {
        }

        internal ChildUuids(DataContext context)
            : base(context)
        {
        }

        /// <summary>
        /// Shorthand overloads: a null childIdMemberName falls back to the entity name plus "Uuid",
        /// and includeNodeId defaults to true.
        /// </summary>
        internal HashSet<Guid> Main(Guid? nodeId, string relationEntityName, string parentIdMemberName)
        {
            return this.Main(nodeId, relationEntityName, parentIdMemberName, null, true);
        }

        internal HashSet<Guid> Main(Guid? nodeId, string relationEntityName, string parentIdMemberName, string childIdMemberName)
        {
            return this.Main(nodeId, relationEntityName, parentIdMemberName, childIdMemberName, true);
        }

        internal HashSet<Guid> Main(Guid? nodeId, string relationEntityName, string parentIdMemberName, string childIdMemberName, bool includeNodeId)
        {
            HashSet<Guid> children = new HashSet<Guid>();

            // Guid.Empty is rejected the same way as null.
            if (nodeId == null || nodeId == Guid.Empty) throw new ArgumentException("Node ID has to be provided.", "nodeId");
            if (String.IsNullOrEmpty(relationEntityName) || !this.Context.Model.Entities.Contains(relationEntityName)) throw new ArgumentException(String.Format("Could not find relation entity '{0}'.", relationEntityName));

            // Validate entity and member names to mitigate the risk of SQL injection.
            ModelEntityBase relationEntity = this.Context.Model.Entities[relationEntityName];
            // For a relation entity named "Link", the default child member is "LinkUuid".
            if (String.IsNullOrEmpty(childIdMemberName)) childIdMemberName = relationEntity.Name + "Uuid";

            // Only names that GetMemberPath finds in the model come back as paths, so only names
            // known to the model are put into the query text below.
            string childIdMemberPath = GetMemberPath(childIdMemberName, relationEntity) as string;
            string parentIdMemberPath = GetMemberPath(parentIdMemberName, relationEntity) as string;

            // Query relation entities.

            string queryText = String.Format("From X In {0} Select New With {{ .ParentId = X.{1}, .ChildId = X.{2} }}",
                relationEntity.Name, parentIdMemberPath, childIdMemberPath);

            // All relation rows are read in one query, so the traversal below runs in memory
            // without further queries.
            IEnumerable<EntityObject> entities = this.Context.Select(queryText);

            // Group query results by parent nodes.

            IEnumerable<Edge> query = entities.Select(e => new Edge() { ParentId = (Guid?)e.GetMember("ParentId"), ChildId = (Guid?)e.GetMember("ChildId") });
            // Rows without a parent cannot start an edge and are dropped before grouping.
            query = query.Where(e => e.ParentId != null);
            
            // Maps each parent ID to all of its outgoing edges. Duplicate rows stay in the arrays
            // but add nothing, because Process visits each node only once.
            var edges = query.GroupBy(e => e.ParentId.Value).ToDictionary(g => g.Key, g => g.ToArray());

            // Process graph.

            this.Process(nodeId.Value, children, edges);
            // The start node is removed after the walk, so it is excluded even when a cycle leads
            // back to it.
            if (!includeNodeId) children.Remove(nodeId.Value);

            // Return results.

            return children;
        }

        /// <summary>
        /// Turns a member name into a path usable in the select. A relation member becomes a
        /// navigation to the target's key: relation "Parent" targeting entity "Node" gives
        /// "Parent.NodeUuid". A plain property must be a GuidProperty. A name matching the entity
        /// name plus "Uuid" is returned unchanged, with no type check.
        /// </summary>
        private static string GetMemberPath(string memberName, ModelEntityBase entity)
        {
            bool isRelation = entity.Relations.Contains(memberName);
            bool isNameWithUuid = memberName.EqualsNamePlusUuid(entity.Name) || memberName.EqualsNamePlusUuid(entity.NonPrefixedName);

            if (!isRelation && !entity.Properties.Contains(memberName) && !isNameWithUuid) throw new ArgumentException(String.Format("Could not find member '{0}' in entity '{1}'.", memberName, entity.Name));

            if (isRelation)
            {
                ModelEntityBase otherEntity = entity.Relations[memberName].Target;
                return memberName + "." + otherEntity.Name + "Uuid";
            }
            else if (!isNameWithUuid && !(entity.Properties[memberName] is GuidProperty)) throw new ArgumentException(String.Format("Member '{0}' in entity '{1}' is not a Guid property.", memberName, entity.Name));

            // NOTE: It's assumed that nameWithUuid is a Guid member.
            return memberName;
        }

        /// <summary>
        /// Depth-first walk. HashSet.Add returns false for a node already seen, which stops cycles
        /// and repeated visits. With edges A→B, B→C, C→A and D→E, starting at A gives {A, B, C}.
        /// Recursion depth grows with the length of the longest path from the start node.
        /// </summary>
        private void Process(Guid nodeId, HashSet<Guid> children, Dictionary<Guid, Edge[]> edges)
        {
            if (children.Add(nodeId) && edges.ContainsKey(nodeId))
            {
                foreach (Edge edge in edges[nodeId])
                {
                    // Edges whose child ID is null are skipped.
                    if (edge.ChildId != null) this.Process(edge.ChildId.Value, children, edges);
                }
            }
        }

        /// <summary>
        /// One relation row projected to its parent and child IDs, kept nullable as read from the
        /// query result.
        /// </summary>
        private struct Edge
        {
            public Guid? ParentId { get; set; }

            public Guid? ChildId { get; set; }
        }
    }
}
