using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// RelationReference is a tree-like structure (and stored in e.g. AstNode.RelationReferences property) with the relation as root of the tree that points towards the root of the query. This allows the query-ast to be composed out of
    /// multiple relation paths. Having multiple paths being resolved towards the root of the ast allows native query building while re-using already declared parts of relation paths.
    /// Example situation: 
    ///     Having the following queries: from Project select Process.Name, Process.TotalCost & from Project select Process.AllocatedCost, Process.TotalCost
    ///     RelationReference for its resolution should continue traversing the relation path when both relation paths match; thus only resolving the path once
    ///     and re-using similar parts of the reference paths, instead of resolving the partial relation path (e.g. Process) with two instances of the same reference
    ///     in a sub-query. The resulting select statement is 
    ///     SELECT from Project f0 left outer join (SELECT t734.Name Process.Name, t735.ObjectId Process.ObjectId, t735.Description Process.Description, t735.LastEffectiveRevisionId Process.LastEffectiveRevisionId, t735.DisplayName Process.DisplayName, t734.TotalCost Process.TotalCost, t735.TotalCost Process.TotalCost, t734.AllocatedCost Process.AllocatedCost FROM core_Processes t735 join CostCalcBase t734 on t734.Parent = t735.ObjectId) t715 on t715.Parent = f0.ObjectId 
    /// </summary>
    internal class RelationReference
    {
        #region Private Fields
        /// <summary>
        /// Shared by every node of one tree so that a root reference can fall back to the query
        /// alias.
        /// </summary>
        private AstSourceContext sourceContext;
        /// <summary>
        /// Children keyed implicitly by relation name; AddReference keeps at most one child per
        /// next path segment, which is what lets common path prefixes resolve to a single join.
        /// </summary>
        private List<RelationReference> relationSubReferences = new List<RelationReference>();
        #endregion // Private Fields

        #region Constructors
        public RelationReference() { }

        /// <summary>
        /// Builds the node for referencePath[startIndex] and recursively the rest of the path below
        /// it.
        /// </summary>
        protected RelationReference(AstSourceContext sourceContext, ModelEntityBase baseEntity, RelationReference parentRelation, string[] referencePath, int startIndex)
        {
            this.sourceContext = sourceContext;
            this.AddReference(baseEntity, parentRelation, referencePath, startIndex);
        }

        #endregion // Constructors

        #region Public Methods and Properties

        public RelationBase ReferencedRelation
        {
            get;
            private set;
        }

        public string AliasOfTarget
        {
            get;
            private set;
        }

        public string AliasOfParent
        {
            // A root reference joins against the query's own alias; deeper references join against
            // the alias of the node above them.
            get { return this.ParentRelationReference == null ? sourceContext.AliasForQuery : this.ParentRelationReference.AliasOfTarget; }
        }

        public IEnumerable<RelationReference> RelationSubReferences
        {
            get { return this.relationSubReferences; }
        }

        public RelationReference ParentRelationReference
        {
            get;
            private set;
        }

        public RelationReference RootRelationReference
        {
            // Walks up recursively; cost grows with path depth.
            get { return this.ParentRelationReference == null ? this : this.ParentRelationReference.RootRelationReference; }
        }

        public bool IsRootRelationReference
        {
            get { return this.ParentRelationReference == null; }
        }

        public bool RepresentsBackreference
        {
            get;
            set;
        }

        /// <summary>
        /// This happens when a query like 'select MyEntity.SelfRelation from MyEntity' has to be evaluated. In queries like these targetAlias is taken as alias for the source of the relation reference. This should not be the case though
        /// when a pseudo relation to an entity itself is in the select list. Example 'select Project, Project.Process.Allocations ...' or 'Project.Process.Allocations.Process'.
        /// </summary>
        public bool TransientRelationToSelf
        {
            get;
            set;
        }
        #endregion // Public Methods and Properties

        public void AddReference(ModelEntityBase baseEntity, RelationReference parentRelation, string[] referencePath, int startIndex)
        {
            if (referencePath.Length > startIndex)
            {
                if (!ModelElement.IsValidIdentifier(referencePath[startIndex]))
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier.", referencePath[startIndex]));
                }

                // The parent's relation must lead to the entity the next segment is looked up on,
                // otherwise joins would link unrelated tables.
                if (null != parentRelation && parentRelation.ReferencedRelation.Target != baseEntity)
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; '{0}' does not point to target '{1}'.", parentRelation.ReferencedRelation.Name, baseEntity.Name));
                }

                // With startIndex above zero a parent is required here; a null parent would fail
                // on dereference.
                if (startIndex > 0 && referencePath[startIndex - 1] != parentRelation.ReferencedRelation.Name)
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; Parent relation '{0}' does not match reference path '{1}'.", parentRelation.ReferencedRelation.Name, referencePath[startIndex - 1]));
                }

                if (!baseEntity.AllRelations.Contains(referencePath[startIndex]))
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Entity with name '{0}' does not exist in '{1}'", referencePath[startIndex], baseEntity.Name));
                }

                // An existing node may only be extended with the same relation name, so merging a
                // second path never changes what a node points to.
                if (this.ReferencedRelation != null && baseEntity.AllRelations[referencePath[startIndex]].Name != this.ReferencedRelation.Name)
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; '{0}' specified but '{1}' expected.", referencePath[startIndex], ReferencedRelation.Name));
                }

                // Overwritten on each merge; callers pass the same parent when descending into an
                // existing child.
                this.ParentRelationReference = parentRelation;

                if (this.ReferencedRelation == null)
                {
                    // A shallow copy keeps this node's relation separate from the model's shared
                    // instance.
                    this.ReferencedRelation = baseEntity.AllRelations[referencePath[startIndex]].ShallowCopy();
                    // The alias is assigned once, on first use, so a reused prefix keeps the same
                    // join alias; for example a generator value T42 gives "iT42".
                    this.AliasOfTarget = string.Format(CultureInfo.InvariantCulture, "i{0}", QueryAliasGenerator.GetNextAlias());
                }

                // Recurse only while segments remain; the last segment ends the chain without
                // children.
                if (referencePath.Length > (startIndex + 1))
                {
                    // get sub reference where the next reference name matches
                    IEnumerable<RelationReference> children = this.RelationSubReferences.Where(rr => rr.ReferencedRelation.Name == referencePath[startIndex + 1]);
                    if (children.Count() == 0)
                    {
                        // A logical relation on the target is walked in reverse, so it becomes a
                        // back reference starting at the entity that owns it rather than a forward
                        // join.
                        if (this.ReferencedRelation.Target.LogicalRelations.Contains(referencePath[startIndex + 1]))
                        {
                            LogicalRelation lr = this.ReferencedRelation.Target.LogicalRelations[referencePath[startIndex + 1]];
                            RelationBackReference backRef = new RelationBackReference().Create<RelationBackReference>(this.sourceContext, lr.Parent as ModelEntityBase, this, referencePath, startIndex + 1);
                            backRef.RepresentsBackreference = true;
                            // An empty join type is left for later code to fill in.
                            backRef.JoinType = string.Empty;
                            backRef.BackreferenceName = lr.Name;
                            backRef.ReversedRelation = lr.CorrespondingRelation;
                            backRef.LogicalRelation = lr;
                            this.relationSubReferences.Add(backRef);
                        }
                        else
                        {
                            this.relationSubReferences.Add(new RelationReference(this.sourceContext, this.ReferencedRelation.Target, this, referencePath, startIndex + 1));
                        }
                    }
                    else
                    {
                        // Reusing the matching child makes two queries over e.g. Process.Name and
                        // Process.TotalCost share one join.
                        children.First().AddReference(this.ReferencedRelation.Target, this, referencePath, startIndex + 1);
                    }
                }
            }
            else
            {
                // Raised for a path with no segment at startIndex, including an empty path.
                throw new System.ArgumentException("Index out of range", "startIndex");
            }
        }

        // Replaces relation logical keys in a 'relationpath' with the name of the next childrelation.
        internal static string[] RewriteRelationReferencePath(ModelEntityBase modelEntity, string[] pathToRewrite)
        {
            // The result has the same length as the input; each element is replaced by the
            // canonical relation name.
            string[] rewrittenPath = new string[pathToRewrite.Length];
            RelationBase currentRelation = modelEntity.AllRelations[pathToRewrite[0]];
            rewrittenPath[0] = currentRelation.Name;
            Model model = Model.GetModel(modelEntity);

            // Falls back to the model of the first relation's target when the entity itself has no
            // model.
            if (model == null)
            {
                // Well, this is a crappy way to pick up the correct entity model for checking the relationpath resolution.
                // The default query model is picked up when for entity which are 'grafted' into other models
                // I.e. there is a property called 'Activities' on project which points to Entity of type Activity defined in model of t_GenericTimeAccounting.
                // This property is physically a copy of Activity in queryModel without the properties 'knowing' how they were 'grafted'. 
                // This is why the default model is taken all
                model = Model.GetModel(currentRelation.Target);
            }

            string currentEntityName = currentRelation.Target.Name;
            ModelEntityBase currentEntity = null;
            int i = 1;
            // Each step looks up the next segment on the entity reached so far; an unknown name
            // fails on the collection lookup.
            while (i < pathToRewrite.Length)
            {
                currentEntity = model.Entities[currentEntityName];
                rewrittenPath[i] = currentEntity.AllRelations[pathToRewrite[i]].Name;
                currentEntityName = currentEntity.AllRelations[pathToRewrite[i]].Target.Name;
                i++;
            }
            return rewrittenPath;
        }

        /// <summary>
        /// Factory hook so AddReference can make children of the subclass type without knowing it.
        /// </summary>
        internal virtual T Create<T>(AstSourceContext sourceContext, ModelEntityBase baseEntity, RelationReference parentRelation, string[] referencePath, int startIndex) where T : RelationReference
        {
            return new RelationReference(sourceContext, baseEntity, parentRelation, referencePath, startIndex) as T;
        }
    }
}
