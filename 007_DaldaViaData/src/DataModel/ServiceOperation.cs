namespace DaldaVia.Data.DataModel
{
    /// <summary>The service operation a JSON response reports a status code for.</summary>
    public enum ServiceOperation
    {
        Select,
        Save,
        Delete,
        ExecuteAction
    }
}
