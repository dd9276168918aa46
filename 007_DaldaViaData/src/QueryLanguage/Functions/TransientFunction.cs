/*
 * Base for functions whose in-memory form is a method located through InMemoryFunctionLinker, not
 * through a hand-built tree. GetExpressionTree, Validate and GetClrReturnType each look the method
 * up again from the function node. The method's parameters are checked against the arguments and
 * mapped into the expressions of the call, and its return type becomes the function's type.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
    using System;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Reflection;
    using DaldaVia.Common;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// AbstractFunction wich redirect to a method in this class
    /// </summary>
    internal abstract class TransientFunction : AbstractFunction
    {       
        /// <summary>
        /// Initializes a new instance of the <see cref="TransientFunction"/> class.
        /// </summary>
        internal TransientFunction()
        {
        }

        /// <inheritdoc />
        internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
        {  
            // If no method is found, the call cannot be built. A subclass then has to override
            // this method, as the message says.
            MethodInfo mi = InMemoryFunctionLinker.FindTransientMethod(function);
            if (mi == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Cannot find main method on the function '{0}'. Consider to override 'GetExpressionTree' for the function.", GetType().Name));
            }

            // The source context comes from the nearest ancestor that is an ISourceContextProvider
            // and is handed to the parameter mapper.
            AstSourceContext sourceContext = function.FindAncestor<ISourceContextProvider>(function).SourceContext;
            Expression[] parameters = InMemoryFunctionLinker.MapMethodParameters(function, param, EnvironmentParameter, ExpressionParameters, IgnorePermissions, modelEntity, mi, sourceContext);
            // The instance is null, so the located method has to be static.
            return Expression.Call(null, mi, parameters);
        }

        /// <inheritdoc />
        protected internal override bool Validate(AstFunction function, ModelElement modelElement)
        {
            AstSourceContext sourceContext = function.FindAncestor<ISourceContextProvider>(function).SourceContext;
            MethodInfo mi = InMemoryFunctionLinker.FindTransientMethod(function);
            // When no method is found, Validate accepts the call, and GetExpressionTree then
            // throws InvalidOperationException.
            if (mi != null)
            {
                return InMemoryFunctionLinker.ValidateParams(function, modelElement, mi, (paramInfo) => paramInfo.ParameterType);
            }

            return true;
        }

        /// <inheritdoc />
        protected internal override Type GetClrReturnType(params object[] args)
        {
            // args[0] is expected to be the AstFunction node. The return type comes from the
            // located method, so that method has to exist when this is called.
            return InMemoryFunctionLinker.FindTransientMethod(args[0] as AstFunction).ReturnType;
        }
    }
}
