// Stand-in for AvalonEdit's folding: foldings are kept but not drawn; the XML strategy finds none.
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.Folding
{
    public class NewFolding
    {
        public NewFolding(int start, int end)
        {
            StartOffset = start;
            EndOffset = end;
        }

        public int StartOffset { get; set; }

        public int EndOffset { get; set; }
    }

    public class FoldingManager
    {
        private readonly List<NewFolding> foldings = new List<NewFolding>();

        /// <summary>
        /// The text area is ignored, so no folding is drawn, unlike AvalonEdit.
        /// </summary>
        public static FoldingManager Install(TextArea textArea) => new FoldingManager();

        public static void Uninstall(FoldingManager manager) => manager.Clear();

        public void Clear() => foldings.Clear();

        public void UpdateFoldings(IEnumerable<NewFolding> newFoldings, int firstErrorOffset)
        {
            foldings.Clear();
            foldings.AddRange(newFoldings.Where(f => firstErrorOffset < 0 || f.EndOffset < firstErrorOffset));
        }
    }

    public class XmlFoldingStrategy
    {
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            int firstErrorOffset;
            manager.UpdateFoldings(CreateNewFoldings(document, out firstErrorOffset), firstErrorOffset);
        }

        public IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            // Finds no foldings, whereas AvalonEdit folds multi-line XML elements.
            firstErrorOffset = -1;
            return Enumerable.Empty<NewFolding>();
        }
    }
}
