namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Property types
    /// </summary>
    public enum FormattingProperties
    {
        Background,
        Caption,
        Footer,
    }
}
