/*
 * Builds a tree of join descriptions from dotted relation paths in a query, with one node per
 * relation step. The constructor and AddReference walk a path one element at a time and check each
 * step against the model. Each new node gets a shallow copy of its relation and an alias from the
 * shared source context. An existing child is reused when a later path goes through the same
 * relation. Parent links give each node the alias it joins onto, and the root falls back to the
 * query alias; a static helper maps a path onto relation names through the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using System.Globalization;
using DaldaVia.Data.Database;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// Describes how a relation is referenced in either the from clause or the where/columns clause
    /// </summary>
    class JoinDescription
    {
        /// <summary>
        /// Shared by every node in one tree; it hands out aliases and supplies the alias the root
        /// joins onto.
        /// </summary>
        private AstSourceContext sourceContext;
        /// <summary>
        /// A child whose relation name matches the next path element is reused rather than added
        /// again, so paths with a common prefix share their joins.
        /// </summary>
        private List<JoinDescription> relationSubReferences = new List<JoinDescription>();
        /// <summary>
        /// Failures in AddReference propagate out of the constructor, so no partly built node is
        /// returned.
        /// </summary>
        public JoinDescription(AstSourceContext sourceContext, ModelEntityBase baseEntity, JoinDescription parentRelation, string[] referencePath, int startIndex)
        {
            this.sourceContext = sourceContext;
            AddReference(baseEntity, parentRelation, referencePath, startIndex);
        }

        public RelationBase ReferencedRelation { get; private set; }        

        public string AliasOfTarget { get; private set; }

        /// <summary>
        /// A root node joins onto the query's own alias; every other node joins onto its parent's
        /// target alias.
        /// </summary>
        public string AliasOfParent
        {
            get
            {
                if (ParentRelationReference != null)
                {
                    return ParentRelationReference.AliasOfTarget;
                }
                return sourceContext.AliasForQuery;
            }
        }

        public IEnumerable<JoinDescription> RelationSubReferences
        {
            get { return relationSubReferences; }
        }

        public JoinDescription ParentRelationReference { get; private set; }

        /// <summary>
        /// Walks parent links recursively up to the node that has no parent.
        /// </summary>
        public JoinDescription RootRelationReference
        {
            get
            {
                if (ParentRelationReference == null)
                {
                    return this;
                }
                return ParentRelationReference.RootRelationReference;
            }
        }

        /// <summary>
        /// Is this relation the outer most relation reference
        /// </summary>
        public bool IsRootRelationReference
        {
            get { return ParentRelationReference == null; }
        }

        /// <summary>
        /// If something has (N:M) relation to self - this can be represented by a transient M:N relation: RelationToSelf: running.project.members.member.project {RelationToSelf}
        /// </summary>
        public bool RepresentsBackreference { get; set; }

        /// <summary>
        /// If something has (1:M) relation to self - this can be represented with N:1 transient relation. The reason for causing this transient relation:
        /// RelationToSelf: member.project.manager.managed {RelationToSelf}
        /// </summary>
        public bool TransientRelationToSelf { get; set; }

        /// <summary>
        /// The name of the relation that implements the backreference by refering back to the current path
        /// </summary>
        public string BackreferenceName { get; set; }

        /// <summary>
        /// The relation corresponding to this relation, but in the opposite direction
        /// </summary>
        public Relation ReversedRelation { get; set; }

        /// <summary>
        /// If this description refers to a logical relation, points to the logical relation description
        /// </summary>
        public LogicalRelation LogicalRelation { get; set; }

        /// <summary>
        /// A explicit join condition that override the default foreign key condition
        /// </summary>
        public DaldaViaCommonTree JoinCondition { get; set; }

        /// <summary>
        /// The type of join
        /// </summary>
        public string JoinType { get; set; }

        /// <summary>
        /// Adds one path, from startIndex on, to the subtree rooted here, recursing one element per
        /// level; for example, with Project.Manager already added, adding Project.Members reuses
        /// this Project node and its alias and creates only a Members child.
        /// </summary>
        public void AddReference(ModelEntityBase baseEntity, JoinDescription parentRelation, string[] referencePath, int startIndex)
        {
            if (referencePath.Length > startIndex)
            {
                if (!ModelElement.IsValidIdentifier(referencePath[startIndex]))
                {
                    throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier.", referencePath[startIndex]));
                }

                // The entity this step starts from must be the target of the parent step's
                // relation.
                if (parentRelation != null && parentRelation.ReferencedRelation.Target != baseEntity)
                {
                    throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; '{0}' does not point to target '{1}'.", parentRelation.ReferencedRelation.Name, baseEntity.Name));
                }
                // The preceding path element must name the parent's relation, which keeps the path
                // and the tree in step.
                if (startIndex > 0 && referencePath[startIndex - 1] != parentRelation.ReferencedRelation.Name)
                {
                    throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; Parent relation '{0}' does not match reference path '{1}'.", parentRelation.ReferencedRelation.Name, referencePath[startIndex - 1]));
                }
                if (!baseEntity.AllRelations.Contains(referencePath[startIndex]))
                {
                    throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Entity with name '{0}' does not exist in '{1}'", referencePath[startIndex], baseEntity.Name));
                }

                // When this node already holds a relation, a later path may only pass through it
                // under the same relation name.
                if (ReferencedRelation != null && baseEntity.AllRelations[referencePath[startIndex]].Name != ReferencedRelation.Name)
                {
                    throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; '{0}' specified but '{1}' expected.", referencePath[startIndex], ReferencedRelation.Name));
                }

                ParentRelationReference = parentRelation;

                // Only the first path through a node copies the relation and takes an alias, so a
                // reused node keeps its alias; when the context returns 4, the alias is i4.
                if (ReferencedRelation == null)
                {
                    ReferencedRelation = baseEntity.AllRelations[referencePath[startIndex]].ShallowCopy();
                    AliasOfTarget = string.Format(CultureInfo.InvariantCulture, "i{0}", sourceContext.GetNextAlias());
                }
                if (referencePath.Length > startIndex + 1)
                {
                    var existingSubReference = from rr in RelationSubReferences
                                               where rr.ReferencedRelation.Name == referencePath[startIndex + 1]
                                               select rr;
                    if (existingSubReference.Count() == 0)
                    {
                        // A next element that names a logical relation on this target becomes a
                        // backreference child starting from the logical relation's parent entity,
                        // which the recursive check requires to equal this target; the child
                        // carries an empty join type and the logical and reversed relations.
                        if (ReferencedRelation.Target.LogicalRelations.Contains(referencePath[startIndex + 1]))
                        {
                            // eg: User.ReservedMachines.User.CurrentUser
                            LogicalRelation logicalRelation = ReferencedRelation.Target.LogicalRelations[referencePath[startIndex + 1]];
                            JoinDescription logicalBackRefRelation = new JoinDescription(sourceContext, logicalRelation.Parent as ModelEntityBase, this, referencePath, startIndex + 1);
                            logicalBackRefRelation.RepresentsBackreference = true;
                            logicalBackRefRelation.JoinType = String.Empty;
                            logicalBackRefRelation.BackreferenceName = logicalRelation.Name;
                            logicalBackRefRelation.ReversedRelation = logicalRelation.CorrespondingRelation;
                            logicalBackRefRelation.LogicalRelation = logicalRelation;
                            relationSubReferences.Add(logicalBackRefRelation);
                            // Returning here keeps the ordinary child below from also being added
                            // for the same element.
                            return;
                        }

                        relationSubReferences.Add(new JoinDescription(sourceContext, ReferencedRelation.Target, this, referencePath, startIndex + 1));
                        return;
                    }
                    // Reusing the matching child merges the rest of the path into its subtree
                    // instead of creating a second join.
                    existingSubReference.First().AddReference(
                        ReferencedRelation.Target,
                        this,
                        referencePath,
                        startIndex + 1);
                    return;
                }
            }
            else
            {
                throw new ArgumentException("Index out of range", "startIndex");
            }
        }


        /// <summary>
        /// Returns a path of the same length that holds the Name of each relation looked up from
        /// the given elements, starting at modelEntity and moving on to each relation's target; an
        /// empty path fails on the first lookup.
        /// </summary>
        internal static string[] RewriteRelationReferencePath(ModelEntityBase modelEntity, string[] pathToRewrite)
        {
            var resultPath = new string[pathToRewrite.Length];
            var root = modelEntity.AllRelations[pathToRewrite[0]];
            resultPath[0] = root.Name;
            // The model comes from the starting entity, or from the first relation's target if the
            // starting entity yields none.
            var model = Model.GetModel(modelEntity);
            if (model == null)
            {
                model = Model.GetModel(root.Target);
            }
            string currentEntityName = root.Target.Name;
            ModelEntityBase currentModelEntity = null;
            // Each later element is looked up on the entity reached by the previous one, found by
            // name in the model's entity set.
            for (int i = 1; i < pathToRewrite.Length; i++)
            {
                currentModelEntity = model.Entities[currentEntityName];
                resultPath[i] = currentModelEntity.AllRelations[pathToRewrite[i]].Name;
                currentEntityName = currentModelEntity.AllRelations[pathToRewrite[i]].Target.Name;
            }
            return resultPath;
        }
    }
}
