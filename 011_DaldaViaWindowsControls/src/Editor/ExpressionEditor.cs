using System.Windows;

namespace DaldaVia.Windows.Controls.Editor
{
    /// <summary>
<<<<<<< HEAD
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
=======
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
>>>>>>> calendar
            };
        }

        public string SourceCode
        {
<<<<<<< HEAD
            get { return (string)GetValue(SourceCodeProperty); }
            set { SetValue(SourceCodeProperty, value); }
        }

        private void OnSourceCodeChanged(string text)
        {
            if (this.Document.Text != (text ?? string.Empty))
                this.Document.Text = text;
=======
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
>>>>>>> calendar
        }
    }

    /// <summary>
<<<<<<< HEAD
    /// Editor of a TCQL expression or statement.
=======
    /// The editor of TCQL expressions.
>>>>>>> calendar
    /// </summary>
    public class TCQLExpressionEditor : ExpressionEditor
    {
    }
}
