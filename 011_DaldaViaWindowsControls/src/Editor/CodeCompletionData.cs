using ICSharpCode.AvalonEdit.CodeCompletion;

namespace DaldaVia.Windows.Controls.Editor
{
    /// <summary>
    /// One entry of the completion popup: the text that is inserted when it is chosen.
    /// </summary>
    public class CodeCompletionData : ICompletionData
    {
        public CodeCompletionData(string text)
        {
            this.Text = text;
        }

        public string Text { get; private set; }
    }
}
