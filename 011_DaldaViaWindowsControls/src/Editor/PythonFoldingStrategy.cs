/*
 * Folds a document into blocks separated by blank lines, scanning it one character at a time, and
 * hands the folds to an AvalonEdit FoldingManager without an error offset.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;

namespace DaldaVia.Windows.Controls.Editor
{
    public class PythonFoldingStrategy
    {
        public void UpdateFoldings(FoldingManager manager, TextDocument document)
        {
            int firstErrorOffset;
            var newFoldings = this.CreateNewFoldings(document, out firstErrorOffset);
            manager.UpdateFoldings(newFoldings, firstErrorOffset);
        }

        public IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            var list = new List<NewFolding>();
            var offset = 0;
            var last = 'x';
            for (var i = 0; i < document.TextLength; i++)
            {
                var actual = document.GetCharAt(i);
                // Only two consecutive '\n' characters count, so in "a\n\nb\n\nc" folds run 0–2
                // and 2–5, each starting where the previous ended, and text after the last blank
                // line gets none.
                if (actual == '\n' && last == '\n')
                {
                    list.Add(new NewFolding(offset, i));
                    offset = i;
                }
                last = actual;
            }
            list.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
            // -1 tells the manager there was no parse error, so folds absent from the list are
            // removed.
            firstErrorOffset = -1;
            return list;
        }
    }
}
