/*
 * Root node of a query, holding its from, where, select, order by, skip and take clauses. Its from
 * clause serves as the source context that member accesses beneath it bind to.
 * AppendWhereCondition, GetResultModelEntity and GetIncludedRelations each work on a deep clone,
 * so the statement they are called on keeps its tree. Clones are validated against the model, or
 * against a copy of it when backreference includes or identifier-valued select members are
 * present. Validate requires an order by for skip or take and a single aggregated scalar from
 * subqueries, and registers subqueries with the parent source context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Data.DataModel;
using DaldaVia.Common;
namespace DaldaVia.Data.QueryLanguage {
    [Serializable]
    internal class AstStatement : DaldaViaCommonTree, ISourceContextProvider {
        private const int AndTokenType = QueryLanguageParser.AND;
        private const int OrderByTokenType = QueryLanguageParser.ORDERBY;
        private const int OrderByExpressionTokenType = QueryLanguageParser.ORDERBYEXPRESSION;
        private const int WhereTokenType = QueryLanguageParser.WHERE;

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="AstStatement"/> class.
        /// </summary>
        public AstStatement() : base() {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AstStatement"/> class.
        /// </summary>
        /// <param name="token"></param>
        public AstStatement(IToken token) : base(token) {

        }
        public AstFrom FromClause {
            get;
            set;
        }

        public AstWhere WhereClause {
            get;
            set;
        }
        public DaldaViaCommonTree DeadWhereClause { get; set; }

        public DaldaViaCommonTree PermissionsClause { get; set; }

        public AstSelect SelectClause {
            get;
            set;
        }

        public AstOrderBy OrderByClause {
            get;
            set;
        }

        public AstSkip SkipClause {
            get;
            set;
        }

        public AstTake TakeClause {
            get;
            set;
        }
        #endregion Ctor

        #region Implementation of ISourceContextProvider

        /// <summary>
        /// Member accesses reach this through FindAncestor&lt;ISourceContextProvider&gt;, so
        /// aliases under a statement resolve against its from clause.
        /// </summary>
        public AstSourceContext SourceContext {
            get {
                return this.FromClause;
            }
        }

        #endregion
        /// <summary>
        /// Set in Validate only when the from clause is a subquery, to the reference returned by
        /// the parent source context.
        /// </summary>
        public SubqueryReference SubqueryReference {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a subquery.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is a subquery; otherwise, <c>false</c>.
        /// </value>
        public bool IsSubquery {
            get {
                // A statement nested beneath another statement counts as a subquery.
                return this.FindAncestor<AstStatement>(this) != null;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the target supports Table Value Parameters (TVP). TVPs are used in conjunction
        /// with caching of query parameters.
        /// </summary>
        public bool TargetSupportsTVP {
            get;
            set;
        }

        public IEnumerable<QueryParameter> Parameters {
            get {
                // Collects the parameters of every from clause in the tree, nested subqueries
                // included.
                return this.FindElements<AstFrom>().SelectMany( f => f.Parameters );
            }
        }

        public bool RequiresModelCopy {
            get {
                // True when any from clause has backreference includes, or any select member
                // declarator's value is an identifier. CloneAndValidate then validates against a
                // copy of the model with change tracking off instead of the given model.
                bool requiresCopy = this.FindElements<AstFrom>()
                        .Any(f => f.BackreferenceIncludes.Count > 0);

                requiresCopy |= SelectClause.FindElements<AstMemberDeclarator>()
                        .Any(amd => amd.Value is AstIdentifier);
                return requiresCopy;
            }
        }

        #region Methods

        public override Type GetClrType() {
            // A select new with exactly one aggregated member yields that member's type. Other
            // statements fall back to the base type.
            if (this.SelectClause.VariableSelectList && this.SelectClause.SelectList.Count == 1 && this.SelectClause.SelectList.First().IsAggregatedMember) {
                return this.SelectClause.SelectList.First().Value.GetClrType();
            }

            return base.GetClrType();
        }


        public AstStatement AppendWhereCondition(string whereCondition) {
            // The clone is returned even for a blank condition, so callers always get a new tree.
            var expression = DaldaViaCommonTree.DeepClone(this) as AstStatement;
            if (String.IsNullOrWhiteSpace(whereCondition)) {
                return expression;
            }

            var expressionTree = new QueryLanguageExpression(whereCondition);
            expressionTree.Parse();
            var additionalWhereCondition = expressionTree.ExpressionSyntaxTree;

            var adaptor = new QueryLanguageTreeAdaptor();
            // Without a where clause, a new one is inserted at child index 1, and indexes are
            // refreshed so later lookups by index stay right.
            if (expression.WhereClause == null) {
                expression.WhereClause = new AstWhere(adaptor.CreateToken(WhereTokenType, "Where"));
                expression.Children.Insert(1, expression.WhereClause);
                expression.FreshenParentAndChildIndexes();
                adaptor.SetParent(expression.WhereClause, expression);
                expression.WhereClause.SearchCondition = additionalWhereCondition;
            } else {
                // With an existing where clause, the old and new conditions go under an And node,
                // and the old condition is removed as child 0. For example, Where A plus "B"
                // becomes Where And(A, B).
                DaldaViaCommonTree conjunction = adaptor.Create(adaptor.CreateToken(AndTokenType, "And")) as DaldaViaCommonTree;

                var tree = expression.WhereClause.SearchCondition;
                adaptor.AddChild(conjunction, tree);
                adaptor.AddChild(conjunction, additionalWhereCondition);
                adaptor.DeleteChild(expression.WhereClause, 0);

                expression.WhereClause.SearchCondition = conjunction;
            }
            // Both branches end by attaching the search condition as a child of the where clause,
            // with its parent set.
            adaptor.AddChild(expression.WhereClause, expression.WhereClause.SearchCondition);
            adaptor.SetParent(expression.WhereClause.SearchCondition, expression.WhereClause);

            return expression;
        }
        public ModelEntity GetResultModelEntity(ModelElement element) {
            return GetResultModelEntity(element, null);
        }
        public ModelEntity GetResultModelEntity(ModelElement element, Environment environment) {
            // A select new must be validated on a clone to learn its result entity. Other
            // statements use the from clause's entity, or look its name up when the element is a
            // Model. They return null if none is found.
            if (this.SelectClause.VariableSelectList) {
                AstStatement result = this.CloneAndValidate(element, environment);

                // HACK: Duplication code
                if(result.SelectClause.PropertiesToTranslate != null && result.SelectClause.PropertiesToTranslate.Any()) {
                    String propertyName = String.Empty;
                    try {
                        foreach(var l in result.SelectClause.PropertiesToTranslate) {
                            if(environment != null && environment.ParentContext != null && environment.ParentContext.Localizer != null) {
                                propertyName = l.Value.Name;
                                l.Key.InvariantFriendlyName = environment.ParentContext.Localizer
                                    .GetLocalizedFriendlyName(l.Value, System.Globalization.CultureInfo.CurrentCulture);
                            }
                        }
                    } catch(Exception ex) {
                        Logger.Write(LogLevel.Warning, "Could not determine variant friendly name for property '{0}'", propertyName, ex.Message, ex.StackTrace);
                    } finally {
                        result.SelectClause.PropertiesToTranslate.Clear();
                        result.SelectClause.PropertiesToTranslate = null;
                    }
                }

                // Relations that validation added as transient are removed from the source entity
                // before it is returned.
                result.RemoveTransientRelations();
                return result.SelectClause.ResultModelEntity as ModelEntity;
            } else if (this.FromClause.SourceEntity != null) {
                return (ModelEntity)this.FromClause.SourceEntity;
            } else {
                var model = element as Model;
                if (model != null) {
                    ModelEntityBase entity = null;
                    if (model.Entities.TryGetValue(this.FromClause.SourceEntityName, out entity)) {
                        return entity as ModelEntity;
                    }
                }
            }
            return null;
        }

        public IEnumerable<JoinDescription> GetIncludedRelations(ModelElement element){
            // Validates a clone so the original statement stays unchanged, and returns the joins
            // its from clause collected.
            var astStatement = this.CloneAndValidate(element);
            return astStatement.FromClause.IncludedRelations;
        }

        private AstStatement CloneAndValidate(ModelElement element){
            return this.CloneAndValidate(element, null);
        }

        private AstStatement CloneAndValidate(ModelElement element, Environment environment){
            var model = Model.GetModel(element);
            if (this.RequiresModelCopy){
                model = new Model(model);
                model.TrackChanges = false;
            }

            AstStatement result = DaldaViaCommonTree.DeepClone(this) as AstStatement;

            // The original's parameters are added to the clone's from clause before the clone is
            // validated.
            foreach (var parameter in this.FromClause.Parameters){
                result.FromClause.AddParameter(parameter);
            }

            result.Validate(model, false);
            return result;
        }

        internal void RemoveTransientRelations() {
            // Each key of the transient relations that exists among the source entity's relations
            // is removed from it. The map is then emptied.
            foreach (var key in this.FromClause.TransientRelations.Keys) {
                if (this.FromClause.SourceEntity.Relations.Contains(key)) {
                    this.FromClause.SourceEntity.Relations.Remove(key);
                }
            }
            this.FromClause.TransientRelations.Clear();
        }

        /// <summary>
        /// Validates the query.
        /// </summary>
        /// <param name="model"></param>
        protected override void Validate(ModelElement model) {
            // Skip or take without an order by is an error for a select new. Otherwise a default
            // order by is added before base validation, so it is validated along with the other
            // children.
            if (this.SkipClause != null || this.TakeClause != null) {
                if (this.OrderByClause == null) {
                    if (this.SelectClause.VariableSelectList && this.OrderByClause == null) {
                        throw new SemanticException("Skip & Take in a select new with query require an order by clause.");
                    }
                    this.AddOrderByClauseForSkipOrTake(model);
                }
            }
            base.Validate(model);

            // A subquery must return exactly one aggregated scalar. After the check, it is
            // registered with the parent source context.
            if (this.FromClause.IsSubquery) {
                if (!this.SelectClause.VariableSelectList || this.SelectClause.SelectList.Count != 1 || !this.SelectClause.SelectList.First().IsAggregatedMember) {
                    throw new SemanticException("Subqueries must return a scalar value that is calculated using an aggregation function (e.g. Sum, Count, etc.)");
                }

                this.SubqueryReference = this.FromClause.ParentSourceContext.AddSubquery(this);
            }
        }

        protected override void ValidateEnvironment(ModelElement modelEntity) {
            base.ValidateEnvironment(modelEntity);
            // The dead where clause is not reached through the children, so it gets this
            // statement's environment and flags explicitly.
            if (this.DeadWhereClause != null) {
                this.DeadWhereClause.ValidateEnvironment(modelEntity, this.Environment, this.IgnorePermissions, this.SkipEveryQuerySetEvaluation);
            }
            this.OptimizeTree(modelEntity);
        }

        protected override void OptimizeTree(ModelElement modelElement) {
        }
        #endregion

        /// <summary>
        /// Treats the model element as an entity and orders by its default display property. With
        /// "Name", for example, it builds Order By Current.Name and appends it as the statement's
        /// last child, setting the parents explicitly.
        /// </summary>
        private void AddOrderByClauseForSkipOrTake(ModelElement model) {
            var modelEntity = model as ModelEntityBase;
            var defaultDisplayOrderBy = new QueryLanguageExpression(String.Format("Current.{0}", modelEntity.DefaultDisplayPropertyName));
            defaultDisplayOrderBy.Parse();
            var exp = defaultDisplayOrderBy.ExpressionSyntaxTree as AstMemberAccess;
            var adaptor = new QueryLanguageTreeAdaptor();

            AstOrderBy ast = new AstOrderBy(adaptor.CreateToken(OrderByTokenType, "Order By"));
            var orderByExp = new AstOrderByExpression(adaptor.CreateToken(OrderByExpressionTokenType, String.Empty));
            adaptor.AddChild(orderByExp, exp);
            adaptor.AddChild(ast, orderByExp);
            exp.Parent = orderByExp;
            adaptor.AddChild(this, ast);
            ast.Parent = this;
            this.OrderByClause = ast;
        }
    }
}
