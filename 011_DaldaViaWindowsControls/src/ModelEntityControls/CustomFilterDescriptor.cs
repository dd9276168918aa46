/*
 * Builds a full-text search predicate for a Telerik grid: one filter text is matched
 * case-insensitively against each column that has a sort member path, and a row passes if any
 * column matches. CreateFilterExpression turns this into a LINQ expression tree over the row
 * parameter. Each column's value is read through EntityObject.GetMember, or through an Evaluate
 * call against the connection's environment for paths starting with "=". The value is then turned
 * into lower-case text and compared with Contains or Equals, depending on the column's data type.
 * FilterValue raises PropertyChanged only when the text actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class CustomFilterDescriptor : FilterDescriptorBase
    {
        /// <summary>
        /// Returned whenever no filtering should happen: when the filter text is empty, or when
        /// building the expression fails.
        /// </summary>
        private static readonly ConstantExpression TrueExpression = Expression.Constant(true);
        /// <summary>
        /// A single empty list created once and embedded in every Evaluate call this class builds,
        /// so all those expressions share the same instance.
        /// </summary>
        private static readonly ConstantExpression QueryParameterListExpression = Expression.Constant(new List<QueryParameter>());
        /// <summary>
        /// Type argument list for the generic Evaluate call, which makes it Evaluate&lt;object&gt;.
        /// </summary>
        private static readonly Type[] ObjectType = new[] { typeof(object) };

        private readonly IEnumerable<GridViewDataColumn> columns;
        private readonly DataContextConnection dataContextConnection;
        private string filterValue;

        public CustomFilterDescriptor(IEnumerable<GridViewDataColumn> columns, DataContextConnection dataContextConnection)
        {
            this.columns = columns;
            this.dataContextConnection = dataContextConnection;
        }

        public string FilterValue
        {
            get
            {
                return this.filterValue;
            }

            set
            {
                if (this.filterValue != value)
                {
                    this.filterValue = value;
                    this.OnPropertyChanged("FilterValue");
                }
            }
        }

        /// <summary>
        /// The result is an OR chain seeded with false: for columns A and B it is (false | matchA)
        /// | matchB. If no column has a sort member path, the chain stays the constant false and no
        /// row passes.
        /// </summary>
        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            if (string.IsNullOrEmpty(this.FilterValue))
            {
                return TrueExpression;
            }

            try
            {
                Expression filterExpression = Expression.Constant(false);
                foreach (var column in this.columns.Where(c => !string.IsNullOrEmpty(c.SortMemberPath)))
                {
                    // These reflection lookups run again for each column; they only resolve the
                    // property and the methods used to build the call nodes below.
                    var dependencyEntityObjectEntityObject = typeof(DependencyEntityObject).GetProperties().FirstOrDefault(p => p.Name == "EntityObject");
                    var getMemberCall = typeof(EntityObject).GetMethods().FirstOrDefault(m => m.Name == "GetMember" && m.GetParameters().Count() == 1 && m.GetParameters().First().ParameterType == typeof(string));
                    var toStringCall = typeof(object).GetMethods().FirstOrDefault(m => m.Name == "ToString" && m.GetParameters().Count() == 0);
                    var toLowerCall = typeof(string).GetMethods().FirstOrDefault(m => m.Name == "ToLower" && m.GetParameters().Count() == 0);

                    Expression current = parameterExpression;
                    // Rows typed as DependencyEntityObject, or as a class deriving directly from
                    // it, are unwrapped through their EntityObject property so that GetMember and
                    // Evaluate run on the entity. Deeper subclasses do not pass this check.
                    if (parameterExpression.Type == typeof(DependencyEntityObject) || parameterExpression.Type.BaseType == typeof(DependencyEntityObject))
                    {
                        current = Expression.Property(parameterExpression, dependencyEntityObjectEntityObject);
                    }

                    Expression memberExpression;
                    // A leading "=" marks a computed column: for "=X" only "X" is passed to
                    // Evaluate, together with the data context environment and the shared empty
                    // parameter list.
                    if (column.SortMemberPath.StartsWith("="))
                    {
                        memberExpression = Expression.Call(current, "Evaluate", ObjectType, Expression.Constant(column.SortMemberPath.Substring(1)), Expression.Constant(this.dataContextConnection.DataContext.Environment), QueryParameterListExpression);
                    }
                    else
                    {
                        memberExpression = Expression.Call(current, getMemberCall, Expression.Constant(column.SortMemberPath));
                    }

                    // A null value becomes the empty string, so ToString is never called on null,
                    // and Contains with non-empty text is false for it.
                    ConditionalExpression valueLowerCaseExpression = Expression.Condition(
                            Expression.Equal(memberExpression, Expression.Constant(null)),
                            Expression.Constant(string.Empty),
                            Expression.Call(Expression.Call(memberExpression, toStringCall), toLowerCall));

                    MethodInfo methodInfo = null;
                    // Example: the filter "Ab" on a string column holding "xABy" gives
                    // "xaby".Contains("ab"), which is true. On an int column holding 42, the
                    // filter "42" must equal "42" exactly.
                    switch (GetFilterOperatorForType(column.DataType))
                    {
                        case FilterOperator.IsEqualTo:
                            methodInfo = typeof(string).GetMethods().FirstOrDefault(m => m.Name == "Equals" && m.GetParameters().Count() == 1 && m.GetParameters().First().ParameterType == typeof(string));
                            break;
                        case FilterOperator.Contains:
                            methodInfo = typeof(string).GetMethods().FirstOrDefault(m => m.Name == "Contains" && m.GetParameters().Count() == 1 && m.GetParameters().First().ParameterType == typeof(string));
                            break;
                        default:
                            break;
                    }

                    // The filter text is lower-cased here to match the lower-cased cell value, so
                    // case never affects the result.
                    MethodCallExpression currentExpression = Expression.Call(valueLowerCaseExpression, methodInfo, Expression.Constant(this.FilterValue.ToLower(), typeof(string)));
                    // Expression.Or on booleans evaluates both sides; the Condition wrapper only
                    // turns the call's result into a plain true or false.
                    filterExpression = Expression.Or(filterExpression, Expression.Condition(currentExpression, Expression.Constant(true), Expression.Constant(false)));
                }

                return filterExpression;
            }
            catch (Exception ex)
            {
                // Any failure while building is logged, and the search then falls back to
                // TrueExpression, which lets every row through.
                Logger.Write(Common.LogLevel.Error, ex, "Full text search failed.");
            }

            return TrueExpression;
        }

        /// <summary>
        /// Text and untyped columns use substring matching; every other type, such as numbers, must
        /// match the whole text of the value.
        /// </summary>
        private static FilterOperator GetFilterOperatorForType(Type dataType)
        {
            if (dataType == typeof(string) || dataType == typeof(object))
            {
                return FilterOperator.Contains;
            }
            else
            {
                return FilterOperator.IsEqualTo;
            }
        }
    }
}
