// Stand-in for AvalonEdit's code completion: a small window listing the completions; the chosen text is inserted at the caret.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public interface ICompletionData
    {
        string Text { get; }
    }

    public class CompletionList : ListBox
    {
        private readonly ObservableCollection<ICompletionData> completionData = new ObservableCollection<ICompletionData>();

        public CompletionList()
        {
            DisplayMemberPath = "Text";
            ItemsSource = completionData;
        }

        public event EventHandler InsertionRequested;

        public IList<ICompletionData> CompletionData => completionData;

        public void RequestInsertion(EventArgs e) => InsertionRequested?.Invoke(this, e);
    }

    public class CompletionWindow : Window
    {
        public CompletionWindow(TextArea textArea)
        {
            TextArea = textArea;
            CompletionList = new CompletionList();
            Content = CompletionList;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStyle = WindowStyle.None;
            ShowActivated = false;
            Owner = GetWindow(textArea);
            CompletionList.InsertionRequested += (s, e) =>
            {
                // The item's Text replaces the selection here, while AvalonEdit calls the item's
                // Complete method on the completion segment.
                if (CompletionList.SelectedItem is ICompletionData data) TextArea.SelectedText = data.Text;
                Close();
            };
            // Only a double-click inserts here; AvalonEdit's completion list also inserts on Enter
            // or Tab.
            CompletionList.MouseDoubleClick += (s, e) => CompletionList.RequestInsertion(e);
        }

        public TextArea TextArea { get; }

        public CompletionList CompletionList { get; }
    }
}
