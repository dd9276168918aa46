using System.Windows;

namespace DaldaVia.Windows.Controls.Editor
{
    /// <summary>
    /// A code editor whose text is the bindable SourceCode (an expression).
    /// </summary>
    public class ExpressionEditor : CodeEditor
    {
        public static readonly DependencyProperty SourceCodeProperty =
            DependencyProperty.Register("SourceCode", typeof(string), typeof(ExpressionEditor), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSourceCodeChanged));

        public ExpressionEditor()
        {
            this.Document.TextChanged += (s, e) =>
            {
                if (this.SourceCode != this.Document.Text)
                {
                    this.SourceCode = this.Document.Text;
                }
            };
        }

        public string SourceCode
        {
            get { return (string)this.GetValue(SourceCodeProperty); }
            set { this.SetValue(SourceCodeProperty, value); }
        }

        private static void OnSourceCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (ExpressionEditor)d;
            var text = (string)e.NewValue ?? string.Empty;
            if (editor.Document.Text != text)
            {
                editor.Document.Text = text;
            }
        }
    }

    /// <summary>
    /// The editor of TCQL expressions.
    /// </summary>
    public class TCQLExpressionEditor : ExpressionEditor
    {
    }
}
