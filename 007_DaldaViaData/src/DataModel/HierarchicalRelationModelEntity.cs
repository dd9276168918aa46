/*
 * Builds a non-persisted model entity named after a hierarchical relation plus "Object". For each
 * step of the relation's path it holds one plain relation, which is named by the step's
 * RelationName or Name and points at the same target. Every constructor sets PersistBehavior to
 * None, and the hiding property makes that value read-only to outside code.
 */
namespace DaldaVia.Data.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    [EntityObjectType(typeof (EntityObject))]
    internal sealed class HierarchicalRelationModelEntity : ModelEntityBase
    {
        private HierarchicalRelation hierarchicalRelation;

        public HierarchicalRelationModelEntity()
        {
            PersistBehavior = PersistBehavior.None;
        }

        public HierarchicalRelationModelEntity(HierarchicalRelation hierarchicalRelation)
        {
            this.Name = string.Format(CultureInfo.InvariantCulture, "{0}Object", hierarchicalRelation.Name);
            this.hierarchicalRelation = hierarchicalRelation;
            PersistBehavior = PersistBehavior.None;

            // Reading HierarchyRelations resolves the path, so an unknown or invalid step makes
            // this constructor throw a SemanticException.
            foreach (var hr in hierarchicalRelation.HierarchyRelations)
            {
                Relation newRel = new Relation();
                newRel.PersistBehavior = PersistBehavior.None;
                HierarchicalRelation casted = hr as HierarchicalRelation;
                newRel.Name = casted != null ? casted.RelationName : hr.Name;
                newRel.Target = hr.Target;
                this.Relations.Add(newRel);
            }
        }

        public HierarchicalRelationModelEntity(IEnumerable<KeyValuePair<object, object>> properties): base(properties)
        {
            PersistBehavior = PersistBehavior.None;
        }

        public new PersistBehavior PersistBehavior
        {
            get
            {
                return base.PersistBehavior;
            }
            private set
            {
                base.PersistBehavior = value;
                // The change notification is raised after the base value has been stored.
                OnPropertyChanged("PersistBehavior");
            }
        }

        public HierarchicalRelation HierarchicalRelation
        {
            get { return hierarchicalRelation; }
            set { hierarchicalRelation = value; }
        }
    }
}
