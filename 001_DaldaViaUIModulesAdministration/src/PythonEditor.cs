using System;
using DaldaVia.Windows.Controls.Editor;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Code editor for Python scripts and bindings; TextChanged tells when the text was edited.
    /// </summary>
    public class PythonEditor : CodeEditor
    {
        public PythonEditor()
        {
            this.TextArea.TextChanged += (o, e) => this.TextChanged?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler TextChanged;

        public string Text
        {
            get { return this.TextArea.Text; }
            set { this.Document.Text = value; }
        }
    }
}
