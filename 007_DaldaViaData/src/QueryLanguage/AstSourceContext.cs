using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Threading;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage.Functions;
using DaldaVia.Data;

namespace DaldaVia.Data.QueryLanguage
{
  /// <summary>
  /// the <see cref="AstSourceContext"/> can have three different contexts:
  /// 1) it represent the main source context
  /// 2) it represents a sub-context
  /// 3) it represent a first level subquery context referencing the main source context (this situation cannot have an alias!)
  /// </summary>
  [System.Serializable]
  internal class AstSourceContext : DaldaViaCommonTree, ISourceContextProvider
  {
    /// <summary>
    /// The alias lock covers only lazy alias creation; the other collections are not synchronized.
    /// </summary>
    private object lockObjectAliasForQuery = new object();
    private string aliasForQuery;
    private List<JoinDescription> includedRelations = new List<JoinDescription>();

    private ModelEntityBase sourceEntity;
    private Dictionary<string, QueryParameter> queryParameters = new Dictionary<string, QueryParameter>();
    private long aliasCounter = 0;

    private Dictionary<object, QueryParameter> queryParametersByObjectCache = new Dictionary<object, QueryParameter>();
    private List<SubqueryReference> subqueries = new List<SubqueryReference>();

    public AstSourceContext()
    {
      this.InMemoryMainMethodTasks = new List<Func<Action>>();
      this.InMemoryFunctions = new Dictionary<string, InMemoryFunction>();
      this.TransientRelations = new Dictionary<string, JoinDescription>();
    }

    public AstSourceContext(IToken token)
      : base(token)
    {
      this.InMemoryMainMethodTasks = new List<Func<Action>>();
      this.InMemoryFunctions = new Dictionary<string, InMemoryFunction>();
      this.TransientRelations = new Dictionary<string, JoinDescription>();
    }

    /// <summary>
    /// Alias exists solely for user-readability
    /// </summary>
    public string Alias { get; set; }

    /// <summary>
    /// for internal use
    /// </summary>
    public string AliasForQuery
    {
      get
      {
        lock (this.lockObjectAliasForQuery)
        {
          // Assigned once on first read, so every later read yields the same alias.
          if (this.aliasForQuery == null)
            this.aliasForQuery = this.GetNextAlias();
          return this.aliasForQuery;
        }
      }
    }

    /// <override />
    public AstSourceContext SourceContext
    {
      get { return this; }
    }

    /// <summary>
    ///  if this source context is a subquery, ie. aggregate query, then this references to the calling / outer source context
    /// </summary>
    public AstSourceContext ParentSourceContext { get; set; }

    /// <summary>
    /// determines if the current source context is a subquery (ie. aggregate query) of another context
    /// </summary>
    public bool IsSubquery
    {
      get { return this.ParentSourceContext != null; }
    }

    /// <summary>
    /// if the context is a subquery/aggregate query (computed attribute) then this one references the first level relations
    /// </summary>
    public Relation CorrelatingRelation { get; set; }

    /// <summary>
    /// The relation path from the the DataStatement context root entity to the subquery context entity
    /// <remarks>
    /// Is not null only if the subquery is a sub select
    /// </remarks>
    /// </summary>
    public string[] SubqueryRelationPath { get; set; }

    /// <summary>
    /// Determines the appropiate alias for a correlation.
    /// </summary>
    public string AliasForCorrelation
    {
      get
      {
        if (!this.IsSubquery)
        {
          throw new InvalidOperationException("Correlation alias can only be determined for subselects!");
        }

        // Walks the path one segment at a time: the first segment is matched against top-level
        // joins, later ones against the sub-joins of the previous match, and the last match's
        // target alias is returned.
        if (this.SubqueryRelationPath != null && this.SubqueryRelationPath.Length > 0)
        {
          if (this.includedRelations.Count == 0)
          {
            // A non-empty path with no joins means the path was never registered through
            // AddIncludedRelation.
            throw new SemanticException("Interal inconsistency! Length of SubqueryRelationPath does not correspond to included relations.");
          }

          // iterate on relation path to find alias
          int index = 0;
          JoinDescription includedRelation = null;
          do
          {
            // retrieve included relations from proper context
            IEnumerable<JoinDescription> includedRelations = null;
            if (index == 0)
            {
              // initial relations
              includedRelations = this.includedRelations;
            }
            else
            {
              // sub relations
              includedRelations = includedRelation.RelationSubReferences;
            }

            // find relation path member
            IEnumerable<JoinDescription> currentIncludedRelations = includedRelations.Where<JoinDescription>(ir => ir.ReferencedRelation.Name == this.SubqueryRelationPath[index]);
            if (currentIncludedRelations.Count() == 0)
            {
              throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Cannot find included relation '{0}' in included relations.", this.SubqueryRelationPath[index]));
            }

            // update included relation
            includedRelation = currentIncludedRelations.First();
            ++index;
          }
          while (index < this.SubqueryRelationPath.Length);

          // return alias
          return includedRelation.AliasOfTarget;
        }
        else
        {
          // Without a relation path the subquery correlates on its own table alias.
          return this.AliasForQuery;
        }
      }
    }

    /// <summary>
    /// the data model entity from which the query comes from
    /// </summary>
    public ModelEntityBase SourceEntity
    {
      get { return this.sourceEntity; }
      set { this.sourceEntity = value; }
    }

    /// <summary>
    /// returns all included relations
    /// </summary>
    public IEnumerable<JoinDescription> IncludedRelations
    {
      get { return this.includedRelations; }
    }

    /// <summary>
    /// returns all referenced parameters (query-language constants)
    /// </summary>
    public IEnumerable<QueryParameter> Parameters
    {
      get { return this.queryParameters.Values; }
    }

    /// <summary>
    /// returns all referenced subqueries
    /// </summary>
    public IEnumerable<SubqueryReference> Subqueries
    {
      get
      {
        // Under a statement, only subqueries still found in that statement's tree are reported, so
        // references whose subquery is no longer in the tree drop out.
        var parentStatement = this.Parent as AstStatement;
        if (parentStatement != null)
        {
          var allStatements = parentStatement.FindElements<AstStatement>().ToArray();
          return this.subqueries.Where((s) => (allStatements.Contains(s.Subquery))).ToArray();
        }

        return this.subqueries;
      }
    }

    /// <summary>
    /// Fully persisted relations with a fully persisted target that are not yet joined.
    /// </summary>
    public IEnumerable<Relation> NotIncludedRelations
    {
      get
      {
        return this.SourceEntity.Relations.
                                     Where((Relation r) => (r.PersistBehavior == PersistBehavior.Full && r.Target.PersistBehavior == PersistBehavior.Full)).
                                     Where((Relation r) => (this.IncludedRelations.Count<JoinDescription>((JoinDescription rr) => (rr.ReferencedRelation.Name == r.Name)) == 0)).
                                     ToList();
      }
    }

    /// <summary>
    /// determines if the query already has processed included relations
    /// </summary>
    public bool HasIncludedRelations
    {
      get { return this.includedRelations.Count > 0; }
    }

    public Dictionary<string, JoinDescription> TransientRelations { get; private set; }

    internal bool IsAnonymous { get; set; }

    internal List<Func<Action>> InMemoryMainMethodTasks { get; set; }

    /// <summary>
    /// Holds all inmemory functions used in this context
    /// </summary>
    internal Dictionary<string, InMemoryFunction> InMemoryFunctions { get; set; }

    /// <summary>
    /// adds a relation reference to the list of included relations
    /// </summary>
    /// <param name="referencePath">the relation path to add</param>
    public void AddIncludedRelation(string[] referencePath)
    {
      // The path is rewritten first, so both matching and the stored join use the rewritten names.
      referencePath = JoinDescription.RewriteRelationReferencePath(this.SourceEntity, referencePath);

      var includedRelations = this.IncludedRelations.Where((JoinDescription rr) => (rr.ReferencedRelation.Name == referencePath[0]));

      JoinDescription relationReference = null;

      // Logical relations become back-reference joins: with an empty join type, and linked to the
      // reversed relation and the logical relation whose condition is substituted below.
      if (this.SourceEntity.LogicalRelations.Contains(referencePath[0]))
      {
        LogicalRelation lr = this.SourceEntity.LogicalRelations[referencePath[0]];
        // An existing join for the first segment is extended instead of a second join being added
        // for it.
        if (includedRelations.Count() > 0)
        {
          relationReference = includedRelations.First();
          relationReference.AddReference(this.SourceEntity, null, referencePath);
        }
        else
        {
          relationReference = new JoinDescription(this, this.SourceEntity, null, referencePath);
          this.includedRelations.Add(relationReference);
          relationReference.RepresentsBackreference = true;
          relationReference.JoinType = string.Empty;
          relationReference.BackreferenceName = lr.Name;
          relationReference.ReversedRelation = lr.CorrespondingRelation;
          relationReference.LogicalRelation = lr;
        }
      }
      else if (includedRelations.Count() > 0)
      {
        relationReference = includedRelations.First();
        relationReference.AddReference(this.SourceEntity, null, referencePath);
      }
      else
      {
        relationReference = new JoinDescription(this, this.SourceEntity, null, referencePath);
        this.includedRelations.Add(relationReference);
      }

      // Runs on every call so join conditions of newly added sub-references are built too;
      // existing conditions are kept.
      this.SubstituteJoinCondition(relationReference);
    }

    /// <summary>
    /// adds a subquery reference to the current query
    /// </summary>
    /// <param name="subquery">the subquery to associate</param>
    public SubqueryReference AddSubquery(AstStatement subquery)
    {
      var subqueries = this.subqueries.Where((SubqueryReference sq) => (sq.Subquery == subquery));

      // Each subquery is registered once, with the alias from its first registration.
      if (subqueries.Count() == 0)
      {
        var subqueryReference = new SubqueryReference(this.GetNextAlias())
        {
          Subquery = subquery
        };
        this.subqueries.Add(subqueryReference);
        return subqueryReference;
      }
      else
      {
        return subqueries.First();
      }
    }

    /// <summary>
    /// adds a parameter (query-language constant) to the source context
    /// </summary>
    /// <param name="parameter">the parameter to add</param>
    public void AddParameter(QueryParameter parameter)
    {
      // Names are dictionary keys, so null or empty names are rejected.
      if (string.IsNullOrEmpty(parameter.Name))
        throw new ArgumentException("parameter.Name must not be null or empty.");

      // The first parameter with a name wins; later ones with the same name are ignored.
      if (!this.queryParameters.ContainsKey(parameter.Name))
        this.queryParameters.Add(parameter.Name, parameter);
    }

    /// <summary>
    /// tries to retrieve a parameter's value
    /// </summary>
    /// <param name="name">the parameter name</param>
    /// <param name="value">output: the parameters value</param>
    /// <returns>true, if the parameter exists. false, if the paramerter does not exist.</returns>
    public bool TryGetParameterValue(string name, out object value)
    {
      QueryParameter p = null;
      if (this.queryParameters.TryGetValue(name, out p))
      {
        value = p.Value;
        return true;
      }

      value = null;
      return false;
    }

    /// <summary>
    /// tries to retrieve a parameter
    /// </summary>
    /// <param name="name">the paramerter name</param>
    /// <param name="value">output: the parameter name</param>
    /// <returns>true, if the parameter exists. false, if the parameter does not exist.</returns>
    public bool TryGetParameter(string name, out QueryParameter value)
    {
      QueryParameter p = null;
      if (this.queryParameters.TryGetValue(name, out p))
      {
        value = p;
        return true;
      }

      value = null;
      return false;
    }

    /// <summary>
    /// GetParameter - use parameter expresssion instead of setting the value here - only used by joins
    /// </summary>
    /// <returns></returns>
    public object GetParameter(string name)
    {
      // Null is returned for a missing name and for a null value alike.
      if (this.queryParameters.ContainsKey(name))
        return this.queryParameters[name].Value;

      return null;
    }

    public T GetParamter<T>(string name)
    {
      var value = this.GetParameter(name);
      // A parameter holding null is reported as missing too.
      if (value == null)
        throw new KeyNotFoundException(string.Format(CultureInfo.InvariantCulture, "Parameter with name '{0}' does not exist.", name));

      if (value is T)
        return (T)value;

      throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Effective parameter type {0} does not match requested parameter type {1}", value.GetType().Name, typeof(T).Name));
    }

    public JoinDescription FindRelationReference(string[] relationReferencePath)
    {
      JoinDescription relationReference = null;

      // Get zero-length relation path to model entity
      if (relationReferencePath.Length != 0)
      {
        var candidates = this.MapRelations(relationReferencePath);

        int i = 1;

        // Follows the first matching candidate only, one segment per step; a segment with no match
        // yields null.
        while (candidates.Count > 0 && i < relationReferencePath.Length)
        {
          candidates = candidates[0].RelationSubReferences.Where((rr) => (rr.ReferencedRelation.Name == relationReferencePath[i])).ToList();
          i++;
        }

        if (candidates.Count > 0)
        {
          relationReference = candidates[0];
        }
      }

      return relationReference;
    }

    /// <summary>
    /// Remove a query-paramter from the list of parameters in this context
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public bool RemoveParameter(string key)
    {
      return this.queryParameters.Remove(key);
    }

    internal QueryParameter GetOrAddParameterByValue(object value)
    {
      QueryParameter queryParameter;

      // Equal values reuse one parameter, so a repeated constant is sent once.
      if (!this.queryParametersByObjectCache.TryGetValue(value, out queryParameter))
      {
        queryParameter = new QueryParameter(this.GetNextAlias(), value);
        this.queryParametersByObjectCache.Add(value, queryParameter);
        // Names come from GetNextAlias, so they cannot clash with other generated aliases in the
        // same tree.
        this.queryParameters.Add(queryParameter.Name, queryParameter);
      }

      return queryParameter;
    }

    internal string GetNextAlias()
    {
      // Subqueries draw from the root counter, so aliases such as T1 and T2 stay unique across
      // nested contexts.
      if (this.ParentSourceContext != null)
      {
        return this.ParentSourceContext.GetNextAlias();
      }

      // Interlocked keeps concurrent callers from getting the same number.
      long counter = Interlocked.Increment(ref this.aliasCounter);
      return string.Format(CultureInfo.InvariantCulture, "T{0}", counter);
    }

    private List<JoinDescription> MapRelations(string[] referencePath)
    {
      List<JoinDescription> newCandidates = new List<JoinDescription>();

      // Look for configuration database routing
      string[] tokens = referencePath[0].Split(new char[] { '_' });
      // A first segment that already starts with a known database prefix is matched as is.
      if (!string.IsNullOrEmpty(tokens[0]) && Prefixes.DatabasePrefixes.Any((string s) => (s == tokens[0])))
      {
        newCandidates = this.IncludedRelations.Where((r) => (r.ReferencedRelation.Name == referencePath[0])).ToList();
      }
      else
      {
        // Otherwise each prefixed variant is tried in turn; a later prefix overrides an earlier
        // match, so the third prefix takes priority.
        if (this.IncludedRelations.Count<JoinDescription>((r) => (r.ReferencedRelation.Name == Prefixes.DatabasePrefixes[0] + "_" + referencePath[0])) > 0)
        {
          newCandidates = this.IncludedRelations.Where((r) => (r.ReferencedRelation.Name == Prefixes.DatabasePrefixes[0] + "_" + referencePath[0])).ToList();
        }

        if (this.IncludedRelations.Count<JoinDescription>((r) => (r.ReferencedRelation.Name == Prefixes.DatabasePrefixes[1] + "_" + referencePath[0])) > 0)
        {
          newCandidates = this.IncludedRelations.Where((r) => (r.ReferencedRelation.Name == Prefixes.DatabasePrefixes[1] + "_" + referencePath[0])).ToList();
        }

        if (this.IncludedRelations.Count<JoinDescription>((r) => (r.ReferencedRelation.Name == Prefixes.DatabasePrefixes[2] + "_" + referencePath[0])) > 0)
        {
          newCandidates = this.IncludedRelations.Where((r) => (r.ReferencedRelation.Name == Prefixes.DatabasePrefixes[2] + "_" + referencePath[0])).ToList();
        }
      }

      return newCandidates;
    }

    /// <summary>
    /// Builds the join condition of a back-reference from its logical relation's condition text,
    /// rewriting member accesses so they resolve from this context, then recurses into sub-joins.
    /// </summary>
    private void SubstituteJoinCondition(JoinDescription relReference)
    {
      // Existing conditions are left alone, so a second pass over the same join changes nothing.
      if (relReference.RepresentsBackreference && relReference.LogicalRelation != null && relReference.JoinCondition == null)
      {
        // New AST for backreference join
        var logicalRelation = relReference.LogicalRelation;
        var joinCondition = new QueryLanguageExpression(logicalRelation.Condition);
        joinCondition.Parse();
        relReference.JoinCondition = joinCondition.ExpressionSyntaxTree;

        // The parent link lets validation find this context through ancestor lookup.
        relReference.JoinCondition.Parent = this; // Just to enable validation

        // New AST for source context
        List<AstMemberAccess> foreignMemberAccesses = relReference.JoinCondition.FindElements<AstMemberAccess>();
        var adaptor = new QueryLanguageTreeAdaptor();
        foreach (var g in foreignMemberAccesses.GroupBy(ma => ma.Source))
        {
          // "Current" denotes the entity owning the relation: the path of enclosing joins is put
          // after the source, then the source is replaced with this context's alias.
          if (g.Key == "Current")
          {
            foreach (AstMemberAccess ma in g)
            {
              // Each parent is inserted at position 1, so walking from the nearest parent outward
              // leaves the path in root-to-leaf order.
              for (JoinDescription join = relReference.ParentRelationReference; join != null; join = join.ParentRelationReference)
              {
                string relation = join.RepresentsBackreference ? join.LogicalRelation.Name : join.ReferencedRelation.Name;

                var member = adaptor.Create(QueryLanguageParser.IDENTIFIER, relation) as DaldaViaCommonTree;
                // The child indexes are refreshed after each insert, before the parent is set, so
                // the next insert sees them.
                ma.Children.Insert(1, member);
                ma.FreshenParentAndChildIndexes();
                adaptor.SetParent(member, ma);
              }

              var newContextNode = adaptor.Create(QueryLanguageParser.IDENTIFIER, this.Alias) as DaldaViaCommonTree;

              // The rewrite only takes effect once the member access is validated again.
              adaptor.ReplaceChildren(ma, 0, 0, newContextNode);

              // Revalidate created nodes to include them into the source-context
              ma.Validate(logicalRelation.Parent, this.IgnorePermissions);
            }
          }
          else if (g.Key == "Target")
          {
            // "Target" denotes the joined entity, so the logical relation name goes last in the
            // path, below the enclosing joins.
            foreach (AstMemberAccess ma in g)
            {
              var member = adaptor.Create(QueryLanguageParser.IDENTIFIER, logicalRelation.Name) as DaldaViaCommonTree;
              ma.Children.Insert(1, member);
              ma.FreshenParentAndChildIndexes();
              adaptor.SetParent(member, ma);

              for (JoinDescription join = relReference.ParentRelationReference; join != null; join = join.ParentRelationReference)
              {
                string relation = join.RepresentsBackreference ? join.LogicalRelation.Name : join.ReferencedRelation.Name;

                member = adaptor.Create(QueryLanguageParser.IDENTIFIER, relation) as DaldaViaCommonTree;
                ma.Children.Insert(1, member);
                ma.FreshenParentAndChildIndexes();
                adaptor.SetParent(member, ma);
              }

              var newContextNode = adaptor.Create(QueryLanguageParser.IDENTIFIER, this.Alias) as DaldaViaCommonTree;

              adaptor.ReplaceChildren(ma, 0, 0, newContextNode);

              // Revalidate created nodes to include them into the source-context
              ma.Validate(logicalRelation.Parent, this.IgnorePermissions);
            }
          }
          else
          {
            // Only "Current" and "Target" may be used as sources in a logical relation condition.
            throw new InvalidOperationException(string.Format("Invalid alias in condition: '{0}'. Allowed values are 'Current' and 'Target'.", g.Key));
          }

          relReference.JoinCondition.Parent = this;
        }

        // Checks the rewritten condition as a whole against this context once every group has been
        // rewritten.
        DaldaViaCommonTree.ValidateEnvironmentAgainst(this, relReference.JoinCondition, false);
        relReference.JoinCondition.Parent = this; // Prepare for next level
      }

      foreach (JoinDescription rr in relReference.RelationSubReferences)
      {
        this.SubstituteJoinCondition(rr);
      }
    }

  }
}
