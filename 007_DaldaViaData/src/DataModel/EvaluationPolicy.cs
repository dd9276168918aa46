namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// When the query of a named set runs: once, at logon, or again for every query that uses the set.
    /// Each policy has two names, both used by callers.
    /// </summary>
    public enum EvaluationPolicy
    {
        ExecuteQueryOnce,
        Logon = ExecuteQueryOnce,
        AlwaysExecuteQuery,
        EveryQuery = AlwaysExecuteQuery
    }
}
