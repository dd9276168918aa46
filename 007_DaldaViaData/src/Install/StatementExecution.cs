namespace DaldaVia.Data.Install
{
    /// <summary>Whether a system object install step runs when its match criteria query finds the object or when it does not.</summary>
    public enum StatementExecution
    {
        ExecuteIfExists,
        ExecuteIfNotExists
    }
}
