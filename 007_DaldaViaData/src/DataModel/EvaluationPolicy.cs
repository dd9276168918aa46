namespace DaldaVia.Data.DataModel
{
    public enum EvaluationPolicy
    {
        Logon,
        EveryQuery
    }
}
