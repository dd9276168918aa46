namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// Despite the name, plain values 0 and 1, not combinable bit flags.
    /// </summary>
    public enum ShowFormFlags
    {
        ApplyCancel,
        SaveSaveAndCloseCancel,

        /// <summary>No buttons of the above.</summary>
        None,

        /// <summary>The form opens as a modal dialog.</summary>
        ShowDialog
    }
}
