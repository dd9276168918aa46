/*
 * Editor for TCQL statements that does not run them itself: executing copies the selected text, or
 * the whole document when nothing is selected, into Query. A change notification on Query is what
 * reports the statement to run. Saving uses the base file handling with a .tcql save dialog.
 */
using System.ComponentModel.Composition;
using ICSharpCode.AvalonEdit.Document;
using Microsoft.Win32;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class TcqlViewModel : SaveableScriptViewModel
    {
        private string query;

        public TcqlViewModel()
        {
            Title = Properties.Resources.TCQL_Title;
        }

        public string Query
        {
            get { return query; }

            set { query = value; OnPropertyChanged("Query"); }
        }

        public bool CanExecuteTCQLStatement()
        {
            return !string.IsNullOrEmpty(ScriptDocument.Text);
        }

        public void ExecuteTCQLStatement()
        {
            // An empty document leaves Query untouched.
            if (!string.IsNullOrEmpty(ScriptDocument.Text))
            {
                var script = SelectedScript;
                if (string.IsNullOrEmpty(script))
                    script = ScriptDocument.Text;
                // Running the same statement twice alternates a trailing space, so Query always
                // gets a new value: "select x" becomes "select x ", and a third run sets "select
                // x" again.
                if (Query == script)
                    Query = script + " ";
                else
                    Query = script;
            }
        }

        public override void SaveAs()
        {
            var dialog = new SaveFileDialog()
            {
                AddExtension = true,
                DefaultExt = ".tcql",
                Filter = Properties.Resources.TCQL_SaveTCQLFilter,
                Title = Properties.Resources.TCQL_SaveTCQLTitle,
            };
            dialog.FileOk += (sender, e) =>
            {
            };
            var result = dialog.ShowDialog();
            var fileName = dialog.FileName;
            // The file is written only when the dialog returns true.
            if (result.HasValue && result.Value)
                Save(fileName);
        }
    }
}
