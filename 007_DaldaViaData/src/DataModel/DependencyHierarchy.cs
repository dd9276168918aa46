/*
 * Holds a tree of entity dependencies: each DependentModelEntities entry pairs a Relation with a
 * Dependency that carries its own nested DependencyHierarchy. FlattenDependencyHierarchy walks
 * this tree depth-first, and ToString prints the same walk as indented entity names.
 */
using System.Collections.Generic;
using System.Text;

namespace DaldaVia.Data.DataModel
{
    public class DependencyHierarchy
    {
        public DependencyHierarchy()
        {
            DependentModelEntities = new Stack<KeyValuePair<Relation, Dependency>>();
        }

        public ModelEntityBase SourceModelEntity { get; set; }

        public ModelEntityBase TargetModelEntity { get; set; }

        public Stack<KeyValuePair<Relation, Dependency>> DependentModelEntities { get; set; }

        public DependencyHierarchy RelationDependencyHierarchy { get; set; }

        /// <summary>
        /// True when no RelationDependencyHierarchy is attached.
        /// </summary>
        public bool IsRelationDependencyHierarchyLeaf
        {
            get { return this.RelationDependencyHierarchy == null; }
        }

        /// <summary>
        /// Children come before their parent: entries are taken in stack order, most recently
        /// pushed first, and each nested hierarchy is flattened before its own Dependency is
        /// yielded.
        /// </summary>
        public IEnumerable<Dependency> FlattenDependencyHierarchy()
        {
            foreach (var hier in DependentModelEntities)
            {
                foreach (var dependency in hier.Value.DependencyHierarchy.FlattenDependencyHierarchy())
                {
                    yield return dependency;
                }

                yield return hier.Value;
            }
        }

        /// <summary>
        /// One tab per HierarchyLevel indents each name; any exception during the walk falls back
        /// to the default type name.
        /// </summary>
        public override string ToString()
        {
            try
            {
                var sb = new StringBuilder();
                foreach (var item in this.DependentModelEntities)
                {
                    foreach (var dependency in item.Value.DependencyHierarchy.FlattenDependencyHierarchy())
                    {
                        for (int i = 0; i < dependency.HierarchyLevel; i++)
                            sb.Append('\t');
                        sb.Append(dependency.DependentModelEntity.Name);
                        sb.Append(System.Environment.NewLine);
                    }

                    for (int i = 0; i < item.Value.HierarchyLevel; i++)
                        sb.Append('\t');
                    sb.Append(item.Value.DependentModelEntity.Name);
                    sb.Append(System.Environment.NewLine);
                }

                return sb.ToString();
            }
            catch
            {
                return base.ToString();
            }
        }
    }
}
