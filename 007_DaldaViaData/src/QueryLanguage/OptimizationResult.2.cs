/*
 * Holds a single DaldaViaCommonTree that only code within this assembly can read or set.
 */
namespace DaldaVia.Data.QueryLanguage
{
    internal class OptimizationResult
    {
        internal DaldaViaCommonTree OptimizedAst { get; set; }
    }
}
