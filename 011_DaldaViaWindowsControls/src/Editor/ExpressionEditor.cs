using System.Windows;

namespace DaldaVia.Windows.Controls.Editor
{
    /// <summary>
    /// Code editor of one expression; SourceCode is its text, for binding (two-way by default).
    /// </summary>
    public class ExpressionEditor : CodeEditor
    {
        public static readonly DependencyProperty SourceCodeProperty = DependencyProperty.Register("SourceCode", typeof(string), typeof(ExpressionEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ExpressionEditor)d).OnSourceCodeChanged((string)e.NewValue)));

        public ExpressionEditor()
        {
            this.Document.TextChanged += (o, e) =>
            {
                if (this.SourceCode != this.Document.Text)
                    this.SourceCode = this.Document.Text;
            };
        }

        public string SourceCode
        {
            get { return (string)GetValue(SourceCodeProperty); }
            set { SetValue(SourceCodeProperty, value); }
        }

        private void OnSourceCodeChanged(string text)
        {
            if (this.Document.Text != (text ?? string.Empty))
                this.Document.Text = text;
        }
    }

    /// <summary>
    /// Editor of a TCQL expression or statement.
    /// </summary>
    public class TCQLExpressionEditor : ExpressionEditor
    {
    }
}
