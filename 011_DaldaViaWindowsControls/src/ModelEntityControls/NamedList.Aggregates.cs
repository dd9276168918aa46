/*
 * Builds the footer aggregate for a NamedList column as a Telerik AggregateFunction, based on the
 * cell's chosen aggregate and the kind of template builder that renders the column.
 * CreateAggregationFunction compiles the cell's source field expression once and wraps it in a
 * LINQ aggregation over the grid's items. The item type depends on InternalList.EditMode: in edit
 * mode the items are DependencyEntityObject wrappers whose EntityObject is evaluated, and
 * otherwise the items are EntityObject instances. Numeric columns support Sum, Average, Min and
 * Max, date columns support Min and Max, and any other combination yields null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using System.ComponentModel.Composition;
using Telerik.Windows;
using Telerik.Windows.Data;
using DaldaVia.UI.Common.Tracing;
using Telerik.Windows.Controls.GridView;
using DaldaVia.Data.QueryLanguage;
using AggregateFunction = Telerik.Windows.Data.AggregateFunction;
using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// A DaldaVia UI list representing a <see cref="DaldaVia.Data.DataModel.ModelEntity"/> view <see cref="DaldaVia.Data.DataModel.View.NamedList"/>.
    /// </summary>
    [TemplatePart(Name = "PART_ListContainer", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_FilterForm", Type = typeof(FilterForm))]
    public partial class NamedList : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        /// Returns null when the template builder is neither numeric nor date, or when the cell
        /// asks for an aggregate that is not supported for that kind. Callers must treat null as
        /// meaning the column has no aggregate.
        /// </summary>
        private AggregateFunction CreateAggregationFunction(Cell cell, CellTemplateBuilder templateBuilder, string sourceFieldExpression)
        {
            AggregateFunction aggregateFunction = null;
            if (templateBuilder is NumericPropertyCellTemplateBuilder)
            {
                var template = (NumericPropertyCellTemplateBuilder)templateBuilder;

                // Numeric expressions compile against this.ModelEntity, while date expressions
                // below compile against the data context's model. Every aggregation lambda
                // captures this compiled expression and reuses it on each recalculation.
                var expression = ExpressionCompiler.CompileExpression<decimal?>(sourceFieldExpression, this.ModelEntity);
                // Evaluates the expression for one entity through TryGetFunctionResult and turns
                // any evaluation failure into null, so a failing row drops out of the aggregate.
                // The initial -1 is never returned, because the out parameter overwrites it.
                Func<CompiledExpression<decimal?>, EntityObject, decimal?> aggregateFunctionValue = (compEx, entityObject) =>
                {
                    decimal? value = -1;
                    Exception fail;
                    if (compEx.TryGetFunctionResult(entityObject, out value, out fail))
                    {
                        return value;
                    }
                    return null;
                };

                // In edit mode the grid holds DependencyEntityObject items, so the aggregate is
                // typed on that wrapper and evaluates its EntityObject. A function typed on the
                // other item type would not match the items the grid passes in.
                if (InternalList.EditMode == EditMode.Edit)
                {
                    if ((cell.AggregateFunction) == DefaultAggregateFunction.Sum)
                    {
                        var func = new AggregateFunction<DependencyEntityObject,decimal?>();
                         // Null results are filtered out, and DefaultIfEmpty then turns an empty
                         // sequence into a single null that the selector maps to 0. For example,
                         // the values 3, null and 5 leave 3 and 5, so the Sum is 8. With no rows,
                         // or only nulls, the sum is 0 instead of an exception.
                         func.AggregationExpression = x => x.Cast<DependencyEntityObject>().Select(d => aggregateFunctionValue(expression, d.EntityObject)).Where(v => v != null).DefaultIfEmpty().Sum(p => p.HasValue ? p.Value : 0);

                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Average)
                    {
                        var func = new AggregateFunction<DependencyEntityObject, decimal?>();
                       
                        // Nulls are excluded from the count, so 3, null and 5 average to 4, not
                        // 8/3. An empty list averages to 0 through the null added by
                        // DefaultIfEmpty.
                        func.AggregationExpression = (x => x.Cast<DependencyEntityObject>().Select(d => aggregateFunctionValue(expression, d.EntityObject)).Where(v => v != null).DefaultIfEmpty().Average(p => p.HasValue ? p.Value : 0));

                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Min)
                    {
                        var func = new AggregateFunction<DependencyEntityObject, decimal?>();
                     
                        // Min here, and Max below, likewise report 0 when there are no non-null
                        // values, so an empty column shows 0.
                        func.AggregationExpression = x => x.Cast<DependencyEntityObject>().Select(d => aggregateFunctionValue(expression, d.EntityObject)).Where(v => v != null).DefaultIfEmpty().Min(p => p.HasValue ? p.Value : 0);
                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Max)
                    {
                        var func = new AggregateFunction<DependencyEntityObject, decimal?>();
                        func.AggregationExpression = x => x.Cast<DependencyEntityObject>().Select(d => aggregateFunctionValue(expression, d.EntityObject)).Where(v => v != null).DefaultIfEmpty().Max(p => p.HasValue ? p.Value : 0);
                        aggregateFunction = func;
                    }
                }
                else
                {
                    // Outside edit mode the items are plain EntityObject instances. Each aggregate
                    // mirrors the edit-mode branch above, with the same null filtering and the
                    // same 0 fallback.
                    if ((cell.AggregateFunction) == DefaultAggregateFunction.Sum)
                    {
                        var func = new AggregateFunction<EntityObject, decimal?>();
                   
                        func.AggregationExpression = 
                            x => x.Cast<EntityObject>().Select(d => aggregateFunctionValue(expression, d)).Where(v => v != null).DefaultIfEmpty().Sum(p => p.HasValue ? p.Value : 0);
                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Average)
                    {
                        var func = new AggregateFunction<EntityObject, decimal?>();
                        
                        func.AggregationExpression=(x => x.Cast<EntityObject>().Select(d => aggregateFunctionValue(expression, d)).Where(v => v != null).DefaultIfEmpty().Average(p => p.HasValue ? p.Value : 0));    
                             
                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Min)
                    {
                        var func = new AggregateFunction<EntityObject, decimal?>();
                   
                        func.AggregationExpression =(x => x.Cast<EntityObject>().Select(d => aggregateFunctionValue(expression, d)).Where(v => v != null).DefaultIfEmpty().Min(p => p.HasValue ? p.Value : 0));   
                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Max)
                    {
                        var func = new AggregateFunction<EntityObject, decimal?>();   
                        func.AggregationExpression =(x => x.Cast<EntityObject>().Select(d => aggregateFunctionValue(expression, d)).Where(v => v != null).DefaultIfEmpty().Max(p => p.HasValue ? p.Value : 0));
                        aggregateFunction = func;
                    }
                }
                // Reached when the cell asks for an aggregate that the numeric branch does not
                // build, meaning anything other than Sum, Average, Min or Max.
                if (aggregateFunction == null)
                {
                    return null;
                }
                aggregateFunction.Caption = String.Empty;
                // Builds a composite format string from the column's number pattern. A pattern of
                // N2 gives {0:N2}, so a sum of 8 displays as 8.00, matching the cell's own
                // formatting. The caption is emptied above so that only the value shows.
                aggregateFunction.ResultFormatString = "{0" + ":" + template.NumberFormatPattern + "}";
            }
            if (templateBuilder is DateTimePropertyCellTemplateBuilder)
            {
                // Date values are read by calling the compiled Function directly, without the
                // TryGetFunctionResult wrapper that the numeric path uses.
                CompiledExpression<DateTime?> expr = ExpressionCompiler.CompileExpression<DateTime?>(sourceFieldExpression, this.DataContextConnection.DataContext.Model);

                if (InternalList.EditMode == EditMode.Edit)
                {

                    if ((cell.AggregateFunction) == DefaultAggregateFunction.Min)
                    {
                        var func = new AggregateFunction<DependencyEntityObject, DateTime?>();
                        // Only Min and Max are built for dates. With no non-null dates,
                        // DefaultIfEmpty yields a null that maps to DateTime.MinValue, so the
                        // minimum of an empty column is DateTime.MinValue.
                        func.AggregationExpression = x => x.Cast<DependencyEntityObject>().Select(s => expr.Function(s.EntityObject)).Where(t => t != null).DefaultIfEmpty().Min(p => p.HasValue ? p.Value : DateTime.MinValue);
                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Max)
                    {
                        var func = new AggregateFunction<DependencyEntityObject, DateTime?>();
                        // Here the fallback for an empty column is DateTime.MaxValue. For
                        // non-empty input, such as two dates, the later one is returned unchanged.
                        func.AggregationExpression = x => x.Cast<DependencyEntityObject>().Select(s => expr.Function(s.EntityObject)).Where(t => t != null).DefaultIfEmpty().Max(p => p.HasValue ? p.Value : DateTime.MaxValue);
                        aggregateFunction = func;
                    }

                }
                else
                {
                    if ((cell.AggregateFunction) == DefaultAggregateFunction.Min)
                    {
                        var func = new AggregateFunction<EntityObject, DateTime?>();
                        func.AggregationExpression = x => x.Cast<EntityObject>().Select(s => expr.Function(s)).Where(t => t != null).DefaultIfEmpty().Min(p => p.HasValue ? p.Value : DateTime.MinValue);
                        aggregateFunction = func;
                    }
                    else if ((cell.AggregateFunction) == DefaultAggregateFunction.Max)
                    {
                        var func = new AggregateFunction<EntityObject, DateTime?>();
                        func.AggregationExpression = x => x.Cast<EntityObject>().Select(s => expr.Function(s)).Where(t => t != null).DefaultIfEmpty().Max(p => p.HasValue ? p.Value : DateTime.MaxValue);
                        aggregateFunction = func;

                    }
                }
                if (aggregateFunction == null)
                {
                    return null;
                }
                aggregateFunction.Caption = String.Empty;
                // The {0} format applies the date's default formatting, because date columns take
                // no pattern from the template builder.
                aggregateFunction.ResultFormatString = "{0" + "}";


            }
            // Still null here when the builder is of neither the numeric nor the date type.
            return aggregateFunction;
        }
    }
}
