/*
 * Holds the syntax tree produced by an optimization step.
 */
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{ 
  internal class OptimizationResult 
  {
    internal DaldaViaCommonTree OptimizedAst { get; set; }
  }

}
