namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// The kinds of rule a formatting value can belong to.
    /// </summary>
    public enum FormattingProperties
    {
        /// <summary>
        ///   <para>Selects the color of the view background.</para>
        /// </summary>
        Background,

        /// <summary>
        ///   <para>Binds the day title to a field.</para>
        /// </summary>
        Caption,

        /// <summary>
        ///   <para>Binds the day footer to a field.</para>
        /// </summary>
        Footer
    }
}
