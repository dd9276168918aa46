/*
 * Builds a tree of join descriptions from dotted relation paths on an entity. Each node stands for
 * one relation, and paths that share a prefix share nodes. Every node gets a numbered target alias
 * from the shared source context. The constructor binds the first segment through AddReference,
 * which checks that segment against the model and the parent node and then creates or reuses a
 * child for the next segment, so one call adds a whole path. A name that is a logical relation on
 * the target entity becomes a backreference node, which carries the logical relation and its
 * corresponding relation. RewriteRelationReferencePath separately maps a path to the relation
 * names stored in the model.
 */
#define TRACE
using System;
using System.Linq;
using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using System.Globalization;

namespace DaldaVia.Data.QueryLanguage
{
  /// <summary>
  /// Represents a reference to another entity which is required. This kind of join will
  /// be translated into a INNER JOIN query
  /// </summary>
  internal class JoinDescription
  {
    #region Private Fields

    /// <summary>
    /// Supplies the query's own alias for root nodes and hands out the numbers for target aliases,
    /// so every node built from one context gets its own number.
    /// </summary>
    private AstSourceContext sourceContext;
    /// <summary>
    /// Holds at most one child per relation name, because AddReference reuses an existing child
    /// with the same name.
    /// </summary>
    private List<JoinDescription> relationSubReferences = new List<JoinDescription>();

    #endregion

    #region Initialization (Public Constructors)

    public JoinDescription(AstSourceContext sourceContext, ModelEntityBase baseEntity, JoinDescription parentRelation, String[] referencePath, Int32 startIndex = 0)
    {
      this.sourceContext = sourceContext;
      AddReference(baseEntity, parentRelation, referencePath, startIndex);
    }

    #endregion

    #region Properties (Public)/Indexer

    public DaldaVia.Data.DataModel.RelationBase ReferencedRelation { get; private set; }

    public string AliasOfTarget { get; private set; }
    /// <summary>
    /// A root node joins from the alias of the query itself, and a nested node joins from the
    /// target alias of its parent node.
    /// </summary>
    public String AliasOfParent
    {
      get
      {
        if (ParentRelationReference != null)
          return ParentRelationReference.AliasOfTarget;
        return sourceContext.AliasForQuery;
      }
    }
    /// <summary>
    /// Relations that are refered from this relation
    /// </summary>
    public IEnumerable<JoinDescription> RelationSubReferences
    {
      get { return relationSubReferences; }
    }

    public JoinDescription ParentRelationReference { get; private set; }

    /// <summary>
    /// Follows parent links upward until it reaches a node that has no parent.
    /// </summary>
    public JoinDescription RootRelationReference
    {
      get
      {
        if (ParentRelationReference == null)
          return this;
        else
          return ParentRelationReference.RootRelationReference;
      }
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
    /// Indicates if the join description points back to the current entity, which
    /// is a special case where source and target alias can be the same.
    /// </summary>
    public bool TransientRelationToSelf
    {
      get;
      set;
    }

    public string BackreferenceName
    {
      get;
      set;
    }

    public Relation ReversedRelation
    {
      get;
      set;
    }
    public LogicalRelation LogicalRelation
    {
      get;
      set;
    }
    public DaldaViaCommonTree JoinCondition
    {
      get;
      set;
    }
    public string JoinType
    {
      get;
      set;
    }
    #endregion

    /// <summary>
    /// Binds this node to the relation named at referencePath[startIndex] of baseEntity, then
    /// descends into the rest of the path. Throws ArgumentException when startIndex lies outside
    /// the path. Throws SemanticException when the segment is not a valid identifier, is not a
    /// relation of baseEntity, disagrees with the parent node, or disagrees with a relation already
    /// bound here.
    /// </summary>
    public void AddReference(ModelEntityBase baseEntity, JoinDescription parentRelation, String[] referencePath, Int32 startIndex = 0)
    {
      if (referencePath.Length > startIndex)
      {
        // Path at startIndex should be a valid entity name
        if (!ModelElement.IsValidIdentifier(referencePath[startIndex]))
          throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier.", referencePath[startIndex]));

        // If there is a parent relation, its referenced entity must match the target entity of the specified path
        if (parentRelation != null)
          if (parentRelation.ReferencedRelation.Target != baseEntity)
            throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; '{0}' does not point to target '{1}'.", parentRelation.ReferencedRelation.Name, baseEntity.Name));

        // If the relation has a parent the requested relation name must be identical
        if (startIndex > 0 && referencePath[startIndex - 1] != parentRelation.ReferencedRelation.Name)
          throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; Parent relation '{0}' does not match reference path '{1}'.", parentRelation.ReferencedRelation.Name, referencePath[startIndex - 1]));

        // If the entity does not have a relation at the index position, we got an invalid path
        if (!baseEntity.AllRelations.Contains(referencePath[startIndex]))
          throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Entity with name '{0}' does not exist in '{1}'", referencePath[startIndex], baseEntity.Name));

        // If we have already a relation, it must match with the current one
        if (ReferencedRelation != null)
          // comparison are on the name, because objects are not the same, but equal referenced by referencePath
          if (baseEntity.AllRelations[referencePath[startIndex]].Name != ReferencedRelation.Name)
            throw new SemanticException(String.Format(CultureInfo.InvariantCulture, "Inconsistancy in relation paths; '{0}' specified but '{1}' expected.", referencePath[startIndex], ReferencedRelation.Name));

        // Set on every call, including repeated calls for a node that is reached again through a
        // shared prefix.
        ParentRelationReference = parentRelation;

        // Bind the entity and the relation only once to the join description
        if (ReferencedRelation == null)
        {
          // The target alias is i followed by the context's next number, e.g. i3 when that number
          // is 3.
          ReferencedRelation = baseEntity.AllRelations[referencePath[startIndex]].ShallowCopy();
          AliasOfTarget = String.Format(CultureInfo.InvariantCulture, "i{0}", sourceContext.GetNextAlias());
        }

        // When there are more relations in the path, we need to create another join description
        // if there is not already one for it.
        if (referencePath.Length > startIndex + 1)
        {
          // The relation name of the next segment decides between reusing a child and creating
          // one, e.g. adding Project.Customer and then Project.Manager leaves one Project node
          // with two children, and adding Project.Customer again only re-runs the checks.
          var existingSubReference = relationSubReferences.Where(rr => rr.ReferencedRelation.Name == referencePath[startIndex + 1]);
          if (existingSubReference.Count() == 0)
          {
            // Logical relations of the target entity are tested first, so a name found there
            // always becomes a backreference node.
            if (this.ReferencedRelation.Target.LogicalRelations.Contains(referencePath[startIndex + 1]))
            {
              var logicalRelation = ReferencedRelation.Target.LogicalRelations[referencePath[startIndex+1]];
              // The child is validated against the entity that owns the logical relation, so that
              // entity must be the target of this node's relation or the child's constructor
              // throws.
              var newJoinReference = new JoinDescription(sourceContext, logicalRelation.Parent as ModelEntityBase, this, referencePath, startIndex + 1);
              newJoinReference.RepresentsBackreference = true;
              // Backreference nodes start with an empty join type, while other nodes leave
              // JoinType null.
              newJoinReference.JoinType = String.Empty;
              newJoinReference.BackreferenceName = logicalRelation.Name;
              newJoinReference.ReversedRelation = logicalRelation.CorrespondingRelation;
              newJoinReference.LogicalRelation = logicalRelation;
              this.relationSubReferences.Add(newJoinReference);
            }
            else
            {
              // For an ordinary child, the next segment is resolved on the target entity of this
              // node's relation.
              this.relationSubReferences.Add(new JoinDescription(sourceContext, this.ReferencedRelation.Target, this, referencePath, startIndex + 1));
            }
          }
          else
            existingSubReference.First().AddReference(ReferencedRelation.Target, this, referencePath, startIndex + 1);
        }
      }
      else
        throw new ArgumentException("Index out of range", "startIndex");
    }
    /// <summary>
    /// Returns a path of the same length in which each segment is replaced by the Name of the
    /// relation it resolves to, walking from modelEntity along each relation's target. With two
    /// segments, for example, the first is looked up on modelEntity and the second on the model
    /// entity named after the first relation's target.
    /// </summary>
    internal static String[] RewriteRelationReferencePath(ModelEntityBase modelEntity, String[] pathToRewrite)
    {
      var result = new String[pathToRewrite.Length];
      RelationBase relationBase = modelEntity.AllRelations[pathToRewrite[0]];
      result[0] = relationBase.Name;
      ModelEntityBase currentModelEntity = null;
      // Due the we have a nested model, the relation is always in the same model
      var model = Model.GetModel(modelEntity);
      // When modelEntity belongs to no model, the remaining lookups use the model of the first
      // relation's target.
      if (model == null)
        model = Model.GetModel(relationBase.Target);
      string entityName = relationBase.Target.Name;
      for (int pIdx = 1; pIdx < pathToRewrite.Length; pIdx++)
      {
        // Each step fetches the entity from the model by name instead of using the relation's
        // Target object.
        currentModelEntity = model.Entities[entityName];
        result[pIdx] = currentModelEntity.AllRelations[pathToRewrite[pIdx]].Name;
        entityName = currentModelEntity.AllRelations[pathToRewrite[pIdx]].Target.Name;
      }
      return result;
    }
  }
}
