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

        /// <summary>The object shown was deleted in the form.</summary>
        Delete,

        // The names the lists and the action handler use for a form closed with save.
        Ok = SaveAndClose,
        OK = SaveAndClose
    }
}
