/*
 * Turns a parsed query-language syntax tree into a System.Linq.Expressions tree that evaluates
 * against a current entity object, an environment object and an optional list of query parameters.
 * ConvertToExpressionTree is the single entry point: it switches on the node's token type and
 * hands the node to one private converter. Each converter sends its child nodes back through that
 * entry point, passing on the same current-object parameter, environment parameter, permission
 * flag and parameter list. Every converter reports the CLR type of what it built through an out
 * parameter, and parent nodes use that type to pick operators, align nullability and choose
 * between string, date and numeric handling. String ordering, IN membership and parameter lookup
 * are done by static methods of this class that the generated trees call at evaluation time.
 */
namespace DaldaVia.Data.QueryLanguage
{
    using Antlr.Runtime.Tree;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// An instance is created for each node visited and carries only the settings shared by the
    /// whole translation, so converters hold no per-node state between calls.
    /// </summary>
    internal class ExpressionTreeTranslator
    {
        /// <summary>
        /// Maps arithmetic tokens to the ExpressionType that ConvertBinaryExpression passes to
        /// Expression.MakeBinary; a token absent here makes that method throw
        /// NotSupportedException.
        /// </summary>
        private static KeyValuePair<int, ExpressionType>[] binaryOperatorTranslationMatrix =
        {
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.PLUS, ExpressionType.Add),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.MINUS, ExpressionType.Subtract), 
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.MULT, ExpressionType.Multiply),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.DIV, ExpressionType.Divide),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.MOD, ExpressionType.Modulo),
        };

        /// <summary>
        /// ConvertRelationalExpression only checks a token for membership here; the node it builds
        /// is chosen by its own switch, so a new relational token needs an entry here, a case there
        /// and a case in the dispatcher.
        /// </summary>
        private static KeyValuePair<int, ExpressionType>[] relationalOperatorTranslationMatrix =
        {
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.LESSTHAN, ExpressionType.LessThan),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.EQUAL, ExpressionType.Equal),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.DIFFERENT, ExpressionType.NotEqual),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.GREATERTHAN, ExpressionType.GreaterThan),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.GTEQ, ExpressionType.GreaterThanOrEqual),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.LESSTHAN, ExpressionType.LessThan),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.LTEQ, ExpressionType.LessThanOrEqual),
        };

        /// <summary>
        /// Used only as a membership check by ConvertLogicalExpression, which builds short-circuit
        /// AndAlso and OrElse nodes itself rather than the And and Or values stored here.
        /// </summary>
        private static KeyValuePair<int, ExpressionType>[] logicalOperatorTranslationMatrix =
        {
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.AND, ExpressionType.And),
            new KeyValuePair<int, ExpressionType>(QueryLanguageParser.OR, ExpressionType.Or),
        };

        /// <summary>
        /// Private so that translators are only made by ConvertToExpressionTree, which forwards its
        /// own arguments unchanged to every child translation.
        /// </summary>
        private ExpressionTreeTranslator(ParameterExpression environmentParameter, bool ignorePermissions, ParameterExpression expressionParameters)
        {
            this.IgnorePermissions = ignorePermissions;
            this.EnvironmentParameter = environmentParameter;
            this.ExpressionParameters = expressionParameters;
        }

        private DaldaVia.Data.Environment Environment { get; set; }

        /// <summary>
        /// Parameter of type Environment that generated trees read environment properties from and
        /// call GetNamedSet on.
        /// </summary>
        private ParameterExpression EnvironmentParameter { get; set; }

        /// <summary>
        /// Runtime list of QueryParameter objects searched by name when a parameter reference is
        /// evaluated; it may be null, and then evaluating a parameter reference throws
        /// ArgumentException.
        /// </summary>
        private ParameterExpression ExpressionParameters { get; set; }

        /// <summary>
        /// Passed as the second argument of every generated GetMember call, and forwarded to
        /// function payloads and nested translations.
        /// </summary>
        private bool IgnorePermissions { get; set; }

        /// <summary>
        /// Recursive entry point: every converter calls back here for its children, so the
        /// resulting type of a subtree is always set by the branch that handled its root token.
        /// </summary>
        public static Expression ConvertToExpressionTree(DaldaViaCommonTree ast, ParameterExpression current, ParameterExpression environmentParameter, ModelEntityBase typeOfCurrentObject, out Type resultingType, bool ignorePermissions, ParameterExpression expressionParameters = null)
        {
            ExpressionTreeTranslator translator = new ExpressionTreeTranslator(environmentParameter, ignorePermissions, expressionParameters);
            // Literal, parameter and set nodes are leaves; the operator branches recurse into
            // Children[0] and Children[1], and the IN branch into the node's Left and Right.
            switch (ast.Type)
            {
                case QueryLanguageParser.MEMBERACCESS:
                    return translator.ConvertMemberAccessExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.ENVIRONMENTACCESS:
                    return translator.ConvertEnvironmentAccessExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.IDENTIFIER:
                    return translator.ConvertIdentifierExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.LITERALBOOLEAN:
                case QueryLanguageParser.LITERALDATE:
                case QueryLanguageParser.LITERALDATETIME:
                case QueryLanguageParser.LITERALNUMERIC:
                case QueryLanguageParser.LITERALSTRING:
                case QueryLanguageParser.LITERALTIME:
                    return translator.ConvertLiteralExpression(ast, out resultingType);

                case QueryLanguageParser.LITERALNULL:
                    return translator.ConvertLiteralNullExpression(out resultingType);

                case QueryLanguageParser.LITERALGUID:
                    return translator.ConvertLiteralGuidExpression(ast, out resultingType);

                case QueryLanguageParser.MULT:
                case QueryLanguageParser.MINUS:
                case QueryLanguageParser.DIV:
                case QueryLanguageParser.MOD:
                case QueryLanguageParser.PLUS:
                    return translator.ConvertBinaryExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.LESSTHAN:
                case QueryLanguageParser.LTEQ:
                case QueryLanguageParser.GREATERTHAN:
                case QueryLanguageParser.GTEQ:
                case QueryLanguageParser.DIFFERENT:
                case QueryLanguageParser.EQUAL:
                    return translator.ConvertRelationalExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.AND:
                case QueryLanguageParser.OR:
                    return translator.ConvertLogicalExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.FUNCTION:
                    return translator.ConvertFunctionExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.LIKE:
                case QueryLanguageParser.NOTLIKE:
                    return translator.ConvertLikeExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.IN:
                case QueryLanguageParser.NOTIN:
                    return translator.ConvertInExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.INLITERALLIST:
                    return translator.ConvertInLiteralListExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.PARAMETERACCESS:
                    return translator.ConvertParameterExpression(ast, current, typeOfCurrentObject, out resultingType);

                case QueryLanguageParser.SET:
                    return translator.ConvertSetExpression(ast, current, environmentParameter, typeOfCurrentObject, out resultingType);

                // Any token without a case here, including tokens a parser extension might add,
                // stops translation with NotSupportedException.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Called from generated trees for &lt; on two strings, because Expression.LessThan has no
        /// string overload. The comparison is invariant and case-insensitive, and a null on either
        /// side yields false, so "apple" &lt; "Banana" is true while null &lt; "a" and "a" &lt;
        /// null are both false.
        /// </summary>
        internal static bool LessThan(string left, string right)
        {
            if (left == null || right == null)
            {
                return false;
            }

            return string.Compare(left, right, StringComparison.InvariantCultureIgnoreCase) < 0;
        }

        /// <summary>
        /// Same rules as LessThan: invariant, case-insensitive, false when either side is null.
        /// </summary>
        internal static bool GreaterThan(string left, string right)
        {
            if (left == null || right == null)
            {
                return false;
            }

            return string.Compare(left, right, StringComparison.InvariantCultureIgnoreCase) > 0;
        }

        /// <summary>
        /// Same rules as LessThan, so "abc" &lt;= "ABC" is true because the two compare as equal.
        /// </summary>
        internal static bool LessThanOrEqual(string left, string right)
        {
            if (left == null || right == null)
            {
                return false;
            }

            return string.Compare(left, right, StringComparison.InvariantCultureIgnoreCase) <= 0;
        }

        /// <summary>
        /// Same rules as LessThan; null never satisfies the comparison even against another null.
        /// </summary>
        internal static bool GreaterThanOrEqual(string left, string right)
        {
            if (left == null || right == null)
            {
                return false;
            }

            return string.Compare(left, right, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Called by generated trees through reflection by its name, so renaming it or changing its
        /// signature breaks ConvertParameterExpression at translation time.
        /// </summary>
        private static QueryParameter GetElementOfList(IEnumerable<QueryParameter> parameters, string name)
        {
            if (parameters == null)
            {
                throw new ArgumentException(string.Format("Please provide a list of query parameters. Parameter '{0}' required.", name));
            }

            // Names are compared exactly and case-sensitively; with duplicate names the first
            // parameter in the list wins.
            var element = parameters.FirstOrDefault(q => q.Name == name);
            if (element == null)
            {
                throw new InvalidOperationException(string.Format("The parameter '{0}' was not found in the parameters collection.", name));
            }

            return element;
        }

        /// <summary>
        /// Runtime implementation of IN and NOT IN: it returns !negated when a match is found and
        /// negated otherwise. For example 3 against a list containing 1 and 3 gives true for IN and
        /// false for NOT IN; an empty collection gives false for IN and true for NOT IN.
        /// </summary>
        private static bool? In(object element, dynamic collection, bool negated)
        {
            // Entities are compared by identity, so an entity on the left becomes its ObjectUuid
            // before any comparison.
            if (element is EntityObject)
            {
                element = (element as EntityObject).ObjectUuid;
            }

            // For a DataTable only the first column of each row is examined.
            if (collection is DataTable)
            {
                foreach (DataRow row in ((DataTable)collection).Rows)
                {
                    // A null element matches a cell holding null or DBNull; otherwise the
                    // element's Equals is used, so a boxed decimal does not match a boxed int of
                    // the same value.
                    if (element == null && (row[0] == null || row[0] == DBNull.Value) || element != null && element.Equals(row[0]))
                    {
                        return !negated;
                    }
                }
            }
            else
            {
                // The first item decides whether the collection is treated as a collection of
                // entities; an empty collection skips the entity check.
                var first = Enumerable.FirstOrDefault<object>(collection);
                // A Guid on the left matches an entity in the collection whose ObjectUuid is
                // equal, which lets an id compare against a named set of entities.
                if (first != null && first is EntityObject && element is Guid)
                {
                    if (Enumerable.Any((IEnumerable<EntityObject>)Enumerable.Cast<EntityObject>(collection), e => e.ObjectUuid == (Guid)element))
                    {
                        return !negated;
                    }
                }

                // Fallback membership test using each item's default equality.
                if (Enumerable.Contains<object>(collection, element))
                {
                    return !negated;
                }
            }

            return negated;
        }

        /// <summary>
        /// A bare identifier stands for the object being evaluated, so the current parameter is
        /// returned unchanged.
        /// </summary>
        private Expression ConvertIdentifierExpression(DaldaViaCommonTree source, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            resultingType = typeof(EntityObject);
            return current;
        }

        /// <summary>
        /// Reports the non-generic Nullable class as its type, which no other type test in this
        /// class matches; the constant itself is typed object, and parent nodes align it to the
        /// other operand.
        /// </summary>
        private Expression ConvertLiteralNullExpression(out Type resultingType)
        {
            resultingType = typeof(Nullable);
            return Expression.Constant(null);
        }

        /// <summary>
        /// The literal text is parsed as a Guid when the tree is built, so malformed text fails
        /// translation with a FormatException instead of failing during evaluation.
        /// </summary>
        private Expression ConvertLiteralGuidExpression(DaldaViaCommonTree sourceLiteral, out Type resultingType)
        {
            resultingType = typeof(Guid?);
            return Expression.Convert(Expression.Constant(new Guid(sourceLiteral.Text)), resultingType);
        }

        /// <summary>
        /// Each literal kind is turned into a constant of a nullable type, so it can be compared
        /// with member values, which are also nullable. A node that is not an AstLiteral, or a kind
        /// without a case, throws NotSupportedException.
        /// </summary>
        private Expression ConvertLiteralExpression(DaldaViaCommonTree sourceLiteral, out Type resultingType)
        {
            AstLiteral literal = sourceLiteral as AstLiteral;
            if (literal != null)
            {
                switch (literal.Type)
                {
                    case QueryLanguageParser.LITERALBOOLEAN:
                        resultingType = typeof(bool?);
                        // Any text other than "true" in any casing becomes false instead of an
                        // error.
                        return Expression.Constant(literal.Text.ToUpper(CultureInfo.InvariantCulture) == "TRUE", resultingType);
                    case QueryLanguageParser.LITERALNUMERIC:
                        resultingType = typeof(decimal?);
                        // The parsed Value must already be a boxed decimal; it is round-tripped
                        // through invariant text, which keeps the same number, for example 12.50
                        // stays 12.50.
                        return Expression.Constant(decimal.Parse(((decimal)literal.Value).ToString(CultureInfo.InvariantCulture), NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture), resultingType);
                    case QueryLanguageParser.LITERALDATE:
                    case QueryLanguageParser.LITERALDATETIME:
                        resultingType = typeof(DateTime?);
                        // Parsed with the current culture's formats and read as local time when
                        // the text carries no zone, so the same literal can yield different
                        // instants on machines with different settings.
                        return Expression.Convert(Expression.Constant(DateTime.Parse(literal.Text, null, DateTimeStyles.AssumeLocal)), resultingType);
                    case QueryLanguageParser.LITERALSTRING:
                        resultingType = typeof(string);
                        // Escaped single and double quotes are reduced to plain quotes; for
                        // example the text it\'s becomes it's.
                        return Expression.Constant(literal.Text.Replace("\\'", "\'").Replace("\\\"", "\""), resultingType);
                    case QueryLanguageParser.LITERALNULL:
                        resultingType = null;
                        return Expression.Convert(Expression.Constant(null), resultingType);
                    case QueryLanguageParser.LITERALGUID:
                        resultingType = typeof(Guid?);
                        return Expression.Convert(Expression.Constant(literal.Text), resultingType);
                }
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds arithmetic nodes. Both operands must report the same type except for +, which
        /// also serves as string concatenation. Date subtraction is returned as a number of days
        /// instead of a TimeSpan.
        /// </summary>
        private Expression ConvertBinaryExpression(DaldaViaCommonTree sourceBinaryExpression, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            // Find operator in operator translation matrix
            var op = binaryOperatorTranslationMatrix.Where(m => m.Key == sourceBinaryExpression.Type);
            // The token is looked up again here so that a call routed with a non-arithmetic token
            // throws NotSupportedException at the end of the method.
            if (op.Count() > 0)
            {
                Type leftType;
                Expression left = ExpressionTreeTranslator.ConvertToExpressionTree(sourceBinaryExpression.Children[0] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out leftType, this.IgnorePermissions, this.ExpressionParameters);

                Type rightType;
                Expression right = ExpressionTreeTranslator.ConvertToExpressionTree(sourceBinaryExpression.Children[1] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out rightType, this.IgnorePermissions, this.ExpressionParameters);
                // Mixed types are allowed only for +, so 1 + 'a' reaches the concatenation branch
                // while 1 - 'a' fails here.
                if (leftType != rightType && op.First().Key != QueryLanguageParser.PLUS)
                {
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "The result types of the binary expression are not equal. Left: {0} Right: {1}", leftType.ToString(), rightType.ToString()));
                }

                // Default result type; the null-literal, concatenation and date branches below
                // replace it.
                resultingType = leftType;

                // With a string on either side, + is the only operator allowed; any other
                // arithmetic operator on text throws.
                if (leftType == typeof(string) || rightType == typeof(string))
                {
                    if (op.First().Key == QueryLanguageParser.PLUS)
                    {
                        // Each non-string operand is turned into text with its parameterless
                        // ToString and both are passed to String.Concat. For example 'Total: ' + 5
                        // yields the string 'Total: 5'; a nullable without a value contributes an
                        // empty string.
                        MethodInfo concat = typeof(string).GetMethod("Concat", new Type[] { leftType, rightType });
                        Expression tmpLeft = left;
                        if (leftType != typeof(string))
                        {
                            MethodInfo toStringMethod = leftType.GetMethod("ToString", new Type[] { });
                            if (leftType.IsNullableType() == false && leftType.IsValueType)
                            {
                                typeof(Nullable<>).MakeGenericType(leftType);
                            }

                            tmpLeft = Expression.Call(left, toStringMethod);
                        }

                        Expression tmpRight = right;
                        if (rightType != typeof(string))
                        {
                            MethodInfo toStringMethod = rightType.GetMethod("ToString", new Type[] { });
                            if (rightType.IsNullableType() == false && rightType.IsValueType)
                            {
                                typeof(Nullable<>).MakeGenericType(rightType);
                            }

                            tmpRight = Expression.Call(right, toStringMethod);
                        }

                        MethodCallExpression stringConcatExpression = Expression.Call(concat, tmpLeft, tmpRight);
                        resultingType = typeof(string);
                        return stringConcatExpression;
                    }
                    else
                    {
                        throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Operator {0} cannot be applied to {1}", op.First().Value.ToString(), typeof(string).ToString())); // Throw an exception in all cases except string concatenation
                    }
                }

                // casting values to nullable type, if one is nullable and the other isnt - needed to avoid _The binary operator Equal is not defined for the types..._ errors if on type is from type null
                ConstantExpression leftLeftConstantExpression = left as ConstantExpression;
                ConstantExpression leftRightConstantExpression = right as ConstantExpression;
                // A null literal on one side is converted to the other side's type, made nullable
                // when that type is a non-nullable value type. For example null + 2 becomes
                // (decimal?)null + 2, so MakeBinary finds matching operand types.
                if (leftLeftConstantExpression != null && leftLeftConstantExpression.Value == null && rightType != typeof(object))
                {
                    resultingType = rightType.IsNullableType() == false && rightType.IsValueType ? typeof(Nullable<>).MakeGenericType(rightType) : rightType;
                    left = Expression.Convert(left, resultingType);
                }
                else if (leftRightConstantExpression != null && leftRightConstantExpression.Value == null && leftType != typeof(object))
                {
                    resultingType = leftType.IsNullableType() == false && leftType.IsValueType ? typeof(Nullable<>).MakeGenericType(leftType) : leftType;
                    right = Expression.Convert(right, resultingType);
                }

                // The operator comes from binaryOperatorTranslationMatrix, and ExpressionType.Add
                // on decimal? operands produces a lifted addition.
                BinaryExpression exp = Expression.MakeBinary(op.First().Value, left, right);
                // Two non-nullable dates give a TimeSpan, reported as decimal days: noon on 3
                // January minus midnight on 1 January gives 2.5.
                if (leftType == typeof(DateTime) && rightType == typeof(DateTime))
                {
                    resultingType = typeof(decimal);
                    return Expression.Convert(Expression.Property(exp, "TotalDays"), typeof(decimal));
                }

                // Date literals and date members are both DateTime?, so most date differences take
                // this branch: a result with no value stays null, otherwise its TotalDays becomes
                // a decimal?.
                if (leftType == typeof(DateTime?) || rightType == typeof(DateTime?))
                {
                    resultingType = typeof(decimal?);
                    var hasValueExpression = Expression.Property(exp, "HasValue");
                    var propertyExpression = Expression.Convert(Expression.Property(Expression.Property(exp, "Value"), "TotalDays"), typeof(decimal?));
                    return Expression.Condition(hasValueExpression, propertyExpression, Expression.Convert(Expression.Constant(null), typeof(decimal?)));
                }

                return exp;
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Translates AND and OR into the short-circuit AndAlso and OrElse nodes and reports the
        /// result as bool?.
        /// </summary>
        private Expression ConvertLogicalExpression(DaldaViaCommonTree sourceBinaryExpression, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            // Find operator in operator translation matrix
            var op = logicalOperatorTranslationMatrix.Where(m => m.Key == sourceBinaryExpression.Type);
            if (op.Count() > 0)
            {
                Type leftType;
                Expression left = ExpressionTreeTranslator.ConvertToExpressionTree(sourceBinaryExpression.Children[0] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out leftType, this.IgnorePermissions, this.ExpressionParameters);
                Type rightType;
                Expression right = ExpressionTreeTranslator.ConvertToExpressionTree(sourceBinaryExpression.Children[1] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out rightType, this.IgnorePermissions, this.ExpressionParameters);
                // Both children were translated before this switch, so an error in either operand
                // surfaces before the operator itself is considered.
                switch (sourceBinaryExpression.Type)
                {
                    case QueryLanguageParser.AND:
                        BinaryExpression andExp = Expression.AndAlso(left, right);
                        resultingType = typeof(bool?);
                        return andExp;
                    case QueryLanguageParser.OR:
                        BinaryExpression orExp = Expression.OrElse(left, right);
                        resultingType = typeof(bool?);
                        return orExp;
                }
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Builds comparisons. An operand is made nullable when the other one is, strings are
        /// ordered through the case-insensitive helpers, and every result is returned as bool?.
        /// Failures from the expression factory are wrapped with the operator, the left type and
        /// both operand expressions.
        /// </summary>
        private Expression ConvertRelationalExpression(DaldaViaCommonTree sourceRelationalExpression, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            if (relationalOperatorTranslationMatrix.Where(m => m.Key == sourceRelationalExpression.Type).Count() > 0)
            {
                Type leftType;
                Expression left = ExpressionTreeTranslator.ConvertToExpressionTree(sourceRelationalExpression.Children[0] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out leftType, this.IgnorePermissions, this.ExpressionParameters);

                Type rightType;
                Expression right = ExpressionTreeTranslator.ConvertToExpressionTree(sourceRelationalExpression.Children[1] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out rightType, this.IgnorePermissions, this.ExpressionParameters);

                // casting values to nullable type, if one is nullable and the other isnt - needed to avoid _The binary operator Equal is not defined for the types..._ errors if on type is from type null
                if (left.Type.IsNullableType() && !right.Type.IsNullableType())
                {
                    right = Expression.Convert(right, left.Type);
                }
                else if (!left.Type.IsNullableType() && right.Type.IsNullableType())
                {
                    left = Expression.Convert(left, right.Type);
                }

                Expression exp = null;

                try
                {
                    switch (sourceRelationalExpression.Type)
                    {
                        // Equality uses the type's own operator, so string equality here is exact
                        // and case-sensitive, unlike the ordering comparisons below.
                        case QueryLanguageParser.EQUAL:
                            exp = Expression.Equal(left, right);
                            break;

                        case QueryLanguageParser.DIFFERENT:
                            exp = Expression.NotEqual(left, right);
                            break;

                        case QueryLanguageParser.LESSTHAN:
                            // Ordering of two strings is routed through the static helper because
                            // Expression.LessThan has no string overload; the same pattern repeats
                            // for <=, > and >=.
                            if (leftType == typeof(string) && leftType == rightType)
                            {
                                MethodInfo conversionMethod = ((Func<string, string, bool>)ExpressionTreeTranslator.LessThan).Method;
                                exp = Expression.Call(null, conversionMethod, left, right);
                            }
                            else
                            {
                                exp = Expression.LessThan(left, right);
                            }

                            break;

                        case QueryLanguageParser.LTEQ:
                            if (leftType == typeof(string) && leftType == rightType)
                            {
                                MethodInfo conversionMethod = ((Func<string, string, bool>)ExpressionTreeTranslator.LessThanOrEqual).Method;
                                exp = Expression.Call(null, conversionMethod, left, right);
                            }
                            else
                            {
                                exp = Expression.LessThanOrEqual(left, right);
                            }

                            break;

                        case QueryLanguageParser.GREATERTHAN:
                            if (leftType == typeof(string) && leftType == rightType)
                            {
                                MethodInfo conversionMethod = ((Func<string, string, bool>)ExpressionTreeTranslator.GreaterThan).Method;
                                exp = Expression.Call(null, conversionMethod, left, right);
                            }
                            else
                            {
                                exp = Expression.GreaterThan(left, right);
                            }

                            break;

                        case QueryLanguageParser.GTEQ:
                            if (leftType == typeof(string) && leftType == rightType)
                            {
                                MethodInfo conversionMethod = ((Func<string, string, bool>)ExpressionTreeTranslator.GreaterThanOrEqual).Method;
                                exp = Expression.Call(null, conversionMethod, left, right);
                            }
                            else
                            {
                                exp = Expression.GreaterThanOrEqual(left, right);
                            }

                            break;
                    }

                    // Every comparison is converted to bool? so that AND, OR and functions always
                    // receive the same result type.
                    resultingType = typeof(bool?);
                    return Expression.Convert(exp, resultingType);
                }
                catch(Exception ex)
                {
                    // Any factory error, such as comparing a Guid? with a decimal?, is rethrown as
                    // NotSupportedException that names both operands, with the original kept as
                    // the inner exception.
                    throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Operator {0} cannot be applied to {1} in Expression [{2}{3}{4}]", sourceRelationalExpression.TypeName,  leftType.ToString(), left.ToString(), sourceRelationalExpression.TypeName, right.ToString()), ex);
                }
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Implements LIKE and NOT LIKE by turning the right operand's literal text into an
        /// anchored, case-insensitive regular expression that is applied to the left value during
        /// evaluation.
        /// </summary>
        private Expression ConvertLikeExpression(DaldaViaCommonTree sourceRelationalExpression, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            Type leftType;
            Expression left = ExpressionTreeTranslator.ConvertToExpressionTree(sourceRelationalExpression.Children[0] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out leftType, this.IgnorePermissions, this.ExpressionParameters);

            Type rightType;
            Expression right = ExpressionTreeTranslator.ConvertToExpressionTree(sourceRelationalExpression.Children[1] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out rightType, this.IgnorePermissions, this.ExpressionParameters);

            Expression exp = null;
            Expression final = null;

            try
            {
                // The pattern comes from the raw text of the right child node, so only a literal
                // pattern is supported; a translated right operand is used only in the error
                // message.
                string pattern = (sourceRelationalExpression.Children[1] as DaldaViaCommonTree).Text;

                // Quote escapes are undone, regex metacharacters are escaped, then % becomes .*
                // and _ becomes a single dot; Regex.Escape leaves % and _ untouched, so 'ab%_'
                // turns into ab.*. and matches 'abXYZ' but not 'ab'.
                pattern = Regex.Escape(pattern.Replace("\\'", "\'").Replace("\\\"", "\"")).Replace("%", ".*").Replace("_", ".");
                pattern = "^" + pattern + "$";
                // The regex is built once during translation and embedded as a constant, so
                // evaluation never reparses the pattern.
                Regex r = new Regex(pattern, RegexOptions.IgnoreCase);

                MethodInfo isMatchMethod = typeof(Regex).GetMethod("IsMatch", new Type[] { typeof(string) });
                // IsMatch takes a string, so a left operand of any other type makes
                // Expression.Call throw, which the catch below reports as NotSupportedException.
                exp = Expression.Call(Expression.Constant(r), isMatchMethod, new Expression[] { left });

                // Comparing IsMatch with true yields the match for LIKE, and comparing it with
                // false yields its negation for NOT LIKE.
                final = Expression.Equal(sourceRelationalExpression.Type == QueryLanguageParser.LIKE ? Expression.Constant(true) : Expression.Constant(false), exp);

                // A null left value gives false for both LIKE and NOT LIKE.
                final = Expression.Condition(Expression.Equal(left, Expression.Constant(null)), Expression.Constant(false), final);

                resultingType = typeof(bool?);
                return Expression.Convert(final, resultingType);
            }
            catch(Exception ex)
            {
                throw new NotSupportedException(string.Format(CultureInfo.InvariantCulture, "Like Operator {0} cannot be applied to {1} in Expression [{2}{3}{4}]", sourceRelationalExpression.TypeName, leftType.ToString(), left.ToString(), sourceRelationalExpression.TypeName, right.ToString()), ex);
            }
        }

        /// <summary>
        /// IN takes its element from the node's Left and its collection from its Right, and defers
        /// the membership test to the static In method at evaluation time.
        /// </summary>
        private Expression ConvertInExpression(DaldaViaCommonTree sourceRelationalExpression, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            AstInOperator inExpression = sourceRelationalExpression as AstInOperator;

            Type collectionType = typeof(object);
            Type rightType;
            // The collection side may be a literal list, a named set or any expression yielding an
            // enumerable or a DataTable.
            Expression inExp = ExpressionTreeTranslator.ConvertToExpressionTree(inExpression.Right, current, this.EnvironmentParameter, typeOfCurrentObject, out rightType, this.IgnorePermissions, this.ExpressionParameters);
            // The element is boxed to object so that one In signature serves values of every type.
            UnaryExpression wolfOfSchoolCollection = Expression.Convert(
                ConvertToExpressionTree(inExpression.Left, current, this.EnvironmentParameter, typeOfCurrentObject, out rightType, this.IgnorePermissions, this.ExpressionParameters),
                collectionType);

            // The reported type comes from the AST node rather than from the method's bool? return
            // type.
            resultingType = inExpression.GetClrType();

            // The negation flag is baked in as a constant, so IN and NOT IN share one helper.
            MethodInfo inMethod = ((Func<object, object, bool, bool?>)ExpressionTreeTranslator.In).Method;
            return Expression.Call(null, inMethod, wolfOfSchoolCollection, inExp, Expression.Constant(inExpression.Negated));
        }

        /// <summary>
        /// Translates a named set reference into a sequence of one column's values taken from every
        /// entity in that set, read from the environment at evaluation time.
        /// </summary>
        private Expression ConvertSetExpression(DaldaViaCommonTree setExpression, ParameterExpression current, ParameterExpression environmentParameter, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            AstSet astSetExpression = setExpression as AstSet;
            if (astSetExpression != null)
            {
                resultingType = typeof(IEnumerable<object>);
                MethodInfo namedSetMethod = typeof(DaldaVia.Data.Environment).GetMethod("GetNamedSet");
                // GetNamedSet is called on the environment parameter with the set name, and its
                // entityObjects field is then read; both are found by name, so renaming either
                // breaks translation.
                var getNamedSet = Expression.Field(Expression.Call(this.EnvironmentParameter, namedSetMethod, Expression.Constant(astSetExpression.Name)), "entityObjects");
                // Picks the two-parameter Enumerable.Select overload by name, closed over
                // EntityObject and object.
                MethodInfo selectMethod = typeof(Enumerable).GetMethods().First(m => m.Name == "Select" && m.GetParameters().Count() == 2).MakeGenericMethod(typeof(EntityObject), typeof(object));

                // The column is read through GetMember with true as its second argument,
                // independent of the translator's IgnorePermissions setting.
                Expression<Func<EntityObject, object>> convertColumn = s => s.GetMember(astSetExpression.Column, true);

                MethodCallExpression selectExpression = Expression.Call(selectMethod, getNamedSet, convertColumn);
                // The block's value is its last expression, the Select call, so the whole node
                // evaluates to the column's values.
                return Expression.Block(
                    new List<ParameterExpression> { Expression.Variable(typeof(DaldaVia.Data.Environment), "Environment") }, 
                    new List<Expression> { selectExpression });
            }

            throw new NotSupportedException("Error while converting Set expression");
        }

        /// <summary>
        /// Builds an object array constant from the literal values of every child; a child that is
        /// not an AstLiteral throws InvalidCastException during translation.
        /// </summary>
        private Expression ConvertInLiteralListExpression(DaldaViaCommonTree sourceRelationalExpression, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            resultingType = typeof(IEnumerable<object>);
            return Expression.Constant(sourceRelationalExpression.Children.Cast<AstLiteral>().Select(l => l.Value).ToArray());
        }

        /// <summary>
        /// Translates a member path into GetMember calls. Each relation in the path moves to the
        /// related entity under a null guard, the model type follows the relation's target, and the
        /// final member is read from the last entity.
        /// </summary>
        private Expression ConvertMemberAccessExpression(DaldaViaCommonTree sourceMemberAccess, Expression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            AstMemberAccess memberAccess = sourceMemberAccess as AstMemberAccess;
            if (memberAccess != null)
            {
                ModelEntityBase workingOn = typeOfCurrentObject;
                Expression targetExpression = current;
                Expression expressionTreeNotationExpression = current;

                // Under an environment access, the chain starts from the environment property
                // named by Source instead of the current object.
                if (memberAccess.Parent is AstEnvironmentAccess)
                {
                    PropertyInfo environmentTestProperty = typeof(DaldaVia.Data.Environment).GetProperty(memberAccess.Source);
                    var ev = Expression.Property(EnvironmentParameter, environmentTestProperty);
                    targetExpression = ev;
                    expressionTreeNotationExpression = ev;
                }

                // Two chains are built: targetExpression wraps each step in a null check and is
                // tested at the end, while expressionTreeNotationExpression holds the last
                // GetMember call without its own null check and is the instance the member is
                // finally read from.
                if (memberAccess.RelationReferencePath != null)
                {
                    foreach (var relationName in memberAccess.RelationReferencePath)
                    {
                        Expression compareExpression = targetExpression;
                        // GetMember is looked up by its name and parameter types, including
                        // non-public members, and receives the relation name and the permission
                        // flag.
                        var check = Expression.Call(targetExpression, typeof(EntityObject).GetMethod(
                                "GetMember",
                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance,
                                null,
                                new Type[] { typeof(string), typeof(bool) },
                                null),
                                  Expression.Constant(relationName),
                                  Expression.Constant(this.IgnorePermissions));

                        // For a path with relations A then B this yields (current != null ?
                        // A-of-current : null) as the instance of B, wrapped in its own null test,
                        // so a missing link gives null instead of an exception.
                        targetExpression = Expression.Condition(
                            Expression.NotEqual(compareExpression, Expression.Constant(null)), 
                                Expression.Convert(
                                   check, 
                                  typeof(EntityObject)), 
                            Expression.Convert(
                                Expression.Constant(null), 
                                typeof(EntityObject)));

                        expressionTreeNotationExpression = Expression.Convert(check, typeof(EntityObject));
                        // The model type advances to the relation's target so that the final
                        // member and any further relation are looked up on the related entity; an
                        // unknown relation name throws from the indexer.
                        workingOn = workingOn.AllRelations[relationName].Target;
                    }
                }

                string propertyName = memberAccess.Member;
                // The member may be the entity's own name, with or without its prefix, as matched
                // by UuidNameCompare, and is then read as the entity's Guid? id.
                var nameMemberCase = UuidNameCompare.EqualsNamePlusUuid(propertyName, workingOn.Name) || UuidNameCompare.EqualsNamePlusUuid(propertyName, workingOn.NonPrefixedName);
                var isReadOnlyMemberCase = propertyName.Equals("IsReadOnly");
                var isAccessingCurrentObject = propertyName.Equals("Me");
                var isRelationAccess = workingOn.AllRelations.Contains(propertyName);
                // A member that is neither a property, relation, Me, IsReadOnly nor the entity
                // name falls through to NotSupportedException.
                if ((workingOn.Properties.Contains(propertyName) || isRelationAccess || isAccessingCurrentObject || nameMemberCase || isReadOnlyMemberCase) == true)
                {
                    if (nameMemberCase)
                    {
                        resultingType = typeof(Guid?);
                    }
                    else if (isRelationAccess)
                    {
                        // A relation used in an IS NULL or IS NOT NULL check stays an entity
                        // object; in other comparisons and under environment access it is compared
                        // by id, so its type is Guid?.
                        AstRelationalOperator relExp = memberAccess.Parent as AstRelationalOperator;
                        AstEnvironmentAccess envAccess = memberAccess.Parent as AstEnvironmentAccess;
                        if (relExp != null)
                        {
                            if (relExp.IsNullCheck || relExp.IsNotNullCheck)
                            {
                                resultingType = typeof(EntityObject);
                            }
                            else
                            {
                                resultingType = typeof(Guid?);
                            }
                        }
                        else if (envAccess != null)
                        {
                            resultingType = typeof(Guid?);
                        }
                        else
                        {
                            resultingType = typeof(EntityObject);
                        }
                    }
                    else if (isAccessingCurrentObject)
                    {
                        resultingType = typeof(EntityObject);
                    }
                    else if (isReadOnlyMemberCase)
                    {
                        resultingType = typeof(bool?);
                    }
                    else
                    {
                        resultingType = workingOn.Properties[memberAccess.Member].DataType;
                        Type refType = workingOn.Properties[memberAccess.Member].DataType;
                        // Value-type properties are lifted to nullable, for example int becomes
                        // int? while string stays string, so a missing object in the path can be
                        // represented as null.
                        resultingType = refType.IsNullableType() == false && refType.IsValueType ? typeof(Nullable<>).MakeGenericType(refType) : refType;
                    }

                    string propName = string.Empty;

                    if (isRelationAccess && resultingType == typeof(Guid?))
                    {
                        // Id reads go through the related entity's id member: relation Owner with
                        // target Person reads Owner.PersonUuid.
                        propName = memberAccess.Member + "." + workingOn.AllRelations[memberAccess.Member].Target.Name + "Uuid";
                    }
                    else
                    {
                        propName = memberAccess.Member;
                    }

                    var getMemberIfNotNull = Expression.Call(expressionTreeNotationExpression,
                                       typeof(EntityObject).GetMethod(
                                           "GetMember",
                                           BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance,
                                           null,
                                           new Type[] { typeof(string), typeof(bool) },
                                           null),
                                       Expression.Constant(propName),
                                       Expression.Constant(this.IgnorePermissions));

                    // The block stores the converted GetMember result in a local and returns that
                    // local when it is not null and a typed null otherwise.
                    var uncheckedExp = Expression.Parameter(resultingType, "uncheckedExpression");

                    var valueGetter = Expression.Block(new[] { uncheckedExp }, Expression.Assign(uncheckedExp, Expression.Convert(getMemberIfNotNull, resultingType)),
                                                       Expression.Condition(Expression.NotEqual(uncheckedExp, Expression.Constant(null)), uncheckedExp,
                                                                            Expression.Convert(Expression.Constant(null), resultingType)));

                    // The outer condition checks the guarded path, so any null entity along the
                    // relations gives a typed null instead of a call on null.
                    return Expression.Condition(Expression.NotEqual(targetExpression, Expression.Constant(null)), Expression.Convert(valueGetter, resultingType), Expression.Convert(Expression.Constant(null), resultingType));
                }
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Re-targets translation to the entity type that the environment access resolves to, and
        /// translates its single child against that type.
        /// </summary>
        private Expression ConvertEnvironmentAccessExpression(DaldaViaCommonTree environmentAccess, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            AstEnvironmentAccess envAccess = environmentAccess as AstEnvironmentAccess;
            if (envAccess != null)
            {
                typeOfCurrentObject = envAccess.FindSourceEntity(typeOfCurrentObject);

                // A new parameter stands in for the current object inside the environment branch;
                // the member access below starts from the environment property instead of reading
                // it.
                current = Expression.Parameter(typeof(EntityObject), "EnvironmentVariable");

                // ExpressionParameters is not forwarded here, so the nested translation uses the
                // entry point's default for it.
                return ExpressionTreeTranslator.ConvertToExpressionTree(environmentAccess.Children[0] as DaldaViaCommonTree, current, this.EnvironmentParameter, typeOfCurrentObject, out resultingType, this.IgnorePermissions);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Delegates to the function's payload, which builds its own subtree, and converts the
        /// payload's result to the function's declared CLR type.
        /// </summary>
        private Expression ConvertFunctionExpression(DaldaViaCommonTree ast, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            AstFunction astFunction = ast as AstFunction;
            // The payload is created once and cached on the AST node, so translating the same tree
            // again reuses it.
            if (astFunction.Payload == null)
            {
                astFunction.Payload = astFunction.GetFunctionInstance();
            }

            // The payload's settings are overwritten on every translation, so the most recent call
            // decides the environment, permission flag and parameter list it uses.
            astFunction.Payload.EnvironmentParameter = this.EnvironmentParameter;
            astFunction.Payload.IgnorePermissions = this.IgnorePermissions;
            astFunction.Payload.ExpressionParameters = this.ExpressionParameters;

            resultingType = astFunction.GetClrType();
            return Expression.Convert(astFunction.Payload.GetExpressionTree(astFunction, current, typeOfCurrentObject), resultingType);
        }

        /// <summary>
        /// Translates a named parameter reference into a lookup in the runtime parameter list. An
        /// entity value is replaced by its ObjectUuid, and the result is converted to the node's
        /// declared type, made nullable for value types.
        /// </summary>
        private Expression ConvertParameterExpression(DaldaViaCommonTree ast, ParameterExpression current, ModelEntityBase typeOfCurrentObject, out Type resultingType)
        {
            var provider = ast.FindAncestor<ISourceContextProvider>(ast);
            var context = provider.SourceContext;

            resultingType = ast.GetClrType();
            // GetElementOfList is found by name through reflection, so its name and static
            // non-public binding must match.
            MethodInfo getElement = typeof(ExpressionTreeTranslator).GetMethod("GetElementOfList", BindingFlags.NonPublic | BindingFlags.Static);
            MethodCallExpression exp = Expression.Call(null, getElement, this.ExpressionParameters, Expression.Constant(ast.Text));

            // Reads the found parameter's Value; the null branch applies only if the lookup
            // returns null, and GetElementOfList itself throws in that case.
            ConditionalExpression finalReturnExpression = Expression.Condition(Expression.NotEqual(exp, Expression.Constant(null)), Expression.Property(exp, "Value"), Expression.Convert(Expression.Constant(null), typeof(object)));

            // With no declared type, the raw object-typed value is returned without conversion.
            if (resultingType != null)
            {
                var uncheckedExp = Expression.Variable(typeof(object), "QP");
                // The value is stored once in a local so that the null test, the entity test and
                // the id read all use the same result.
                BlockExpression realValue = Expression.Block(
                    new[] {
                        uncheckedExp
                                       },
                    Expression.Assign(uncheckedExp, finalReturnExpression),
                    Expression.Condition(
                        Expression.NotEqual(
                            uncheckedExp,
                            Expression.Constant(null)),
                        Expression.Condition(
                            Expression.TypeIs(uncheckedExp, typeof(EntityObject)),
                            Expression.Convert(Expression.Property(Expression.Convert(uncheckedExp, typeof(EntityObject)), "ObjectUuid"), typeof(object)),
                            Expression.Convert(uncheckedExp, typeof(object))),
                        Expression.Convert(Expression.Constant(null), typeof(object))));

                // A declared value type such as decimal becomes decimal?, so a missing value
                // converts to null instead of failing.
                resultingType = resultingType.IsNullableType() == false && resultingType.IsValueType ? typeof(Nullable<>).MakeGenericType(resultingType) : resultingType;
                return Expression.Convert(realValue, resultingType);
            }

            // An untyped parameter keeps its object type, so entity values pass through without
            // being replaced by their ids.
            return finalReturnExpression;
        }
    }
}
