namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// Outcome of a shown form; ErrorOccured is not a button choice.
    /// </summary>
    public enum ShowFormEventResponse
    {
        Apply,
        SaveAndClose,
        Cancel,
        ErrorOccured,
        // The form deleted its object.
        Delete
    }
}
