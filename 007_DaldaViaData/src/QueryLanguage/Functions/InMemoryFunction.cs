/*
 * Base for query-language functions implemented by a Main instance method, which
 * InMemoryFunctionLinker selects by matching the call's argument CLR types. GetExpressionTree
 * turns a call into a method call on this instance. Its arguments are mapped from the call's
 * children and from the query's parameter values, found through the nearest ISourceContextProvider
 * ancestor. Validate checks only the parameters of the OnLoad-attributed method, and
 * ValidateMainMethod checks those of Main. The function's return type is that of the chosen Main
 * overload.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Antlr.Runtime;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Extensibility;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    /// <summary>
    /// The base class for functions using the transient interface.
    /// </summary>
    internal abstract class InMemoryFunction : DataContextFunction
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="DaldaVia.Data.QueryLanguage.Functions.InMemoryFunction"/> class.
		/// </summary>
		internal InMemoryFunction()
			: base()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DaldaVia.Data.QueryLanguage.Functions.InMemoryFunction"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		internal InMemoryFunction(Data.DataContext context)
			: base(context)
        {
        }

        #region abstract concretization

        #region Main method

        /// <summary>
        /// Delegates to the linker's overload search on the function type named by child 0.
        /// </summary>
        internal bool HasMainMethod(AstFunction function)
        {
            if (InMemoryFunctionLinker.FindOverloadOfMainMethod(function) != null)
            {
                return true;
            }

            return false;
        }

        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {
            var mainMethod = InMemoryFunctionLinker.FindOverloadOfMainMethod(function);
            if (mainMethod == null)
            {
                throw new System.InvalidOperationException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Cannot find main method on the function '{0}'. Consider to override 'GetExpressionTree' for the function.",
                        this.GetType().Name));
            }

            // The nearest ancestor providing a source context supplies the values for parameter
            // references among the arguments.
            var source = function.FindAncestor<ISourceContextProvider>(function).SourceContext;

            // Parameters, literals and null literals become constants; any other argument is
            // translated into its own subexpression.
            var parameters = InMemoryFunctionLinker.MapMethodParameters(function, param, this.EnvironmentParameter, this.ExpressionParameters, this.IgnorePermissions, modelEntity, mainMethod, source);

            // Main is an instance method, so the call targets this object as a constant;
            // Expression.Call requires this instance's type to fit Main's declaring type.
            return Expression.Call(Expression.Constant(this), mainMethod, parameters);
        }

        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            var source = function.FindAncestor<ISourceContextProvider>(function).SourceContext;

            var onLoadMethodInfo = InMemoryFunctionLinker.FindOverloadOfOnLoadMethod(function);
            // onLoadMethodInfo = null when no onLoadAttribute or when no correspondence found
            if (onLoadMethodInfo != null)
            {
                // OnLoad parameters are generic wrappers, so each argument's type is compared with
                // the wrapper's single generic argument.
                return InMemoryFunctionLinker.ValidateParams(function, modelElement, onLoadMethodInfo, (paramInfo) => paramInfo.ParameterType.GetGenericArguments().Single());
            }
            else
            {
                // A function without an OnLoad method has nothing to check here.
                return true;
            }
        }

        protected internal virtual bool ValidateMainMethod(AstFunction function, ModelElement modelElement)
        {
            var source = function.FindAncestor<ISourceContextProvider>(function).SourceContext;
            var mainMethod = InMemoryFunctionLinker.FindOverloadOfMainMethod(function);

            // Main's parameters are compared directly with the argument types.
            return InMemoryFunctionLinker.ValidateParams(function, modelElement, mainMethod, (paramInfo) => paramInfo.ParameterType);
        }

        #endregion

        protected internal override Type GetClrReturnType(params object[] args)
        {
            // args[0] is expected to be the AstFunction; the result type follows the overload
            // chosen for its arguments.
            return InMemoryFunctionLinker.FindOverloadOfMainMethod(args[0] as AstFunction).ReturnType;
        }

        #endregion
    }
}
