/*
 * Holds the texts of one entity together with four child collections for its properties,
 * relations, logical relations and validation rules, on top of the name and permission texts
 * inherited from PermissionedElementLocalizer. Copying, visiting, clearing and merging each handle
 * the base part first and then every child collection, so the entity acts as the root of its own
 * subtree.
 */
namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// Represents all localized strings for a specific entity.
    /// </summary>
    public class EntityLocalizer : PermissionedElementLocalizer
    {
        /// <summary>
        /// Every constructor creates all four collections and nothing reassigns them later, so the
        /// getters below never return null and callers fill the collections in place.
        /// </summary>
        private LocalizerCollection<PropertyLocalizer> properties;
        private LocalizerCollection<RelationLocalizer> relations;
        private LocalizerCollection<LogicalRelationLocalizer> logicalRelations;
        private LocalizerCollection<ValidationRuleLocalizer> validationRules;

        /// <summary>
        /// Constructs a new isntance of the <see cref="EntityLocalizer"/> class with the specified <paramref name="name"/>.
        /// </summary>
        /// <param name="name">The <see cref="string"/> containing the unique name of the new <see cref="EntityLocalizer"/> instance instance.</param>
        public EntityLocalizer(string name) : base(name)
        {
            properties = new LocalizerCollection<PropertyLocalizer>();
            relations = new LocalizerCollection<RelationLocalizer>();
            logicalRelations = new LocalizerCollection<LogicalRelationLocalizer>();
            validationRules = new LocalizerCollection<ValidationRuleLocalizer>();
        }

        /// <summary>
        /// Constructs a new instance of the <see cref="EntityLocalizer"/> class based on the specified <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The orginal <see cref="EntityLocalizer"/> instance/</param>
        public EntityLocalizer(EntityLocalizer source) : base(source)
        {
            // Each collection is built from the source's collection through LocalizerCollection's
            // copy constructor, so this entity does not share collection instances with the
            // source.
            properties = new LocalizerCollection<PropertyLocalizer>(source.properties);
            relations = new LocalizerCollection<RelationLocalizer>(source.relations);
            logicalRelations = new LocalizerCollection<LogicalRelationLocalizer>(source.logicalRelations);
            validationRules = new LocalizerCollection<ValidationRuleLocalizer>(source.validationRules);
        }

        /// <summary>
        /// Gets the collections of <see cref="PropertyLocalizer" instances representing all properties of the entity.
        /// </summary>
        public LocalizerCollection<PropertyLocalizer> Properties
        {
            get { return properties; }
        }

        /// <summary>
        /// Gets the collections of <see cref="RelationLocalizer" instances representing all relations of the entity.
        /// </summary>
        public LocalizerCollection<RelationLocalizer> Relations
        {
            get { return relations; }
        }

        /// <summary>
        /// Gets the collections of <see cref="LogicalRelationLocalizer" instances representing all logical relations of the entity.
        /// </summary>
        public LocalizerCollection<LogicalRelationLocalizer> LogicalRelations
        {
            get { return logicalRelations; }
        }

        /// <summary>
        /// Gets the collections of <see cref="ValidationRuleLocalizer" instances representing all validation rules of the entity.
        /// </summary>
        public LocalizerCollection<ValidationRuleLocalizer> ValidationRules
        {
            get { return validationRules; }
        }

        /// <summary>
        /// Accepts the specified <paramref name="visitor"/> and passes it down to contained localizers.
        /// </summary>
        /// <param name="visitor"></param>
        public override void Accept(LocalizerVisitor visitor)
        {
            // The visitor sees the entity first, then the inherited texts and permissions through
            // base.Accept, then relations, logical relations, properties and validation rules in
            // that order, and PostVisit last, so Visit and PostVisit bracket the whole subtree of
            // the entity.
            visitor.Visit(this);

            base.Accept(visitor);
            Relations.Accept(visitor);
            LogicalRelations.Accept(visitor);
            Properties.Accept(visitor);
            ValidationRules.Accept(visitor);

            visitor.PostVisit(this);
        }

        /// <summary>
        /// Clones the localizer.
        /// </summary>
        /// <returns>A clone of the current <see cref="EntityLocalizer"/> instance.</returns>
        public override ModelElementLocalizer Clone()
        {
            // Cloning goes through the copy constructor, so the clone gets its own child
            // collections.
            return new EntityLocalizer(this);
        }

        /// <summary>
        /// Removes all localizations created for the original dataservice model.
        /// </summary>
        public override void RemoveLocalizations()
        {
            // Clears the entity's own texts first, then asks every child localizer to clear its
            // own.
            base.RemoveLocalizations();

            foreach (PropertyLocalizer p in properties)
                p.RemoveLocalizations();
            foreach (RelationLocalizer r in relations)
                r.RemoveLocalizations();
            foreach (LogicalRelationLocalizer l in logicalRelations)
                l.RemoveLocalizations();
            foreach (ValidationRuleLocalizer v in validationRules)
                v.RemoveLocalizations();
        }

        /// <summary>
        /// Merges the localizers from the specified <paramref name="source"/> into this instance.
        /// </summary>
        /// <param name="source">The <see cref="EntityLocalizer"/> instance intance to merge.</param>
        public override void MergeFrom(ModelElementLocalizer source)
        {
            // The base merge always runs; the child collections are merged only when source is an
            // EntityLocalizer, so any other ModelElementLocalizer contributes just its base texts.
            base.MergeFrom(source);

            EntityLocalizer entityLocalizer = source as EntityLocalizer;
            if (entityLocalizer != null)
            {
                properties.MergeFrom(entityLocalizer.properties);
                relations.MergeFrom(entityLocalizer.relations);
                logicalRelations.MergeFrom(entityLocalizer.logicalRelations);
                validationRules.MergeFrom(entityLocalizer.validationRules);
            }
        }
    }
}
