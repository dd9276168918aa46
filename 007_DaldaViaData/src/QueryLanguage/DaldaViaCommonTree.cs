/*
 * Base node for the query language's ANTLR syntax trees, holding the context that node subclasses
 * read while they check themselves against the data model. Validation, environment validation and
 * optimization each run top-down: the internal entry points store the permissions flag, model and
 * environment on the starting node, and the virtual methods copy that context onto every child
 * before recursing into it. Search helpers walk up through Parent links or down through Children.
 * DeepClone builds an independent copy by printing the tree to text and parsing it again.
 * ValidateAgainst checks a subtree in the context of a parent node, and the subtree may or may not
 * stay attached afterwards.
 */
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
    [Serializable]
    internal class DaldaViaCommonTree : CommonTree, IAstNode
    {
        /// <summary>
        /// Marked NonSerialized, so a deserialized node has no environment until a validation pass
        /// sets one.
        /// </summary>
        [NonSerialized] private Environment environment;

        /// <summary>
        /// Each node starts as its own optimized form, so IsOptimized becomes true only once
        /// OptimizedTree is pointed at another node.
        /// </summary>
        public DaldaViaCommonTree()
        {
            OptimizedTree = this;
        }

        public DaldaViaCommonTree(IToken token)
            : base(token)
        {
            OptimizedTree = this;
        }

        public string TypeName
        {
            // Indexes the parser's token name table with this node's token type.
            get { return QueryLanguageParser.tokenNames[Type]; }
        }

        public bool NeedsConversion { get; set; }
        public Type ConversionTargetType { get; set; }

        public bool IsStringCast
        {
            get { return ConversionTargetType == typeof(string); }
        }

        protected internal bool IsOptimized
        {
            get { return this != OptimizedTree; }
        }

        /// <summary>
        /// Validate hands one instance of this stack to every node of the subtree, so a push or pop
        /// by any node is seen by all the others during the same pass.
        /// </summary>
        protected internal Stack<CalculatedProperty> VisitedCalculatedProperties { get; set; }

        protected internal DaldaViaCommonTree OptimizedTree { get; set; }

        protected internal Environment Environment
        {
            get { return environment; }
            private set { environment = value; }
        }

        protected bool IgnorePermissions { get; private set; }
        protected Model Model { get; private set; }
        protected bool SkipEveryQuerySetEvaluation { get; private set; }
        protected Culture CurrentCulture { get; private set; }

        public static void ValidateAgainst(DaldaViaCommonTree parent, DaldaViaCommonTree child,
            bool attachPermanently)
        {
            ValidateAgainst(parent, child, attachPermanently, false);
        }

        public static void ValidateEnvironmentAgainst(DaldaViaCommonTree parent, DaldaViaCommonTree child,
            bool attachPermanently)
        {
            ValidateAgainst(parent, child, attachPermanently, true);
        }

        /// <summary>
        /// Result order is startElement first when it is a T, then matching ancestors from nearest
        /// to farthest. For example, asking a literal nested in two statements for AstStatement
        /// gives the inner statement, then the outer one.
        /// </summary>
        public static IList<T> FindAncestors<T>(DaldaViaCommonTree startElement) where T : class
        {
            var foundElements = new List<T>();
            var match = startElement as T;
            if (match != null)
            {
                foundElements.Add(match);
            }

            FindAncestors(startElement, foundElements);
            return foundElements;
        }

        /// <summary>
        /// Hands back this same instance instead of a copy, so any ANTLR operation that duplicates
        /// a node shares it; DeepClone is the way to get a separate tree.
        /// </summary>
        public override ITree DupNode()
        {
            return this;
        }

        /// <summary>
        /// The order is preorder depth-first: this node first when it matches, then each child
        /// followed by its own descendants.
        /// </summary>
        public List<T> FindElements<T>() where T : DaldaViaCommonTree
        {
            var foundElements = new List<T>();
            var match = this as T;
            if (match != null)
            {
                foundElements.Add(match);
            }

            FindElements(this, foundElements);
            return foundElements;
        }

        /// <summary>
        /// Subclasses that know their result type override this; on the base node it throws
        /// NotSupportedException.
        /// </summary>
        public virtual Type GetClrType()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The nearest ancestor of this node that is a T.
        /// </summary>
        public T FindAncestor<T>() where T : class
        {
            return FindAncestor<T>(this);
        }

        /// <summary>
        /// This node when it is a T, then every T among its ancestors.
        /// </summary>
        public IList<T> FindAncestors<T>() where T : class
        {
            return FindAncestors<T>(this);
        }

        /// <summary>
        /// Searches only ancestors, never the element itself, and returns null once a parent is not
        /// a DaldaViaCommonTree.
        /// </summary>
        public T FindAncestor<T>(DaldaViaCommonTree someTreeElement) where T : class
        {
            var current = someTreeElement;
            while (true)
            {
                // A T parent is returned even when it is not a DaldaViaCommonTree; only a
                // non-matching parent of another type ends the climb.
                if (current.Parent is T) return (T)current.Parent;
                var parent = current.Parent as DaldaViaCommonTree;
                if (parent == null) return null;
                current = parent;
            }
        }

        /// <summary>
        /// True when this node is the nearest statement's permissions clause or lies inside it. The
        /// climb stops at the ancestor sitting directly under that statement and compares it with
        /// the clause. A comparison inside the clause stops at the clause node and gives true,
        /// while a node under another child of the statement gives false.
        /// </summary>
        public bool IsContainedInPermissionClause()
        {
            var statement = FindAncestor<AstStatement>(this);
            if (statement != null)
            {
                var pc = statement.PermissionsClause;
                if (pc != null)
                {
                    DaldaViaCommonTree parentOfPc = null;
                    if (pc != null && Parent != null)
                    {
                        var parent = this;
                        // This climb ends at the nearest AstStatement, the same one FindAncestor
                        // returned, because it checks parents in the same order.
                        while (!(parent.Parent is AstStatement))
                            parent = parent.Parent as DaldaViaCommonTree;
                        parentOfPc = parent;
                    }

                    return parentOfPc == pc;
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks this node itself as well as every descendant.
        /// </summary>
        public bool NeedsEnvironment()
        {
            return FindElements<AstEnvironmentAccess>().Any()
                   || FindElements<AstSet>().Any();
        }

        /// <summary>
        /// Copies by printing the tree with TcqlTreeTranslator and parsing the text again, so the
        /// result is made of newly parsed nodes. A statement with no AstStatement ancestor is
        /// parsed by QueryLanguageStatement, and a statement under another statement by
        /// NestedQueryLanguageStatement. Any other node is parsed as an expression.
        /// </summary>
        internal static DaldaViaCommonTree DeepClone(DaldaViaCommonTree tree)
        {
            var treeAsString = TcqlTreeTranslator.ConvertToString(tree, false);
            var stmt = tree as AstStatement;
            // True whenever tree has any AstStatement ancestor.
            var inPermissionClause = tree.FindAncestor<AstStatement>(tree) != null;
            if (stmt != null && !inPermissionClause)
            {
                var queryLanguageStatement = new QueryLanguageStatement(treeAsString);
                queryLanguageStatement.Parse();
                return queryLanguageStatement.StatementSyntaxTree;
            }

            if (stmt != null & inPermissionClause)
            {
                var queryLanguageStatement = new NestedQueryLanguageStatement(treeAsString);
                queryLanguageStatement.Parse();
                return queryLanguageStatement.StatementSyntaxTree;
            }

            var queryLanguageExpression = new QueryLanguageExpression(treeAsString);
            queryLanguageExpression.Parse();
            return queryLanguageExpression.ExpressionSyntaxTree;
        }

        internal void ReplaceParamsWithConstants(IEnumerable<AstSourceContext> sourceContexts)
        {
            var treeAdaptor = new QueryLanguageTreeAdaptor();
            // FindElements runs once here, so the parameter list is fixed before any replacement.
            // Each replacement swaps one child for one literal at the same index, which keeps the
            // recorded parent and index of later parameters valid. Parameters that no context can
            // supply stay in the tree.
            var paramInfos =
                FindElements<AstParameter>()
                    .Select(
                        p => new { Parent = p.Parent, ParameterIndex = p.ChildIndex, ParameterName = p.Text });
            foreach (var parameter in paramInfos)
            {
                object value = null;
                foreach (var context in sourceContexts)
                {
                    // The first context holding the name replaces the slot, so the first
                    // matching context wins.
                    if (context.TryGetParameterValue(parameter.ParameterName, out value))
                    {
                        treeAdaptor.ReplaceChildren(parameter.Parent, parameter.ParameterIndex, parameter.ParameterIndex,
                            AstLiteral.CreateTokenFromClrValue(value));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Stores the permissions flag and model on this node only; the virtual Validate copies
        /// them to descendants as it recurses.
        /// </summary>
        internal void Validate(ModelElement modelElement, bool ignorePermissions, Model model = null)
        {
            IgnorePermissions = ignorePermissions;
            Model = model;
            Validate(modelElement);
        }

        internal void ValidateEnvironment(ModelElement modelElement, Environment environment, bool ignorePermissions,
            bool skipEveryQuerySetEvaluation, Model model = null)
        {
            // The plain validation pass runs first and passes down whatever Environment this node
            // already held. The new environment and SkipEveryQuerySetEvaluation are assigned only
            // afterwards, for the environment pass.
            Validate(modelElement, ignorePermissions, model);
            Model = model;
            IgnorePermissions = ignorePermissions;
            Environment = environment;
            SkipEveryQuerySetEvaluation = skipEveryQuerySetEvaluation;
            ValidateEnvironment(modelElement);
        }

        internal void Optimize(ModelElement modelElement)
        {
            OptimizeTree(modelElement);
        }

        /// <summary>
        /// The member list is gathered before any replacement, and the new IDENTIFIER nodes are not
        /// member accesses, so none is visited twice. Returns this node so calls can be chained.
        /// </summary>
        internal DaldaViaCommonTree ChangeSource(string targetSource)
        {
            var members = FindElements<AstMemberAccess>();
            foreach (var member in members)
            {
                BaseTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();
                // An IDENTIFIER token is taken to be the member source symbol; the first child of each
                // member access is replaced by it.
                var memberSymbol =
                    adaptor.Create(QueryLanguageParser.IDENTIFIER, targetSource) as DaldaViaCommonTree;
                adaptor.ReplaceChildren(member, 0, 0, memberSymbol);
            }

            return this;
        }

        /// <summary>
        /// Base nodes report false; subclasses override this to say when they can be evaluated.
        /// </summary>
        protected internal virtual bool IsEvaluatable()
        {
            return false;
        }

        /// <summary>
        /// Each child receives this node's permissions flag, culture, environment, model and
        /// visited-property stack before its own Validate runs. Children.Cast throws if any child
        /// is not a DaldaViaCommonTree. A node with no children ends the recursion and creates no
        /// stack.
        /// </summary>
        protected virtual void Validate(ModelElement modelElement)
        {
            if (Children != null)
            {
                // The stack is created only at the topmost node with children that has none yet,
                // and every child below gets that same instance.
                VisitedCalculatedProperties = VisitedCalculatedProperties ?? new Stack<CalculatedProperty>();
                foreach (var child in Children.Cast<DaldaViaCommonTree>())
                {
                    child.IgnorePermissions = IgnorePermissions;
                    child.CurrentCulture = CurrentCulture;
                    child.Environment = Environment;
                    child.Model = Model;
                    child.VisitedCalculatedProperties = VisitedCalculatedProperties;
                    child.Validate(modelElement);
                }
            }
        }

        /// <summary>
        /// Copies context down the same way as Validate, except that this pass hands down
        /// SkipEveryQuerySetEvaluation and does not hand down the visited-property stack.
        /// </summary>
        protected virtual void ValidateEnvironment(ModelElement modelElement)
        {
            if (Children != null && Children.Count > 0)
            {
                foreach (var child in Children.Cast<DaldaViaCommonTree>())
                {
                    child.IgnorePermissions = IgnorePermissions;
                    child.CurrentCulture = CurrentCulture;
                    child.Environment = Environment;
                    child.Model = Model;
                    child.SkipEveryQuerySetEvaluation = SkipEveryQuerySetEvaluation;
                    child.ValidateEnvironment(modelElement);
                }
            }
        }

        /// <summary>
        /// Only recurses into children; nodes that rewrite themselves override this.
        /// </summary>
        protected virtual void OptimizeTree(ModelElement modelElement)
        {
            if (Children != null && Children.Count > 0)
            {
                foreach (var child in Children.Cast<DaldaViaCommonTree>())
                {
                    child.OptimizeTree(modelElement);
                }
            }
        }

        /// <summary>
        /// Sets child.Parent first so that ancestor searches made from the child during validation
        /// reach parent's tree. The model element is the SourceEntity of parent itself when it is
        /// an AstSourceContext, otherwise of its nearest AstSourceContext ancestor. Parent must
        /// therefore be or lie under one. Context values are read from parent's stored properties.
        /// </summary>
        private static void ValidateAgainst(DaldaViaCommonTree parent, DaldaViaCommonTree child,
            bool attachPermanently, bool validateEnvironment)
        {
            child.Parent = parent;
            var sourceContext = parent is AstSourceContext
                ? (parent as AstSourceContext)
                : parent.FindAncestor<AstSourceContext>(parent);
            if (validateEnvironment)
            {
                child.ValidateEnvironment(sourceContext.SourceEntity, parent.Environment, parent.IgnorePermissions,
                    parent.SkipEveryQuerySetEvaluation, parent.Model);
            }
            else
            {
                child.Validate(sourceContext.SourceEntity, parent.IgnorePermissions, parent.Model);
            }

            // Without permanent attachment the Parent link is cleared again; otherwise the adaptor
            // adds child as a child of parent.
            if (!attachPermanently)
            {
                child.Parent = null;
            }
            else
            {
                BaseTreeAdaptor adaptor = new QueryLanguageTreeAdaptor();
                adaptor.AddChild(parent, child);
            }
        }

        /// <summary>
        /// Adds every T among the ancestors, nearest first. It stops at the first parent that is
        /// not a DaldaViaCommonTree, after adding that parent if it is a T.
        /// </summary>
        private static void FindAncestors<T>(DaldaViaCommonTree startElement, IList<T> foundElements)
            where T : class
        {
            var current = startElement;
            while (true)
            {
                if (current.Parent is T) foundElements.Add((T)current.Parent);
                var parent = current.Parent as DaldaViaCommonTree;
                if (parent == null) return;
                current = parent;
            }
        }

        /// <summary>
        /// Adds descendants only; the starting element is matched by the caller. Every child must
        /// be a DaldaViaCommonTree or the cast throws.
        /// </summary>
        private void FindElements<T>(DaldaViaCommonTree treeElement, List<T> elementsFound)
            where T : DaldaViaCommonTree
        {
            if (treeElement == null) return;
            var element = treeElement as T;
            if (treeElement.Children != null)
                foreach (ITree item in treeElement.Children)
                {
                    element = item as T;
                    if (element != null) elementsFound.Add(element);
                    FindElements((DaldaViaCommonTree)item, elementsFound);
                }
        }
    }
}
