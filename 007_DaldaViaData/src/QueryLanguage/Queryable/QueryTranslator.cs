/*
 * Walks a LINQ expression tree and builds the matching tree of the query language's syntax types.
 * It works as a stack machine: each supported leaf pushes one syntax expression, and each binary
 * node pops its two operands' results and pushes their combination, so after a predicate is
 * visited the top of the stack holds its translation. Method calls other than Queryable.Where,
 * binary operators outside the mapped set, constants other than bool, string, decimal and null,
 * and member access not on the lambda parameter throw NotSupportedException.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using DaldaVia.Data.DataModel;
using EX = DaldaVia.Data.QueryLanguage.Syntax;

namespace DaldaVia.Data.QueryLanguage.Queryable
{
    public class QueryTranslator : ExpressionVisitor
    {
        /// <summary>
        /// Holds translated operands between visits; visiting one supported operand adds exactly
        /// one entry.
        /// </summary>
        private Stack<EX.Expression> expressionStack = new Stack<EX.Expression>();

        public static string TranslateQuery(Expression expression, Model model, string sourceEntityName)
        {
            // A new translator per call gives each translation its own stack.
            QueryTranslator translator = new QueryTranslator();
            
            translator.Visit(expression);

            throw new NotImplementedException("The QueryTranslator is not yet finished.");
        }

        protected override Expression VisitMethodCall(MethodCallExpression m)
        {
            // Only Queryable.Where is recognized; Enumerable.Where and operators such as OrderBy
            // or Select throw below.
            if (m.Method.DeclaringType == typeof(System.Linq.Queryable) && m.Method.Name == "Where")
            {
                // The source is visited first. For the root query it is the IQueryable constant,
                // which pushes nothing. Chained Where calls each leave their own predicate on the
                // stack, and these are not combined with each other.
                this.Visit(m.Arguments[0]);
                // Queryable methods receive the predicate as a quoted lambda, so the Quote wrapper
                // is removed before its Body is read.
                LambdaExpression lambda = (LambdaExpression)StripQuotes(m.Arguments[1]);
                this.Visit(lambda.Body);
                
                return m;
            }

            throw new NotSupportedException(string.Format("The method '{0}' is not supported", m.Method.Name));
        }

        /// <summary>
        /// Example: for x.Name == "A" &amp;&amp; x.Active, the left Equal pushes Property("Name")
        /// and Constant("A"), pops both and pushes their Equals. The right side pushes
        /// Property("Active"), and both are then popped and replaced by one AndAlso.
        /// </summary>
        protected override Expression VisitBinary(BinaryExpression b)
        {
            this.Visit(b.Left);
            // Each operand is visited and then popped before the next one is visited, which relies
            // on every operand visit pushing exactly one entry.
            EX.Expression left = expressionStack.Pop();
            this.Visit(b.Right);
            EX.Expression right = expressionStack.Pop();

            EX.BinaryOperator binaryOperator;

            switch (b.NodeType)
            {
                // Bitwise And and Or map to the short-circuit operators, as do C# && and ||,
                // which arrive as AndAlso and OrElse.
                case ExpressionType.And:
                case ExpressionType.AndAlso:
                    binaryOperator = EX.BinaryOperator.AndAlso;
                    break;

                case ExpressionType.Or:
                case ExpressionType.OrElse:
                    binaryOperator = EX.BinaryOperator.OrElse;
                    break;

                case ExpressionType.Equal:
                    binaryOperator = EX.BinaryOperator.Equals;
                    break;

                case ExpressionType.NotEqual:
                    binaryOperator = EX.BinaryOperator.Different;
                    break;

                case ExpressionType.LessThan:
                    binaryOperator = EX.BinaryOperator.Less;
                    break;

                case ExpressionType.LessThanOrEqual:
                    binaryOperator = EX.BinaryOperator.LessEqual;
                    break;

                case ExpressionType.GreaterThan:
                    binaryOperator = EX.BinaryOperator.Greater;
                    break;

                case ExpressionType.GreaterThanOrEqual:
                    binaryOperator = EX.BinaryOperator.GreaterEqual;
                    break;

                default:
                    throw new NotSupportedException(string.Format("The binary operator '{0}' is not supported", b.NodeType));
            }

            expressionStack.Push(EX.TCQLExpression.MakeBinary(binaryOperator, left, right));
            return b;
        }

        /// <summary>
        /// An IQueryable constant is the query source and is skipped without pushing anything.
        /// </summary>
        protected override Expression VisitConstant(ConstantExpression c)
        {
            IQueryable q = c.Value as IQueryable;
            if (q == null)
            {
                if (c.Value == null)
                {
                    expressionStack.Push(EX.TCQLExpression.Null);
                }
                else
                {
                    // Dispatches on TypeCode, and only Boolean, String and Decimal are translated.
                    // An int literal such as 5 in x.Age > 5 has TypeCode.Int32 and throws.
                    switch (Type.GetTypeCode(c.Value.GetType()))
                    {
                        case TypeCode.Boolean:
                            expressionStack.Push(EX.TCQLExpression.Constant((bool)c.Value));
                            break;

                        case TypeCode.String:
                            expressionStack.Push(EX.TCQLExpression.Constant((string)c.Value));
                            break;

                        case TypeCode.Decimal:
                            expressionStack.Push(EX.TCQLExpression.Constant((decimal)c.Value));
                            break;

                        case TypeCode.Object:
                            throw new NotSupportedException(string.Format("The constant for '{0}' is not supported", c.Value));

                        default:
                            throw new NotSupportedException(string.Format("The constant for '{0}' is not supported", c.Value));
                    }
                }
            }

            return c;
        }

        protected override Expression VisitMember(MemberExpression m)
        {
            // Access to a member of the lambda parameter, such as x.Name, pushes a property access
            // by the member's name.
            if (m.Expression != null && m.Expression.NodeType == ExpressionType.Parameter)
            {
                expressionStack.Push(EX.TCQLExpression.Property(m.Member.Name));
                return m;
            }

            // Any other member access, such as a static member or a member read from a constant
            // object, is rejected.
            throw new NotSupportedException(string.Format("The member '{0}' is not supported", m.Member.Name));
        }

        /// <summary>
        /// Unwraps any number of nested Quote nodes and returns the first expression that is not a
        /// Quote.
        /// </summary>
        private static Expression StripQuotes(Expression e)
        {
            while (e.NodeType == ExpressionType.Quote)
            {
                e = ((UnaryExpression)e).Operand;
            }

            return e;
        }
    }
}
