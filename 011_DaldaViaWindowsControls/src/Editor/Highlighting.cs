using ICSharpCode.AvalonEdit.Highlighting;

namespace DaldaVia.Windows.Controls.Editor
{
    /// <summary>
    /// Highlighting definitions of the editors.
    /// </summary>
    public static class Highlighting
    {
        /// <summary>
        /// Makes "XAML" known to the highlighting manager with the XML definition, once.
        /// </summary>
        public static void RegisterXAML()
        {
            var manager = HighlightingManager.Instance;
            var xml = manager.GetDefinition("XML");
            if (xml != null && manager.GetDefinition("XAML") == null)
            {
                manager.RegisterHighlighting("XAML", new[] { ".xaml" }, xml);
            }
        }
    }
}
