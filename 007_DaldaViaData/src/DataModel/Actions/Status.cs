namespace DaldaVia.Data.DataModel.Actions
{
    /// <summary>
    /// Whether an action can run in a context: Undefined until checked, then Executable, Disabled,
    /// NotValid (wrong entity or input) or NotAllowed (no permission).
    /// </summary>
    public enum Status
    {
        Undefined,
        Executable,
        Disabled,
        NotValid,
        NotAllowed
    }
}
