/*
 * Resolves the FROM part of a parsed query against a data model and expands it into the relation
 * paths the query has to load. The private Validate(Model) runs from the Validate override. It
 * links the node to its enclosing source context and checks the alias. It then either maps a
 * subquery onto an outer alias plus correlation back references, or looks up a named entity,
 * rewriting DeadOf queries onto the SYS_Dead entity. Explicit includes, backreference includes
 * and, when requested, automatic includes all end up in AddIncludedRelation; the static helpers
 * collect automatic paths from relations, calculated properties, default values, permissions and
 * validation rules. ValidateEnvironment reads SourceEntity, so it depends on Validate having set
 * it; it then builds the read permission clause and stores it on the parent statement.
 */
using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Security;
using System;
using System.Globalization;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// FROM node that holds the source entity name, dotted include paths, correlation back
    /// references and backreference includes, plus the flags that decide how Validate expands
    /// includes.
    /// </summary>
    [Serializable]
    class AstFrom : AstSourceContext
    {
        #region Constructors
        /// <summary>
        /// The three lists start empty so validation can count and iterate them without null
        /// checks; their setters are private, so callers add to these lists rather than replacing
        /// them.
        /// </summary>
        public AstFrom()
        {
            this.Includes = new List<string>();
            this.Correlations = new List<string>();
            this.BackreferenceIncludes = new List<AstIncludeConditional>();
        }

        /// <summary>
        /// Same as the parameterless constructor, but hands the token to the base node.
        /// </summary>
        public AstFrom(IToken token) : base(token)
        {
            this.Includes = new List<string>();
            this.Correlations = new List<string>();
            this.BackreferenceIncludes = new List<AstIncludeConditional>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// For a plain select this is an entity name; for a subquery it is read as the alias of an
        /// enclosing source context; a DeadOf query overwrites it with "SYS_Dead".
        /// </summary>
        public string SourceEntityName { get; set; }
        /// <summary>
        /// Dotted paths such as "Customer.Address"; each is split at '.' before being included. It
        /// must be empty for subqueries and DeadOf queries, and it is not read when IncludeAll is
        /// set.
        /// </summary>
        public List<string> Includes { get; private set; }
        public List<AstIncludeConditional> BackreferenceIncludes { get; private set; }
        /// <summary>
        /// Back reference names followed one after another by ValidateSubSelect, starting at the
        /// outer alias's entity.
        /// </summary>
        public List<string> Correlations { get; private set; }
        /// <summary>
        /// When set, ValidatePlainSelect reads SYS_Dead instead, filtered on the ElementGuid of the
        /// entity that was named.
        /// </summary>
        public bool IsDeadQuery { get; set; }
        /// <summary>
        /// Set by InjectPermissions once at least one enabled read permission has been turned into
        /// a permission clause.
        /// </summary>
        public bool HasPermissions { get; set; }
        /// <summary>
        /// Replaces the explicit include list with every relation path reachable from the source
        /// entity, plus the paths used by formulas, defaults, permissions and validation rules.
        /// </summary>
        public bool IncludeAll { get; set; }
        /// <summary>
        /// Only read when IncludeAll is off; it adds the formula, default, permission and
        /// validation rule paths and the chains of non-nullable relations on top of the explicit
        /// includes.
        /// </summary>
        internal bool AutoIncludeRelations { get; set; }
        #endregion

        #region Methods

        #region Auto include recursively
        /// <summary>
        /// Walks every relation of the entity; the overload below does the work.
        /// </summary>
        internal static void RecursivelyIncludeRelations(ModelEntityBase modelEntity, List<IEnumerable<string>> includes)
        {
            RecursivelyIncludeRelations(modelEntity.Relations, includes);
        }

        /// <summary>
        /// Emits a path only where a walk ends, either at a target without relations or at a self
        /// reference. Example: Order has Customer, Customer has Address, and Address has no
        /// relations; this adds ["Customer","Address"] but not ["Customer"] by itself, because the
        /// shorter path is implied by the longer one.
        /// </summary>
        internal static void RecursivelyIncludeRelations(IEnumerable<Relation> relations, List<IEnumerable<string>> includes)
        {
            // A single stack serves all outer relations; each inner walk pops exactly what it
            // pushes, so the stack is empty again before the next outer relation.
            Stack<string> stack = new Stack<string>();
            foreach (var outerRelation in relations)
            {
                // skip self references ( e.G. "Person.Me" )
                if (outerRelation.Target.ElementGuid == outerRelation.Parent.ElementGuid)
                {
                    // A relation whose target is its own entity would recurse forever, so it is
                    // recorded as a one-step path and not walked.
                    includes.Add(new string[] { outerRelation.Name }.ToArray());
                    continue;
                }

                RecursivelyIncludeRelations(outerRelation, outerRelation.Target, stack, includes);
                // The recursion adds nothing for a target without relations, so the outer
                // relation's own one-step path is added here.
                if (outerRelation.Target.Relations.Count == 0)
                {
                    includes.Add(new string[] { outerRelation.Name }.ToArray());
                }
            }
        }

        /// <summary>
        /// Unfiltered form: the filter accepts every relation.
        /// </summary>
        internal static void RecursivelyIncludeRelations(Relation root, ModelEntityBase modelEntity, Stack<string> stack, List<IEnumerable<string>> list)
        {
            RecursivelyIncludeRelations(root, modelEntity, stack, list, (_) => true);
        }

        /// <summary>
        /// Depth-first walk below root. The stack holds the relation names between root and the
        /// current entity, and root plus the stack becomes one path. The self-reference test
        /// compares only against the entity being walked, so it stops direct self loops.
        /// </summary>
        internal static void RecursivelyIncludeRelations(Relation root, ModelEntityBase modelEntity, Stack<string> stack, List<IEnumerable<string>> list, Func<Relation, bool> filter)
        {
            foreach (var relation in modelEntity.Relations.Where(r => filter(r)))
            {
                // push onto stack
                stack.Push(relation.Name);

                // skip self references( e.G.Person.Me)
                if (relation.Target.ElementGuid == modelEntity.ElementGuid)
                {
                    // stack.Reverse() gives the names in push order, from root outward. ToArray
                    // takes a snapshot because Concat is lazy and the stack is popped on the next
                    // line.
                    list.Add(new string[] { root.Name }.Concat(stack.Reverse().ToArray()));
                    stack.Pop();
                    continue;
                }

                // After this call returns, every name pushed during the call has been popped
                // again, so the stack ends with this relation on top.
                RecursivelyIncludeRelations(root, relation.Target, stack, list, filter);

                // add root to includes list if no further relations exist
                if (relation.Target.Relations.Where(r => filter(r)).Count() == 0)
                {
                    // The leaf test uses the filter too, so under the non-nullable filter a target
                    // whose relations are all nullable counts as a leaf and ends the path.
                    list.Add(new string[] { root.Name }.Concat(stack.Reverse().ToArray()));
                }

                // pop from stack
                stack.Pop();
            }

        }
        #endregion

        #region Auto include calculated properties
        /// <summary>
        /// Collects the relation paths read by the entity's calculated property formulas, then the
        /// paths of the entities those paths reach, through IncludeMembers.
        /// parentRelationReferencePath is null at the top level; in recursive calls it is the path
        /// from the starting entity, so the paths found deeper carry that prefix.
        /// </summary>
        internal static void IncludeRelationsOfCalculatedProperties(ModelEntityBase modelEntity, List<IEnumerable<string>> includes, string[] parentRelationReferencePath)
        {

            var memberAccesses = modelEntity.Properties.OfType<CalculatedProperty>().SelectMany<CalculatedProperty, IAstMemberAccessNode>(c => c.CompiledFormula.MemberAccesses).ToList();
            IncludeMembers(modelEntity
                         , includes
                         , parentRelationReferencePath
                         , memberAccesses
                         , (startEntity, innerIncludes, relRefPath) => IncludeRelationsOfCalculatedProperties(startEntity, innerIncludes, relRefPath)
                      );
        }
        #endregion

        #region Auto include relations in default values
        /// <summary>
        /// Works like the calculated property walk, but over the default value and
        /// evaluate-default-value expressions of persisted properties and relations. A default
        /// value expression that contains any environment access is left out as a whole.
        /// </summary>
        internal static void IncludeRelationsOfDefaultValueExpressions(ModelEntityBase modelEntity, List<IEnumerable<string>> includes, string[] parentRelationReferencePath)
        {

            // Four sources are merged with Union: default values of persisted properties, their
            // evaluate expressions, default values of relations, and their evaluate expressions.
            var memberAccesses = modelEntity.PersistedProperties.Where(p => p.HasDefaultValueExpression && !p.CompiledDefaultValue.Ast.FindElements<AstEnvironmentAccess>().Any()).SelectMany<PersistedProperty, IAstMemberAccessNode>(c => c.CompiledDefaultValue.MemberAccesses).Union(
                modelEntity.PersistedProperties.Where(p => !string.IsNullOrEmpty(p.EvaluateDefaultValueExpression)).SelectMany<PersistedProperty, IAstMemberAccessNode>(c => c.CompiledEvaluateDefaultValue.MemberAccesses)).Union(
                modelEntity.Relations.Where(p => p.HasDefaultValueExpression && !p.CompiledDefaultValue.Ast.FindElements<AstEnvironmentAccess>().Any()).SelectMany<Relation, IAstMemberAccessNode>(c => c.CompiledDefaultValue.MemberAccesses)).Union(
                modelEntity.Relations.Where(p => !string.IsNullOrEmpty(p.EvaluateDefaultValueExpression)).SelectMany<Relation, IAstMemberAccessNode>(c => c.CompiledEvaluateDefaultValue.MemberAccesses)).ToList();
            IncludeMembers(modelEntity
                         , includes
                         , parentRelationReferencePath
                         , memberAccesses
                         , (startEntity, innerIncludes, relRefPath) => IncludeRelationsOfDefaultValueExpressions(startEntity, innerIncludes, relRefPath.ToArray())
                      );
        }
        #endregion

        #region Auto include relations in permissions
        /// <summary>
        /// Takes member accesses from the enabled permissions on the entity, on each property and
        /// on each relation. Here environment accesses are dropped one by one, while default value
        /// expressions containing one are dropped whole.
        /// </summary>
        internal static void IncludeRelationsOfPermissions(ModelEntityBase modelEntity, List<IEnumerable<string>> includes, string[] parentRelationReferencePath)
        {

            var memberAccesses = modelEntity.Permissions.Where(p => !p.IsDisabled).SelectMany<Permission, IAstMemberAccessNode>(p => p.CompiledCondition.MemberAccesses.Where(m => !m.IsEnvironmentAccess)).Union(
                modelEntity.Properties.SelectMany(p => p.Permissions).Where(p => !p.IsDisabled).SelectMany<Permission, IAstMemberAccessNode>(p => p.CompiledCondition.MemberAccesses.Where(m => !m.IsEnvironmentAccess))).Union(
                modelEntity.Relations.SelectMany(r => r.Permissions).Where(p => !p.IsDisabled).SelectMany<Permission, IAstMemberAccessNode>(p => p.CompiledCondition.MemberAccesses.Where(m => !m.IsEnvironmentAccess))).ToList();
            IncludeMembers(modelEntity
                         , includes
                         , parentRelationReferencePath
                         , memberAccesses
                         , (startEntity, innerIncludes, relRefPath) => IncludeRelationsOfPermissions(startEntity, innerIncludes, relRefPath.ToArray())
                      );
        }
        #endregion

        #region Auto include relations in subqueries and validation rules
        /// <summary>
        /// Follows validation rules one level only. Each path found is added, and the calculated
        /// properties of the entity it leads to are then included with that path as prefix;
        /// validation rules of the target entities are not followed.
        /// </summary>
        internal static void IncludeRelationsOfValidationRules(ModelEntityBase modelEntity, List<IEnumerable<string>> includes)
        {
            foreach (var member in modelEntity.ValidationRules.SelectMany<ValidationRule, IAstMemberAccessNode>(c => c.CompiledCondition.MemberAccesses).ToList())
            {
                // A relation read directly on the entity, such as a rule using Customer, becomes
                // ["Customer"].
                if (member.IsRelation && member.RelationReferencePath == null)
                {
                    includes.Add(new string[] { member.Member }.ToArray());
                }
                else if (member.RelationReferencePath != null && member.RelationReferencePath.Any())
                {
                    // For Customer.Address where Address is a relation, the path is
                    // ["Customer","Address"]; for a plain property such as Customer.Name it is
                    // only ["Customer"].
                    includes.Add(member.IsRelation ? member.RelationReferencePath.Concat(new string[] { member.Member }) : member.RelationReferencePath);

                    var entity = modelEntity;
                    for (int i = 0; i < member.RelationReferencePath.Count(); i++)
                    {
                        // Steps through Relations, whereas IncludeMembers uses AllRelations, so
                        // each step here has to name a relation in that collection.
                        entity = entity.Relations[member.RelationReferencePath.ElementAt(i)].Target;
                    }
                    IncludeRelationsOfCalculatedProperties(entity, includes, member.RelationReferencePath.ToArray());
                }
            }
        }
        #endregion

        /// <summary>
        /// The base checks run first; then the entity is resolved in the model that owns
        /// modelElement.
        /// </summary>
        protected override void Validate(ModelElement modelElement)
        {
            base.Validate(modelElement);
            Validate(Model.GetModel(modelElement));
        }

        /// <summary>
        /// SourceEntity must already be set by Validate, because the model comes from it. In sync
        /// mode no permission clause is built at all.
        /// </summary>
        protected override void ValidateEnvironment(ModelElement modelElement)
        {
            base.ValidateEnvironment(modelElement);
            
            var model = Model.GetModel(this.SourceEntity);
            var whereClause = ((AstStatement)this.Parent).WhereClause;

            var adaptor = new QueryLanguageTreeAdaptor();
            if (!model.IsSyncMode)
            {
                if (whereClause == null)
                {
                    // Without a WHERE clause the permission condition has to start one.
                    InjectPermissions(SourceEntity as ModelEntity, adaptor.CreateToken(QueryLanguageParser.WHERE, "Where"));
                }
                else
                {
                    // With an existing WHERE clause the permission condition is joined to it with
                    // AND.
                    InjectPermissions(SourceEntity as ModelEntity, adaptor.CreateToken(QueryLanguageParser.AND, "And"));
                }
            }
        }

        #region helper methods
        /// <summary>
        /// Shared by the calculated property, default value and permission collectors;
        /// recursiveMethodCall re-enters the caller's own collector for the entity a path reaches.
        /// Example from Order, with member Customer.Address.City, which is not a relation, and no
        /// parent path: the path ["Customer","Address"] is added, the walk goes Order to Customer
        /// to Address, and the collector runs on Address with that path as prefix.
        /// </summary>
        private static void IncludeMembers(ModelEntityBase modelEntity, List<IEnumerable<string>> includes, string[] parentRelationReferencePath, List<IAstMemberAccessNode> members, Action<ModelEntityBase, List<IEnumerable<string>>, string[]> recursiveMethodCall)
        {
            foreach (var member in members)
            {
                // At the top level, a member that is itself a relation is included as the
                // relation: Customer.Address with Address a relation gives ["Customer","Address"].
                // That relation's target is not walked further here.
                if (member.IsRelation && parentRelationReferencePath == null)
                {
                    if (member.RelationReferencePath != null)
                    {
                        includes.Add(member.RelationReferencePath.Concat(new string[] { member.Member }));
                    }
                    else
                    {
                        includes.Add(new string[] { member.Member }.ToArray());
                    }
                }
                else
                {
                    // In a recursive call, a member without its own path gets a null path and is
                    // skipped, so members read directly on that entity add nothing there.
                    var path = (parentRelationReferencePath != null && member.RelationReferencePath != null)
                                ? parentRelationReferencePath.Concat(member.RelationReferencePath)
                                : member.RelationReferencePath;

                    if (path != null && path.Any())
                    {
                        includes.Add(path);
                        var entity = modelEntity;
                        // modelEntity is already the entity at the end of the parent path, so only
                        // the member's own steps are walked. Example: parent ["Customer"] and
                        // member path ["Address"] give the path ["Customer","Address"]; i starts
                        // at 1, so there is one step from Customer to Address.
                        for (int i = parentRelationReferencePath != null ? parentRelationReferencePath.Length : 0; i < path.Count(); i++)
                        {
                            entity = entity.AllRelations[path.ElementAt(i)].Target;
                        }
                        // Recursion stops only when the path ends on the same entity; a longer
                        // cycle is followed again with an ever longer prefix.
                        if (entity.ElementGuid == modelEntity.ElementGuid) //break endless recursion with self references
                            continue;

                        // The full path is passed down, so whatever the target entity yields is
                        // prefixed from the original entity.
                        recursiveMethodCall(entity, includes, path.ToArray());
                    }
                }
            }

        }

        /// <summary>
        /// Binds the node to its context, checks the alias, then branches on IsSubquery; a failure
        /// throws SemanticException.
        /// </summary>
        private void Validate(Model model)
        {
            // The search starts at the parent node. The provider found supplies the parent context
            // used for subquery alias lookup; if there is none, ParentSourceContext is left
            // untouched.
            var provider = this.FindAncestor<ISourceContextProvider>((DaldaViaCommonTree)this.Parent);
            if (provider != null)
            {
                ParentSourceContext = provider.SourceContext;
            }

            // check if entity alias is a valid identifier
            if (!ModelElement.IsValidIdentifier(Alias))
                throw new SemanticException("Alias is not a valid identifier", new InvalidIdentifierException(Alias));

            // check if we have a subquery
            if (!IsSubquery)
            {
                // validate plain selects
                ValidatePlainSelect(model);
            }
            else
            {
                // validate sub selects
                ValidateSubSelect();
            }
        }

        /// <summary>
        /// Resolves a subquery from an outer alias and an optional chain of back references, and
        /// sets SourceEntity and SubqueryRelationPath.
        /// </summary>
        private void ValidateSubSelect()
        {
            if (Includes.Count > 0)
            {
                throw new SemanticException("Currently includes are not supported for subqueries.");
            }

            // check if rootalias exists, we need to find the corresponding model entity
            var rootSourceContext = ParentSourceContext;
            // The nearest enclosing context with a matching alias wins, so an inner alias hides an
            // outer one with the same name.
            while (rootSourceContext != null)
            {
                if (rootSourceContext.Alias == SourceEntityName)
                    break;

                rootSourceContext = rootSourceContext.ParentSourceContext;
            }

            // given root alias is invalid
            if (rootSourceContext == null)
                throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Unknown alias '{0}' in subquery.", SourceEntityName));


            var rootEntity = rootSourceContext.SourceEntity;
            var path = new List<string>();

            // Example: if the back references resolve to relations r1, r2 and r3, then r1 becomes
            // CorrelatingRelation, and the path ends as [r3.Name, r2.Name], read from the final
            // entity back toward the entity reached by r1.
            if (Correlations.Count > 0)
            {
                // validate correlations
                var i = 0;
                foreach (var backRef in Correlations)
                {
                    var relation = rootEntity.FindRelationByBackReference(backRef);

                    if (relation == null)
                        throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Could not find relation back reference '{0}' pointing to the model entity '{1}'.", backRef, rootEntity.Name));

                    // A value that is already set is kept; only the first step can fill it in.
                    if (CorrelatingRelation == null)
                        CorrelatingRelation = relation;

                    // The next back reference is looked up from the entity that owns the relation
                    // just found.
                    rootEntity = relation.Parent as ModelEntityBase;

                    // skip first step in subquery path
                    if (i > 0)
                        path.Insert(0, relation.Name);

                    i++;
                }
            }

            // With no correlations, the subquery reads the outer alias's entity itself.
            SourceEntity = rootEntity;

            if (path.Count > 0)
            {
                // The assignment stores the path and hands the same array to AddIncludedRelation.
                AddIncludedRelation(SubqueryRelationPath = path.ToArray());
            }

        }

        /// <summary>
        /// Resolves a named entity, applies the DeadOf rewrite, then turns explicit, backreference
        /// and automatic includes into included relation paths.
        /// </summary>
        private void ValidatePlainSelect(Model model)
        {
            // validate source entity
            if (model.Entities.Contains(SourceEntityName))
            {
                SourceEntity = model.Entities[SourceEntityName];
            }
            else
            {
                throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Entity with name '{0}' does not exist", SourceEntityName));
            }

            // validate where clause
            var selectStatement = (AstStatement)Parent;
            var whereClause = selectStatement.WhereClause;

            if (IsDeadQuery)
            {
                if (Includes.Count > 0)
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "A DeadOf query must not contain an include list!"));

                var entity = SourceEntity;
                // From here on, the name and entity are SYS_Dead; the entity that was named is
                // kept only for its ElementGuid in the filter.
                SourceEntityName = "SYS_Dead";
                SourceEntity = model.Entities[SourceEntityName];

                var adaptor = new QueryLanguageTreeAdaptor();
                // With alias o this builds the text o.SYS_DeadEntity = {…}, holding the named
                // entity's ElementGuid between the braces.
                var expression = new QueryLanguageExpression(string.Concat(Alias, ".SYS_DeadEntity = {", entity.ElementGuid, "}"), false);
                expression.Parse();

                // The temporary root only gives the new Where or And node a parent; the node is
                // then taken back out as Children[0].
                var root = new DaldaViaCommonTree();
                if (whereClause == null)
                {
                    var where = adaptor.Create(adaptor.CreateToken(QueryLanguageParser.WHERE, "Where"));
                    adaptor.AddChild(where, expression.ExpressionSyntaxTree);
                    adaptor.AddChild(root, where);

                    // Without a WHERE clause, DeadWhereClause holds the whole new Where node.
                    selectStatement.DeadWhereClause = root.Children[0] as AstWhere;
                    selectStatement.DeadWhereClause.Parent = Parent;
                    selectStatement.DeadWhereClause.Validate(SourceEntity as ModelEntity, IgnorePermissions);
                }
                else
                {
                    var and = adaptor.Create(adaptor.CreateToken(QueryLanguageParser.AND, "And"));
                    adaptor.AddChild(and, expression.ExpressionSyntaxTree);
                    adaptor.AddChild(root, and);

                    // With a WHERE clause, the And node has only the comparison as its child, and
                    // DeadWhereClause holds that bare comparison instead of the And node.
                    selectStatement.DeadWhereClause = ((AstLogicalOperator)root.Children[0]).Left as AstRelationalOperator;
                    // The node is moved from the temporary root to the select statement before it
                    // is checked against SYS_Dead.
                    selectStatement.DeadWhereClause.Parent = Parent;
                    selectStatement.DeadWhereClause.Validate(SourceEntity as ModelEntity, IgnorePermissions);
                }

            }

            // Backreference includes are accepted only when the select clause has a variable
            // select list.
            if (!selectStatement.SelectClause.VariableSelectList && BackreferenceIncludes.Count > 0)
            {
                throw new SemanticException(string.Format(CultureInfo.InvariantCulture, "Backreference includes can only be used in new with queries"));
            }

            // we have to include everything auto included entities (starting with ValidationRules, since we use the same member access for expansion as for  validation)
            if (IncludeAll)
            {
                // All five collectors write into one list, and every collected path is then passed
                // to AddIncludedRelation, repeats included.
                var additionalIncludes = new List<IEnumerable<string>>();

                RecursivelyIncludeRelations(SourceEntity, additionalIncludes);
                IncludeRelationsOfCalculatedProperties(SourceEntity, additionalIncludes, null);
                IncludeRelationsOfDefaultValueExpressions(SourceEntity, additionalIncludes, null);
                IncludeRelationsOfPermissions(SourceEntity, additionalIncludes, null);
                IncludeRelationsOfValidationRules(SourceEntity, additionalIncludes);

                foreach (var addIncl in additionalIncludes)
                {
                    AddIncludedRelation(addIncl.ToArray());
                }

                // Here backreferences are added after the automatic paths; in the other branch
                // they come after the explicit includes and before the automatic ones.
                AddBackreferenceRelations();
            }
            else
            {
                // validate include paths
                foreach (var include in Includes)
                {
                    // "Customer.Address" becomes ["Customer","Address"].
                    var path = include.Split('.');

                    AddIncludedRelation(path);
                }

                AddBackreferenceRelations();


                // manage auto include
                if (AutoIncludeRelations)
                {
                    // Unlike IncludeAll, only chains of non-nullable relations are walked instead
                    // of every relation.
                    var additionalIncludes = new List<IEnumerable<string>>();

                    IncludeRelationsOfCalculatedProperties(SourceEntity, additionalIncludes, null);
                    IncludeRelationsOfDefaultValueExpressions(SourceEntity, additionalIncludes, null);
                    IncludeRelationsOfPermissions(SourceEntity, additionalIncludes, null);
                    IncludeRelationsOfValidationRules(SourceEntity, additionalIncludes);
                    RecursivelyIncludeNotNullableRelations(SourceEntity, additionalIncludes);

                    foreach (var addIncl in additionalIncludes)
                    {
                        AddIncludedRelation(addIncl.ToArray());
                    }
                }
            }

        }

        /// <summary>
        /// Turns each backreference include into a new relation on the source entity, named by its
        /// alias, and registers its join description in TransientRelations.
        /// </summary>
        private void AddBackreferenceRelations()
        {
            foreach (var backrefenceRelation in BackreferenceIncludes)
            {
                // The alias becomes a relation name on the entity, so it must not clash with an
                // existing relation.
                if (SourceEntity.Relations.Contains(backrefenceRelation.Alias))
                {
                    throw new SemanticException(string.Format(CultureInfo.InvariantCulture,
                            "{0} already contains a relation with name {1}. " +
                            "Please choose another alias.",
                            SourceEntity.Name,
                            backrefenceRelation.Alias));
                }
                else
                {
                    // The relation found belongs to another entity; its owner becomes the target
                    // of the new relation, which reverses the direction.
                    var relationToBackReference = SourceEntity.FindRelationByBackReference(backrefenceRelation.BackreferenceName);

                    if (relationToBackReference != null)
                    {
                        var backreference = new Relation
                        {
                            Name = backrefenceRelation.Alias,
                            InvariantFriendlyName = backrefenceRelation.Alias,
                            Target = relationToBackReference.Parent as ModelEntity,

                        };

                        // An alias already registered in TransientRelations is skipped without an
                        // error.
                        if (!this.TransientRelations.ContainsKey(backreference.Name))
                        {
                            var model = SourceEntity.Parent as Model;
                            // trackingSetting has a value only when the parent is a Model, so
                            // tracking is restored only where it was switched off.
                            bool? trackingSetting = null;
                            if (model != null)
                            {
                                trackingSetting = model.TrackChanges;
                                model.TrackChanges = false;
                            }
                            // Nothing here removes the relation again, so the alias remains in the
                            // entity's Relations.
                            SourceEntity.Relations.Add(backreference);
                            if (model != null && trackingSetting.HasValue)
                            {
                                model.TrackChanges = trackingSetting.Value;
                            }


                            // add the newly created relation
                            AddIncludedRelation(new[] { backrefenceRelation.Alias });

                            // manipuate the joindescription for our reversed relation
                            var join = FindRelationReference(new[] { backrefenceRelation.Alias });
                            // The join is marked as a reversed relation and takes its join type,
                            // back reference name and condition from the include, with
                            // ReversedRelation pointing at the relation it reverses.
                            join.RepresentsBackreference = true;
                            join.JoinType = backrefenceRelation.JoinType;
                            join.BackreferenceName = backrefenceRelation.BackreferenceName;
                            join.JoinCondition = backrefenceRelation.Condition;
                            join.ReversedRelation = relationToBackReference;

                            // backreference relation condition must not reference anything else than the alias and the entity itself
                            DaldaViaCommonTree.ValidateAgainst(this, join.JoinCondition, false);
                            // The condition is re-parented to this node after it has been
                            // validated.
                            join.JoinCondition.Parent = this;

                            // Every member with a relation path must start at the alias. With
                            // alias Orders, Orders.Date passes but Customer.Name is rejected;
                            // members without a path, on the entity itself, are allowed.
                            if (join.JoinCondition.FindElements<AstMemberAccess>().
                                Any(a => a.HasRelationReferencePath && a.RelationReferencePath[0] != backreference.Name))
                            {
                                throw new SemanticException(string.Format(
                                    CultureInfo.InvariantCulture, "The join condition must not " +
                                                               "contain members that have relation " +
                                                               "references except the ones from {0}.",
                                                               backrefenceRelation.Alias));
                            }

                            // Even paths that start at the alias may have only one step, so
                            // Orders.Customer.Name is rejected.
                            if (join.JoinCondition.FindElements<AstMemberAccess>().
                                Any(a => a.HasRelationReferencePath && a.RelationReferencePath.Count() > 1))
                            {
                                throw new SemanticException(string.Format(
                                    CultureInfo.InvariantCulture, "The join condition must not " +
                                                               "contain relation references except the ones from {0}.",
                                                               backrefenceRelation.Alias));
                            }

                            // also save alias
                            TransientRelations.Add(backreference.Name, join);
                        }
                    }
                    else
                    {
                        // No relation on any other entity carries the requested back reference
                        // name.
                        throw new SemanticException(string.Format(CultureInfo.InvariantCulture,
                        "{0} does not contain a backreference {1}.",
                        SourceEntity.Name,
                        backrefenceRelation.BackreferenceName));
                    }
                }
            }
        }

        /// <summary>
        /// Builds an OR of every enabled read permission condition, stores it as the statement's
        /// permission clause and validates it against the environment. If there are no such
        /// permissions, or IgnorePermissions is set, nothing changes.
        /// </summary>
        private void InjectPermissions(ModelEntity modelEntity, IToken logicalOperator)
        {
            var readPermissions = modelEntity.Permissions.Where(p => p.AccessType == PermissionType.Read && !p.IsDisabled);
            if (readPermissions.Count() > 0 && !IgnorePermissions)
            {
                try
                {
                    HasPermissions = true;

                    var selectStatement = (AstStatement)Parent;
                    var adaptor = new QueryLanguageTreeAdaptor();
                    DaldaViaCommonTree lastOr = null;
                    DaldaViaCommonTree roles = null;
                    int currentIndex = 0;

                    foreach (var permission in readPermissions)
                    {
                        // we have more than one, so add "or" operators
                        if (currentIndex > 0 && readPermissions.Count() > 1)
                        {
                            // Trace for conditions A, B, C: first roles = A; then roles = Or(A,
                            // B); then roles = Or(Or(A, B), C). A single permission is used as it
                            // is, without any Or node.
                            roles = adaptor.Create(adaptor.CreateToken(QueryLanguageParser.OR, "Or")) as DaldaViaCommonTree;
                            adaptor.AddChild(roles, lastOr);
                        }

                        // Each condition text is parsed again on every call.
                        var permissionExpresion = new QueryLanguageExpression(permission.Condition);
                        permissionExpresion.Parse();
                        var permissionQueryTree = permissionExpresion.ExpressionSyntaxTree;

                        if (roles == null)
                        {
                            roles = permissionQueryTree;
                        }
                        else
                        {
                            adaptor.AddChild(roles, permissionQueryTree);
                        }

                        lastOr = roles;
                        currentIndex++;
                    }

                    var clientRoles = roles;

                    // Export Permisision "Condition1 or Condition2 or ... or Condition" must also be included in the existing Where clause
                    var logicalOp = adaptor.Create(logicalOperator) as DaldaViaCommonTree;
                    // The Where or And node receives the chain as its child, but PermissionsClause
                    // stores the chain itself, and its Parent is reset to the statement on the
                    // next lines.
                    adaptor.AddChild(logicalOp, clientRoles);

                    selectStatement.PermissionsClause = clientRoles;
                    selectStatement.PermissionsClause.Parent = this.Parent;
                    selectStatement.PermissionsClause.ValidateEnvironment(SourceEntity as ModelEntity, this.Environment, IgnorePermissions, SkipEveryQuerySetEvaluation);
                }
                catch (Exception e)
                {
                    // Any failure while parsing or validating the conditions surfaces as this
                    // exception, with the original as the inner exception.
                    throw new WrongPermissionClauseException("The validation of the permission clause threw an error.", e);
                }
            }
        }


        /// <summary>
        /// Like RecursivelyIncludeRelations, but only non-nullable relations are walked at every
        /// level, and there is no separate self-reference case at the top.
        /// </summary>
        private void RecursivelyIncludeNotNullableRelations(ModelEntityBase modelEntity, List<IEnumerable<string>> includes)
        {
            Stack<string> stack = new Stack<string>();
            foreach (var outerRelation in modelEntity.Relations.Where(r => !r.IsNullable))
            {
                RecursivelyIncludeRelations(outerRelation, outerRelation.Target, stack, includes, r => !r.IsNullable);
                // A target counts as a leaf when none of its relations is non-nullable, so the
                // outer relation gets its own one-step path.
                if (!outerRelation.Target.Relations.Any(r => !r.IsNullable))
                {
                    includes.Add(new string[] { outerRelation.Name }.ToArray());
                }
            }
        }
        #endregion
        #endregion
    }
}
