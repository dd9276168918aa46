// Stand-in for AvalonEdit's editor: a WPF TextBox (the text area) showing a TextDocument; no highlighting or folding is drawn.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : ContentControl
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(TextDocument), typeof(TextEditor),
            new FrameworkPropertyMetadata(null, (d, e) => ((TextEditor)d).OnDocumentChanged((TextDocument)e.NewValue)));

        public TextEditor()
        {
            TextArea = new TextArea();
            Content = TextArea;
            Document = new TextDocument();
        }

        public event EventHandler DocumentChanged;

        public TextArea TextArea { get; }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        /// <summary>
        /// A plain property here that colors nothing; in AvalonEdit setting it installs
        /// highlighting.
        /// </summary>
        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        /// <summary>
        /// Read-only here; AvalonEdit's CaretOffset can also be set to move the caret.
        /// </summary>
        public int CaretOffset => TextArea.CaretIndex;

        public string SelectedText => TextArea.SelectedText;

        private void OnDocumentChanged(TextDocument document)
        {
            TextArea.Document = document;
            DocumentChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>The editable text; keeps its Document in step with what is typed and what the document is given.</summary>
    public class TextArea : TextBox
    {
        private TextDocument document;

        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            PreviewTextInput += (s, e) => TextEntering?.Invoke(this, e);
            TextChanged += (s, e) =>
            {
                if (document != null && document.Text != Text) document.Text = Text;
            };
        }

        public event TextCompositionEventHandler TextEntering;

        public event TextCompositionEventHandler TextEntered;

        public TextDocument Document
        {
            get { return document; }
            set
            {
                if (document != null) document.TextChanged -= OnDocumentTextChanged;
                document = value;
                if (document != null) document.TextChanged += OnDocumentTextChanged;
                Text = document?.Text ?? string.Empty;
            }
        }

        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            TextEntered?.Invoke(this, e);
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            if (Text != document.Text) Text = document.Text;
        }
    }
}

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        private string text;

        public TextDocument() : this(string.Empty) { }

        public TextDocument(string initialText)
        {
            text = initialText ?? string.Empty;
        }

        public event EventHandler<DocumentChangeEventArgs> Changed;

        public event EventHandler TextChanged;

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                // These arguments carry no offset, removed or inserted text, unlike AvalonEdit's.
                Changed?.Invoke(this, new DocumentChangeEventArgs());
                TextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int TextLength => text.Length;

        public char GetCharAt(int offset) => text[offset];
    }

    public class DocumentChangeEventArgs : EventArgs { }
}

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    /// <summary>The stand-in editor draws no highlighting, so only registered definitions are known.</summary>
    public class HighlightingManager
    {
        private readonly System.Collections.Generic.Dictionary<string, IHighlightingDefinition> definitions = new System.Collections.Generic.Dictionary<string, IHighlightingDefinition>();

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        /// <summary>
        /// Built-in names such as XML give null here; AvalonEdit ships built-in definitions.
        /// </summary>
        public IHighlightingDefinition GetDefinition(string name) => name != null && definitions.TryGetValue(name, out var definition) ? definition : null;

        /// <summary>
        /// The extensions are ignored here; AvalonEdit also maps them to the definition.
        /// </summary>
        public void RegisterHighlighting(string name, string[] extensions, IHighlightingDefinition highlighting) => definitions[name] = highlighting ?? throw new ArgumentNullException(nameof(highlighting));
    }
}

namespace ICSharpCode.AvalonEdit.Search
{
    /// <summary>The stand-in editor has no search bar; TextBox keeps its own find-free editing.</summary>
    public class SearchPanel
    {
        /// <summary>
        /// Nothing is attached to the text area, so no search bar opens, unlike AvalonEdit.
        /// </summary>
        public static SearchPanel Install(Editing.TextArea textArea) => new SearchPanel();
    }
}
