/*
 * Represents a relation path step reached through a logical relation of the parent's target
 * entity. The base constructor resolves the rest of the path, and the parent's AddReference then
 * fills in the back-reference properties.
 */
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
    internal class RelationBackReference : RelationReference
    {
        /// <summary>
        /// AddReference uses a bare instance only to call Create.
        /// </summary>
        public RelationBackReference() { } 

        protected RelationBackReference(AstSourceContext sourceContext, ModelEntityBase baseEntity, RelationReference parentRelation, string[] referencePath, int startIndex)
            : base(sourceContext, baseEntity, parentRelation, referencePath, startIndex)
        { }


        public string BackreferenceName { get; set; }

        public Relation ReversedRelation { get; set; }

        public LogicalRelation LogicalRelation { get; set; }

        public DaldaViaCommonTree JoinCondition { get; set; }

        public string JoinType { get; set; }
        /// <summary>
        /// Builds through the protected constructor, so the base class validates and resolves the
        /// path starting at startIndex.
        /// </summary>
        internal override T Create<T>(AstSourceContext sourceContext, ModelEntityBase baseEntity, RelationReference parentRelation, string[] referencePath, int startIndex)
        {
            return new RelationBackReference(sourceContext, baseEntity, parentRelation, referencePath, startIndex) as T;
        }
    }
}
