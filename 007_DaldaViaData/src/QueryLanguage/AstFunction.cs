/*
 * Models a function call node in the query AST. The text of its first child names the function,
 * which DynamicTypeProvider resolves to a type that is built by reflection. The resulting
 * AbstractFunction, cached in Payload once validation has run, supplies the return type and
 * evaluability and does the optimizing and checking. The constructor used depends on the
 * function's base class: in-memory functions are shared per source context, data-context functions
 * receive the parent DataContext, and the rest use parameterless constructors. ValidateEnvironment
 * can swap in an optimized tree, validate an in-memory function inside a synthetic "Current"
 * source context, or build an alternate representation for self-substituting functions.
 */
using System;
using System.Globalization;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using DaldaVia.Common;
using DaldaVia.Data.QueryLanguage.Functions;
using System.Reflection;
using DaldaVia.Data.Extensibility;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
    /// <summary>
    /// Represents an ordinary function in an AST graph.
    /// </summary>
    [Serializable]
    internal class AstFunction : DaldaViaCommonTree
    {
        public AstFunction()
        {

        }

        public AstFunction(IToken token)
            : base(token)
        {

        }

        /// <summary>
        /// Gets and sets the payload, which if specified contains a 
        /// function object.
        /// </summary>
        public AbstractFunction Payload { get; set; }

        /// <summary>
        /// Set only by ValidateEnvironment for self-substituting functions: it holds the tree
        /// returned by Substitute, parented to this node's parent.
        /// </summary>
        public DaldaViaCommonTree AlternateRepresentation { get; private set; }

        public bool HasAlternateRepresentation
        {
            get
            {
                return this.AlternateRepresentation != null;
            }
        }

        public override Type GetClrType()
        {
            // When Payload is not yet set, a fresh instance is built on every call and is not
            // stored.
            return (this.Payload ?? this.GetFunctionInstance()).GetClrReturnType(this);
        }   

        internal AbstractFunction GetFunctionInstance()
        {
            // The first child's text is the key for the type lookup, so this node must already
            // have its children attached.
            var functionName = this.Children[0].Text;
            var ft = DynamicTypeProvider.GetFunctionType(functionName);
            return this.GetOrCreateFunctionInstance(functionName, ft);
        }

        internal AbstractFunction GetOrCreateFunctionInstance(string functionName, Type functionType)
        {
            if (typeof(InMemoryFunction).IsAssignableFrom(functionType))
            {
                // InMemoryFunctions is keyed by function name, so repeated calls to the same
                // in-memory function under one source context share one instance.
                var sourceContext = this.FindAncestor<ISourceContextProvider>(this).SourceContext;

                // singleton instance of in-memory function per query
                InMemoryFunction inMemory = null;
                if (sourceContext.InMemoryFunctions.TryGetValue(functionName, out inMemory))
                {
                    return inMemory;
                }

                // Needs a non-public instance constructor taking a DataContext. If there is none,
                // ctor is null and the Invoke below fails; Validate turns failures from
                // GetFunctionInstance into MissingFunctionException.
                var ctor = functionType.GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                    new Type[] { typeof(DataContext) },
                    null);

                // Environment may still be null (for example during Validate), and then the
                // function is built with a null DataContext.
                var dataContext = this.Environment != null ?
                    this.Environment.ParentContext as DataContext : null;
                
                inMemory = (InMemoryFunction)ctor.Invoke(new object[] { dataContext });

                // An instance is cached only when a DataContext was available. One built without a
                // context is never reused, so a later call with an environment builds and caches a
                // new one. The TryGetValue above keeps Add from meeting a duplicate key.
                if (dataContext != null)
                {
                    sourceContext.InMemoryFunctions.Add(functionName, inMemory);
                }
                
                return inMemory;
            }
            else if (typeof(DataContextFunction).IsAssignableFrom(functionType))
            {
                var ctor = functionType.GetConstructor(
                    BindingFlags.NonPublic | BindingFlags.Instance,
                    null,
                    new Type[] { typeof(DataContext) },
                    null);

                var dataContext = this.Environment != null ?
                    this.Environment.ParentContext as DataContext : null;
                // Data-context functions are built anew on each call and are not cached.
                return (DataContextFunction)ctor.Invoke(new object[] { dataContext });
            }
            else if (typeof(TransientFunction).IsAssignableFrom(functionType))
            {
                // Type.GetConstructor(Type[]) finds public constructors only, so transient
                // functions need a public parameterless one.
                var ctor = functionType.GetConstructor(System.Type.EmptyTypes);
                return (AbstractFunction)ctor.Invoke(new object[] { });
            }
            else
            {
                // Any other function type needs a non-public parameterless constructor.
                var ctor = functionType.GetConstructor(
                  BindingFlags.NonPublic | BindingFlags.Instance,
                  null,
                  System.Type.EmptyTypes,
                  null);
                return (AbstractFunction)ctor.Invoke(new object[] { });
            }
        }

        /// <summary>
        /// Asks the function whether this particular call can be evaluated, using a temporary
        /// instance if Payload has not been assigned yet.
        /// </summary>
        protected internal override bool IsEvaluatable()
        {
            var func = this.Payload;
            if (this.Payload == null)
            {
                func = this.GetFunctionInstance();
            }

            return func.IsEvaluatable(this);
        }

        /// <summary>
        /// Delegates all optimization logic to the corresponding 
        /// <see cref="AbstractFunction"/> implementation.
        /// </summary>
        /// <param name="modelElement"></param>
        protected override void OptimizeTree(ModelElement modelElement)
        {
            // Children are optimized first, before this node asks its own function to optimize.
            base.OptimizeTree(modelElement);

            // only optimize top level functions
            if (DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(this) != null)
            {
                // Works on a newly built instance rather than Payload, so state set during
                // optimization does not reach Payload.
                var func = this.GetFunctionInstance();
                func.Optimize(this, modelElement, this.Environment);
            }
        }

        /// <summary>
        /// Data-context functions return early without setting Payload. In-memory ones get base
        /// validation only under a where clause or in an anonymous source context,
        /// self-substituting ones always get it, and the rest are skipped. Their Payload is filled
        /// in later by ValidateEnvironment.
        /// </summary>
        protected override void Validate(ModelElement modelElement)
        {
            var functionName = this.Children[0].Text;

            Type t = null;
            // Names missing from FunctionTypes fall through to the general path, where the failed
            // lookup becomes a MissingFunctionException.
            if (DynamicTypeProvider.FunctionTypes.TryGetValue(functionName, out t) &&
                typeof(DataContextFunction).IsAssignableFrom(t))
            {
                if (typeof(InMemoryFunction).IsAssignableFrom(t))
                {                
                    var where = this.FindAncestor<AstWhere>(this);
                    var sourceContext = this.FindAncestor<ISourceContextProvider>(this).SourceContext;
                    // only validate if there is a where clause to align the function with
                    // or if the function lives in an anonymous source context
                    if (where != null || sourceContext.IsAnonymous)
                    {
                        base.Validate(modelElement);
                    }
                }
                else if (typeof(SelfSubstitutingFunction).IsAssignableFrom(t))
                {
                    base.Validate(modelElement);
                }

                return;
            }

            // Children are validated before this function's own arguments are checked.
            base.Validate(modelElement);

            object funcInstance = null;
            if (this.Payload == null)
            {
                try
                {
                    funcInstance = this.GetFunctionInstance();
                }
                catch (Exception ex)
                {
                    var msg = string.Format(
                        CultureInfo.InvariantCulture,
                        "The implementation of {0} was not found",
                        functionName);

                    Logger.Write(LogLevel.Error, msg);
                    throw new MissingFunctionException(msg, ex);
                }

                this.Payload = funcInstance as AbstractFunction;
                if (this.Payload == null)
                {
                    var msg = string.Format(
                            CultureInfo.InvariantCulture,
                            "The implementation of {0} was not found",
                            this.Children[0].ToString());
                    Logger.Write(LogLevel.Error, msg);
                    throw new MissingFunctionException(msg);
                }
            }

            // Passes the node's permission mode to the function before validating, so
            // function-level checks honour it.
            this.Payload.IgnorePermissions = this.IgnorePermissions;
            this.CallValidateOfAbstractFunction(modelElement, this.Payload);
        }

        /// <summary>
        /// Ensures Payload exists, validates the children, and then tries optimization. If the
        /// function is evaluatable and produces an optimized tree, only that tree is validated and
        /// the other branches are skipped.
        /// </summary>
        protected override void ValidateEnvironment(ModelElement modelElement)
        {
            if (this.Payload == null)
            {
                this.Payload = this.GetFunctionInstance();
            }

            base.ValidateEnvironment(modelElement);

            if (this.IsEvaluatable())
            {
                this.Payload.Optimize(this, modelElement, this.Environment);
                if (this.IsOptimized)
                {
                    this.OptimizedTree.ValidateEnvironment(modelElement, this.Environment, this.IgnorePermissions, this.SkipEveryQuerySetEvaluation);

                    return;
                }
            }

            var sourceContext = this.FindAncestor<ISourceContextProvider>(this).SourceContext;

            var functionName = this.Children[0].Text;

            if (DynamicTypeProvider.
                    GetFunctions<InMemoryFunction>().
                    Any(f => f.Key == functionName) &&
                sourceContext.IsAnonymous)
            {
                // in memory functions are implicitly wrapped in an anonymous
                // source context. we need to validate the function here though
                // because otherwise we would not discover @Current, as we
                // need some kind of validation context

                var syntheticFunction = DaldaViaCommonTree.DeepClone(this) as AstFunction;
                // Payload is assigned explicitly so that the synthetic clone runs with the same
                // function instance as this node.
                syntheticFunction.Payload = this.Payload;

                // Wraps the clone in a source context aliased "Current" over the model entity, so
                // @Current can be resolved against that entity.
                var newSc = new AstSourceContext();
                newSc.Alias = "Current";
                newSc.SourceEntity = modelElement as ModelEntity;
                new QueryLanguageTreeAdaptor().AddChild(newSc, syntheticFunction);
                newSc.IsAnonymous = true;

                // With IsAnonymous true, the clone's Validate reaches the in-memory branch and
                // runs base validation.
                newSc.Validate(newSc.SourceEntity, this.IgnorePermissions);

                // Reset to false before ValidateEnvironment so the clone does not meet this
                // anonymous branch's condition again and recurse.
                newSc.IsAnonymous = false;
                newSc.ValidateEnvironment(newSc.SourceEntity, this.Environment, this.IgnorePermissions, this.SkipEveryQuerySetEvaluation);

                var ce = ExpressionCompiler.CompileExpression<object>(
                    syntheticFunction,
                    modelElement as ModelEntity,
                    this.Environment,
                    newSc);

                // Each in-memory function node in the compiled tree has its OnLoad method run, and
                // then its payload is adopted and validated. If several match, the last one
                // becomes Payload.
                var afunctions = ce.Ast.FindElements<AstFunction>();
                foreach (var afunction in afunctions)
                {
                    if (typeof(InMemoryFunction).IsAssignableFrom(afunction.Payload.GetType()))
                    {
                        InMemoryFunctionLinker.
                            CallOnLoadMethod(afunction.Payload.GetType(), afunction);

                        this.Payload = afunction.Payload;
                        this.CallValidateOfAbstractFunction(modelElement, this.Payload);
                    }
                }
            }
            else if ((from f in DynamicTypeProvider.GetFunctions<SelfSubstitutingFunction>()
                      where typeof(SelfSubstitutingFunction).IsAssignableFrom(f.Value)
                      select f.Key).Contains(
                              this.Children[0].Text))
            {
                // Self-substituting functions are validated, replaced by the tree from Substitute,
                // and that tree is then validated in the same environment and permission mode.
                this.CallValidateOfAbstractFunction(modelElement, this.Payload);

                this.AlternateRepresentation =
                    (this.Payload as SelfSubstitutingFunction).Substitute(this);
                new QueryLanguageTreeAdaptor().
                    SetParent(this.AlternateRepresentation, this.Parent);
                this.AlternateRepresentation.ValidateEnvironment(
                    modelElement,
                    this.Environment,
                    this.IgnorePermissions,
                    this.SkipEveryQuerySetEvaluation);
            }
        }

        /// <summary>
        /// Inside a where clause an in-memory function is checked through ValidateMainMethod; every
        /// other case uses AbstractFunction.Validate. A false result raises a SemanticException
        /// naming the function node.
        /// </summary>
        private void CallValidateOfAbstractFunction(
            ModelElement modelElement,
            object funcInstance)
        {
            var inMemoryFunction = funcInstance as InMemoryFunction;
            if (inMemoryFunction != null &&
                this.FindAncestor<AstWhere>(this) != null)
            {
                if (!inMemoryFunction.ValidateMainMethod(this, modelElement))
                {
                    throw new SemanticException(string.Format(
                        CultureInfo.InvariantCulture,
                        "The function specified is not valid: {0}",
                        this.Children[0].ToString()));
                }
            }
            else
            {
                if (!(funcInstance as AbstractFunction).Validate(this, modelElement))
                {
                    throw new SemanticException(string.Format(
                        CultureInfo.InvariantCulture,
                        "The function specified is not valid: {0}",
                        this.Children[0].ToString()));
                }
            }
        }
    }
}
