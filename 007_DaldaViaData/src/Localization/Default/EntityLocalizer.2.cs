/*
 * Holds the localized texts for one entity together with four child collections: properties,
 * relations, logical relations and validation rules. The copy constructor builds new
 * LocalizerCollection instances from the source's collections. RemoveLocalizations and MergeFrom
 * run the base-class step first and then handle each child collection. Accept wraps the base
 * traversal and all four collections between Visit and PostVisit.
 */
using Newtonsoft.Json.Linq;

namespace DaldaVia.Data.Localization.Default
{
    public class EntityLocalizer : PermissionedElementLocalizer
    {
        private LocalizerCollection<PropertyLocalizer> properties;
        private LocalizerCollection<RelationLocalizer> relations;
        private LocalizerCollection<LogicalRelationLocalizer> logicalRelations;
        private LocalizerCollection<ValidationRuleLocalizer> validationRules;

        public EntityLocalizer(string name)
            : base(name)
        {
            properties = new LocalizerCollection<PropertyLocalizer>();
            relations = new LocalizerCollection<RelationLocalizer>();
            logicalRelations = new LocalizerCollection<LogicalRelationLocalizer>();
            validationRules = new LocalizerCollection<ValidationRuleLocalizer>();
        }

        public EntityLocalizer(EntityLocalizer source)
            : base(source)
        {
            properties = new LocalizerCollection<PropertyLocalizer>(source.properties);
            relations = new LocalizerCollection<RelationLocalizer>(source.relations);
            logicalRelations = new LocalizerCollection<LogicalRelationLocalizer>(source.logicalRelations);
            validationRules = new LocalizerCollection<ValidationRuleLocalizer>(source.validationRules);
        }

        public LocalizerCollection<PropertyLocalizer> Properties
        {
            get { return properties; }
        }

        public LocalizerCollection<RelationLocalizer> Relations
        {
            get { return relations; }
        }

        public LocalizerCollection<LogicalRelationLocalizer> LogicalRelations
        {
            get { return logicalRelations; }
        }

        public LocalizerCollection<ValidationRuleLocalizer> ValidationRules
        {
            get { return validationRules; }
        }

        /// <summary>
        /// The visit order is fixed: Visit(this), then the base class, relations, logical
        /// relations, properties and validation rules, and finally PostVisit(this). A visitor
        /// therefore sees every child of the entity before PostVisit for that entity.
        /// </summary>
        public override void Accept(LocalizerVisitor visitor)
        {
            visitor.Visit(this);
            base.Accept(visitor);
            Relations.Accept(visitor);
            LogicalRelations.Accept(visitor);
            Properties.Accept(visitor);
            ValidationRules.Accept(visitor);
            visitor.PostVisit(this);
        }

        public override ModelElementLocalizer Clone()
        {
            return new EntityLocalizer(this);
        }

        /// <summary>
        /// The entity's own texts are cleared first, then those of every element in each of the
        /// four collections.
        /// </summary>
        public override void RemoveLocalizations()
        {
            base.RemoveLocalizations();

            foreach (PropertyLocalizer l in properties)
            {
                l.RemoveLocalizations();
            }
            foreach (RelationLocalizer l in relations)
            {
                l.RemoveLocalizations();
            }
            foreach (LogicalRelationLocalizer l in logicalRelations)
            {
                l.RemoveLocalizations();
            }
            foreach (ValidationRuleLocalizer l in validationRules)
            {
                l.RemoveLocalizations();
            }
        }

        /// <summary>
        /// The base part is always merged. The four child collections are merged only when source
        /// is also an EntityLocalizer, so any other source leaves the children unchanged.
        /// </summary>
        public override void MergeFrom(ModelElementLocalizer source)
        {
            base.MergeFrom(source);

            EntityLocalizer s = source as EntityLocalizer;
            if (s != null)
            {
                properties.MergeFrom(s.properties);
                relations.MergeFrom(s.relations);
                logicalRelations.MergeFrom(s.logicalRelations);
                validationRules.MergeFrom(s.validationRules);
            }
        }
    }
}
