/*
 * Translates parsed query-language function calls into LINQ expression trees. Each function class
 * reads the argument subtrees of an AstFunction and converts them with
 * ExpressionTreeTranslator.ConvertToExpressionTree, passing the base class's EnvironmentParameter,
 * IgnorePermissions and ExpressionParameters. It then wraps the results in member reads, method
 * calls or conditionals over DateTime and string. Validate checks argument count and types on the
 * parsed tree, and GetClrReturnType reports the type the function declares. Iif also rewrites its
 * own tree beforehand, replacing constant parts with literal or parameter tokens and registering
 * new parameters with enclosing source contexts. MissingFunctionException is the exception type
 * for a function that does not exist.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;

using DaldaVia.Data.DataModel;
using System.Globalization;
using Antlr.Runtime.Tree;

namespace DaldaVia.Data.QueryLanguage.Functions
{
    #region Date & Time

        #region File: Year.cs
        /// <summary>
        /// Reads the year of its single argument, found at child 1.
        /// </summary>
        internal class Year : AbstractFunction
        {
            internal Year()
                : base()
            {
            }

            internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
            {
                Expression dateExpression;
                var type = typeof(int);
                // The initial type value is overwritten by the out parameter; the translated
                // argument is converted to DateTime before its int Year property is read.
                dateExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[1], param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);

                PropertyInfo pi = typeof(DateTime).GetProperty("Year", typeof(int));

                MemberExpression me = Expression.Property(Expression.Convert(dateExpression, typeof(DateTime)), pi);
                return me;
            }

            protected internal override bool Validate(AstFunction function, ModelElement modelElement)
            {
                // Accepts any function node; neither argument count nor argument type is checked.
                return true;
            }

            /// <summary>
            /// Returns the CLR type that the expression of the function would have, if it were to be evaluated.
            /// </summary>
            /// <param name="args">function element, modelEntity</param>
            /// <returns></returns>
            protected internal override Type GetClrReturnType(params object[] args)
            {
                return typeof(decimal?);
            }
        }
        #endregion File: Year.cs

    #endregion Date & Time

    #region String | Template

        #region File: Replace.cs
        /// <summary>
        /// Replaces every occurrence of one string with another in a source string, yielding null
        /// when the source is null.
        /// </summary>
        internal class Replace : AbstractFunction
        {
            internal Replace()
                : base()
            {
            }

            internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
            {
                Type clrType = null;
                Expression sourceExpression = null;
                Expression oldExpression = null;
                Expression newExpression = null;

                // The old and new strings are translated before the source; the clrType each call
                // returns is discarded, since clrType is reset and then overwritten by the source
                // translation.
                oldExpression = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[2] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out clrType, IgnorePermissions, ExpressionParameters);
                newExpression = ExpressionTreeTranslator.ConvertToExpressionTree(function.Children[3] as DaldaViaCommonTree, param, EnvironmentParameter, modelEntity, out clrType, IgnorePermissions, ExpressionParameters);

                clrType = typeof(string);

                sourceExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[1], param, EnvironmentParameter, modelEntity, out clrType, IgnorePermissions, ExpressionParameters);

                MethodInfo replaceInfo = typeof(System.String).GetMethod("Replace", new Type[] { typeof(string), typeof(string) });
                // The old and new expressions are passed unconverted to String.Replace(string,
                // string), so they must already be typed string, which Validate demands.
                MethodCallExpression replaceExpression = Expression.Call(Expression.Convert(sourceExpression, typeof(string)), replaceInfo, oldExpression, newExpression);
                // The null test guards the call: source a-b with old - and new + gives a+b, while
                // a null source gives null without calling Replace.
                Expression resultCheckExpression = Expression.Condition(Expression.NotEqual(sourceExpression, Expression.Constant(null)), Expression.Convert(replaceExpression, typeof(string)), Expression.Convert(Expression.Constant(null), typeof(string)));
                return resultCheckExpression;
            }

            protected internal override bool Validate(AstFunction function, ModelElement modelElement)
            {
                // Exactly four children: indices 1, 2 and 3 are read as source, old and new, and
                // child 0 is not read as an argument.
                if (function.Children.Count != 4)
                    return false;
                if (((DaldaViaCommonTree)function.Children[1]).GetClrType() != typeof(string) ||
                    ((DaldaViaCommonTree)function.Children[2]).GetClrType() != typeof(string) ||
                    ((DaldaViaCommonTree)function.Children[3]).GetClrType() != typeof(string))
                    return false;
                return true;
            }

            /// <summary>
            /// Returns the CLR type that the expression of the function would have, if it were to be evaluated.
            /// </summary>
            /// <param name="args">function element, modelEntity</param>
            /// <returns></returns>
            protected internal override Type GetClrReturnType(params object[] args)
            {
                return typeof(string);
            }
        }
        #endregion File: Replace.cs

    #endregion String

    #region Miscellaneous

        #region File: Iif.cs

        /// <summary>
        /// Conditional function: child 1 is the condition, child 2 the true result and child 3 the
        /// false result.
        /// </summary>
        internal class Iif : AbstractFunction
        {
            internal Iif()
                : base()
            {
            }

            internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
            {
                ITree booleanExpression = function.Children[1];
                ITree trueResult = function.Children[2];
                ITree falseResult = function.Children[3];

                // The result type comes from GetClrReturnType, not from the out types of the three
                // translations, which are ignored.
                Type functionType = GetClrReturnType(function, modelEntity);

                Type type = functionType;
                Expression check = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)booleanExpression, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);
                Expression leftExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)trueResult, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);
                Expression rightExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)falseResult, param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);

                if (functionType != null)
                {
                    // A reference type or Nullable type is used as is, a value type such as
                    // decimal becomes decimal?, so both branches can carry null.
                    if ((functionType.IsGenericType && functionType.GetGenericTypeDefinition().Equals(typeof(Nullable<>))) || !functionType.IsValueType)
                        type = functionType;
                    else
                        type = (typeof(Nullable<>)).MakeGenericType(functionType);
                }
                else
                    type = functionType;

                // The condition is converted to bool and both branches to the one result type,
                // because Expression.Condition needs matching branch types.
                return Expression.Condition(Expression.Convert(check, typeof(bool)), Expression.Convert(leftExpression, type), Expression.Convert(rightExpression, type));
            }

            protected internal override bool Validate(AstFunction function, ModelElement modelElement)
            {
                if (function.Children.Count != 4)
                    return false;

                Type trueType = ((DaldaViaCommonTree)function.Children[1]).GetClrType();
                Type leftResultType = ((DaldaViaCommonTree)function.Children[2]).GetClrType();
                Type rightResultType = ((DaldaViaCommonTree)function.Children[3]).GetClrType();

                // The condition must be bool or bool?.
                if (trueType != typeof(bool?) && trueType != typeof(bool))
                    return false;
                // Two different non-nullable branch types, such as decimal and string, have no
                // common result type.
                if (leftResultType != rightResultType && leftResultType != null && rightResultType != null && !leftResultType.IsNullableType() && !rightResultType.IsNullableType())
                    return false;
                // A Nullable branch may pair with its own underlying type, so decimal? with
                // decimal passes while decimal? with string fails; a branch whose type is null is
                // accepted with any other.
                if (leftResultType != rightResultType && leftResultType.IsNullableType() && leftResultType.GetGenericArguments()[0] != rightResultType && rightResultType != null)
                    return false;
                if (leftResultType != rightResultType && rightResultType.IsNullableType() && rightResultType.GetGenericArguments()[0] != leftResultType && leftResultType != null)
                    return false;

                return true;
            }

            #region Optimizations

            /// <summary>
            /// Rewrites the node before translation by evaluating constant parts; nothing happens
            /// unless the node has at least one ancestor that provides a source context.
            /// </summary>
            protected internal override void Optimize(AstFunction function, ModelElement modelElement, DaldaVia.Data.Environment environment)
            {
                IList<ISourceContextProvider> scps = DaldaViaCommonTree.FindAncestors<ISourceContextProvider>(function);
                if (scps != null && scps.Count > 0)
                {
                    // Parameters of all enclosing source contexts are combined so that evaluation
                    // can resolve parameter references.
                    IEnumerable<QueryParameter> parameters = scps.SelectMany(scp => scp.SourceContext.Parameters);

                    DaldaViaCommonTree booleanExpression = function.Children[1] as DaldaViaCommonTree;
                    DaldaViaCommonTree leftExpression = function.Children[2] as DaldaViaCommonTree;
                    DaldaViaCommonTree rightExpression = function.Children[3] as DaldaViaCommonTree;

                    if (booleanExpression.IsEvaluatable())
                    { // if boolean expr is static
                        // When the condition and both branches are constant, the whole function is
                        // evaluated once and replaced by a single token.
                        if (function.IsEvaluatable()) //if whole function is static
                        {
                            this.SetOptimizedTree(function, function, modelElement, environment, parameters, scps);
                            return;
                        }
                        // The evaluated condition is read as bool?; null or any non-boolean result
                        // counts as false and selects the false branch.
                        bool result = (ExpressionCompiler.EvaluateExpression(booleanExpression, modelElement, false, parameters, null, environment) as bool?) == true;
                        if (result == true)
                        {
                            // A constant branch that is not already a literal is evaluated and
                            // replaced by a token; a literal or non-constant branch is kept
                            // through its own OptimizedTree.
                            if (leftExpression.IsEvaluatable() && leftExpression.GetType() != typeof(AstLiteral))
                            {
                                object value = ExpressionCompiler.EvaluateExpression(leftExpression, modelElement, false, parameters, null, environment);

                                // The value becomes a literal or a parameter token; a parameter
                                // token is added to every enclosing source context so the query
                                // has a value for its name.
                                DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                                function.OptimizedTree = token;
                                token.Parent = function;
                                if (token is AstParameter)
                                    scps.ToList().ForEach(scp => { scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)); });
                            }
                            else
                            {
                                function.OptimizedTree = leftExpression.OptimizedTree;
                            }
                        }
                        if (result == false)
                        {
                            if (rightExpression.IsEvaluatable() && rightExpression.GetType() != typeof(AstLiteral))
                            {
                                object value = ExpressionCompiler.EvaluateExpression(rightExpression, modelElement, false, parameters, null, environment);

                                DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                                function.OptimizedTree = token;
                                token.Parent = function;
                                if (token is AstParameter)
                                    scps.ToList().ForEach(scp => { scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)); });
                            }
                            else
                            {
                                function.OptimizedTree = rightExpression.OptimizedTree;
                            }
                        }
                    }
                    else //if boolean expr is NOT static
                    {
                        // With a data-dependent condition the conditional stays, but each constant
                        // non-literal branch is evaluated and swapped in place at its child index.
                        if (leftExpression.IsEvaluatable() && leftExpression.GetType() != typeof(AstLiteral))
                        {
                            object value = ExpressionCompiler.EvaluateExpression(leftExpression, modelElement, false, parameters, null, environment);

                            DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                            function.ReplaceChildren(2, 2, token);
                            token.Parent = function;
                            if (token is AstParameter)
                                scps.ToList().ForEach(scp => { scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)); });
                        }

                        if (rightExpression.IsEvaluatable() && rightExpression.GetType() != typeof(AstLiteral))
                        {
                            object value = ExpressionCompiler.EvaluateExpression(rightExpression, modelElement, false, parameters, null, environment);

                            DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                            function.ReplaceChildren(3, 3, token);
                            token.Parent = function;
                            if (token is AstParameter)
                                scps.ToList().ForEach(scp => { scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)); });
                        }
                    }
                }
            }

            protected internal override bool IsEvaluatable(params object[] args)
            {
                AstFunction function = args[0] as AstFunction;
                // Constant only when all three children are constant and a result type can be
                // resolved.
                return (function.Children[1] as DaldaViaCommonTree).IsEvaluatable() && (function.Children[2] as DaldaViaCommonTree).IsEvaluatable() && (function.Children[3] as DaldaViaCommonTree).IsEvaluatable() && function.GetClrType() != null;
            }

            #endregion Optimizations

            /// <summary>
            /// Returns the CLR type that the expression of the function would have, if it were to be evaluated.
            /// </summary>
            /// <param name="args">function element, modelEntity</param>
            /// <returns></returns>
            protected internal override Type GetClrReturnType(params object[] args)
            {
                // Examples: decimal and decimal give decimal?, string and string give string,
                // decimal? and decimal give decimal?, a null type with int gives int?, and two
                // null types give null.
                Type leftResultType = ((DaldaViaCommonTree)((AstFunction)args[0]).Children[2]).GetClrType();
                Type rightResultType = ((DaldaViaCommonTree)((AstFunction)args[0]).Children[3]).GetClrType();

                if (leftResultType == null && rightResultType == null)
                    return null;

                if (leftResultType == rightResultType)
                {
                    if (!leftResultType.IsValueType || leftResultType.IsNullableType())
                        return leftResultType;
                    else
                        return typeof(Nullable<>).MakeGenericType(leftResultType);
                }
                else if (leftResultType == null)
                {
                    if (!rightResultType.IsValueType || rightResultType.IsNullableType())
                        return rightResultType;
                    else
                        return typeof(Nullable<>).MakeGenericType(rightResultType);
                }
                else if (rightResultType == null)
                {
                    if (!leftResultType.IsValueType || leftResultType.IsNullableType())
                        return leftResultType;
                    else
                        return typeof(Nullable<>).MakeGenericType(leftResultType);
                }
                else
                {
                    if (leftResultType.IsNullableType() && leftResultType.GetGenericArguments()[0] == rightResultType)
                        return leftResultType;
                    if (rightResultType.IsNullableType() && rightResultType.GetGenericArguments()[0] == leftResultType)
                        return rightResultType;

                    // Two known branch types with no Nullable relation, such as decimal and
                    // string, have no common type.
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The result types of the iif expression are not equal. true-case: {0} false-case: {1}", leftResultType.ToString(), rightResultType.ToString()));
                }
            }

            /// <summary>
            /// Replaces the function with the evaluated value of expression when it is constant and
            /// not a literal, registering parameter tokens as Optimize does; otherwise expression
            /// itself becomes the optimized tree.
            /// </summary>
            private void SetOptimizedTree(AstFunction function, DaldaViaCommonTree expression, ModelElement modelElement, DaldaVia.Data.Environment environment, IEnumerable<QueryParameter> parameters, IEnumerable<ISourceContextProvider> sourceContextProviderList)
            {
                if (expression.IsEvaluatable() && expression.GetType() != typeof(AstLiteral))
                {
                    object value = ExpressionCompiler.EvaluateExpression(expression, modelElement, false, parameters, null, environment);

                    DaldaViaCommonTree token = AstLiteral.CreateTokenFromClrValueAsParam(value, true);
                    function.OptimizedTree = token;
                    token.Parent = function;
                    if (token is AstParameter)
                        sourceContextProviderList.ToList().ForEach(scp => { scp.SourceContext.AddParameter(QueryParameter.CreateInternal(token.Text, value)); });
                }
                else
                {
                    function.OptimizedTree = expression;
                }
            }
        }
        #endregion File: Iif.cs

        #region File: Len.cs
        /// <summary>
        /// Yields the length of its single string argument at child 1.
        /// </summary>
        internal class Len : AbstractFunction
        {
            internal Len()
                : base()
            {
            }

            internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
            {
                Expression resultCheckFromValueExpression;

                Expression stringValueExpression;
                var type = typeof(int?);
                stringValueExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[1], param, EnvironmentParameter, modelEntity, out type, IgnorePermissions, ExpressionParameters);

                PropertyInfo pi = typeof(string).GetProperty("Length", typeof(int));

                // The argument is converted to string before Length is read.
                MemberExpression me = Expression.Property(Expression.Convert(stringValueExpression, typeof(string)), pi);

                // The null test keeps Length from being read on null: abc gives 3 as int?, and a
                // null argument gives null.
                resultCheckFromValueExpression = Expression.Condition(Expression.NotEqual(stringValueExpression, Expression.Constant(null)), Expression.Convert(me, typeof(int?)), Expression.Convert(Expression.Constant(null), typeof(int?)));

                return resultCheckFromValueExpression;
            }

            protected internal override bool Validate(AstFunction function, ModelElement modelElement)
            {
                // Accepts any function node; neither argument count nor argument type is checked.
                return true;
            }

            /// <summary>
            /// Returns the CLR type that the expression of the function would have, if it were to be evaluated.
            /// </summary>
            /// <param name="args">function element, modelEntity</param>
            /// <returns></returns>
            protected internal override Type GetClrReturnType(params object[] args)
            {
                return typeof(decimal?);
            }
        }
        #endregion File: Len.cs

        #region File: MissingFunctionException.cs
        /// <summary>
        /// The exception that is thrown when a passed function does not exist.
        /// </summary>
        [Serializable]
        public class MissingFunctionException : Exception, System.Runtime.Serialization.ISerializable
        {
            #region Constructors/Destructor

            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFunctionException"/> class.
            /// </summary>
            public MissingFunctionException()
                : this(string.Empty, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFunctionException"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            public MissingFunctionException(string message)
                : this(message, null)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFunctionException"/> class.
            /// </summary>
            /// <param name="message">The message.</param>
            /// <param name="innerException">The inner exception.</param>
            public MissingFunctionException(string message, Exception innerException)
                : base(message, innerException)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="MissingFunctionException"/> class.
            /// </summary>
            /// <param name="info">The info.</param>
            /// <param name="context">The context.</param>
            protected MissingFunctionException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
                : base(info, context)
            {
            }
            #endregion

            #region Serialization

            /// <summary>
            /// When overridden in a derived class, implements the <see cref="T:System.Runtime.Serialization.ISerializable"/> interface and populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
            /// </summary>
            /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
            /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
            /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
            [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
            public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            {
                // The class declares no fields, so serialization consists only of the base
                // exception's data.
                base.GetObjectData(info, context);
            }
            #endregion
        }

        #endregion File: MissingFunctionException.cs

        #region File: Substring.cs
        /// <summary>
        /// Cuts a substring from a 1-based start position and a length by calling GetSubstring at
        /// run time.
        /// </summary>
        internal class Substring : AbstractFunction
        {
            internal Substring()
                : base()
            {
            }

            internal override Expression GetExpressionTree(AstFunction function, ParameterExpression param, ModelEntityBase modelEntity)
            {
                Type clrType = typeof(string);
                Expression startIndexExpression = null;
                Expression lengthExpression = null;
                Expression sourceExpression = null;

                // Start and length are translated before the source; the clrType values these
                // calls return are not used.
                startIndexExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[2], param, EnvironmentParameter, modelEntity, out clrType, IgnorePermissions, ExpressionParameters);
                lengthExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[3], param, EnvironmentParameter, modelEntity, out clrType, IgnorePermissions, ExpressionParameters);
                sourceExpression = ExpressionTreeTranslator.ConvertToExpressionTree((DaldaViaCommonTree)function.Children[1], param, EnvironmentParameter, modelEntity, out clrType, IgnorePermissions, ExpressionParameters);

                // GetSubstring is found by name as a private static method, so renaming it or
                // changing its binding breaks this lookup.
                MethodInfo customSubstringInfo = typeof(Substring).GetMethod("GetSubstring", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                // Start and length are boxed to object so any numeric or nullable type fits
                // GetSubstring's parameters; their null check happens at run time, while the
                // source is passed as is and must be typed string.
                return Expression.Call(null, customSubstringInfo, sourceExpression, Expression.Convert(startIndexExpression, typeof(object)), Expression.Convert(lengthExpression, typeof(object)));
            }

            protected internal override bool Validate(AstFunction function, ModelElement modelElement)
            {
                if (function.Children.Count != 4)
                    return false;

                return true;
            }

            /// <summary>
            /// Returns the CLR type that the expression of the function would have, if it were to be evaluated.
            /// </summary>
            /// <param name="args">function element, modelEntity</param>
            /// <returns></returns>
            protected internal override Type GetClrReturnType(params object[] args)
            {
                return typeof(string);
            }

            /// <summary>
            /// The third parameter is used as a length, not an end position: input abcdef with
            /// start 2 and length 3 gives Substring(1, 3), that is bcd.
            /// </summary>
            private static string GetSubstring(string input, object startIndex, object endIndex)
            {
                // A null start or length skips to the ArgumentException below.
                if (startIndex != null && endIndex != null)
                {
                    // The as cast yields the value for a boxed decimal; for other boxed types the
                    // explicit cast below is used.
                    decimal? nullableDecimalStart = startIndex as decimal?;
                    decimal? nullableDecimalEnd = endIndex as decimal?;

                    decimal castedStartIndex = Decimal.MinusOne;
                    decimal castedLength = Decimal.MinusOne;
                    if (nullableDecimalStart.HasValue)
                        castedStartIndex = nullableDecimalStart.Value;
                    else
                        castedStartIndex = (decimal)startIndex;
                    if (nullableDecimalEnd.HasValue)
                        castedLength = nullableDecimalEnd.Value;
                    else
                        castedLength = (decimal)endIndex;

                    // Convert.ToInt32 rounds halfway values to the even neighbour, so 2.5 becomes
                    // 2; String.Substring throws ArgumentOutOfRangeException when the start is 0
                    // or less or start plus length runs past the end.
                    return input.Substring(Convert.ToInt32(castedStartIndex) - 1, Convert.ToInt32(castedLength));
                }

                throw new ArgumentException("'startIndex' and 'endIndex' must not be null");
            }
        }
        #endregion
    #endregion Miscellaneous
}
