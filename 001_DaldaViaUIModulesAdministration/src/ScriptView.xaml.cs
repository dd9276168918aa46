/*
 * Script editor view that builds the Execute binding itself. It registers that binding with the
 * view model's Save, Save As and clear-output bindings before the markup loads. Afterwards it
 * copies the editor's selection into the view model and focuses the editor once loaded.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Python script editor: Execute runs the selection (or the whole script) on the view model's
    /// connection and shows what the script printed and the sets it left.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ScriptView : DocumentView
    {
        [ImportingConstructor]
        public ScriptView(ScriptViewModel model)
            : base(model)
        {
            Resources.Add("ViewModel", model);
            model.ExecuteCommandBinding = new CommandBinding(DaldaViaCommands.Execute,
                (o, e) =>
                {
                    // With nothing selected the whole script runs. Otherwise only the selected
                    // text runs.
                    if (string.IsNullOrEmpty(model.SelectedScript))
                        model.ExecuteScript();
                    else
                        model.ExecuteScript(model.SelectedScript, true);
                },
                (o, e) => { e.CanExecute = !model.ExecutingScript && model.CanExecuteScript(); });
            CommandBindings.Add(model.SaveCommandBinding);
            CommandBindings.Add(model.SaveAsCommandBinding);
            CommandBindings.Add(model.ExecuteCommandBinding);
            CommandBindings.Add(model.ClearOutputCommandBinding);

            Model = model;
            DataContext = model;

            InitializeComponent();

            // SelectedScript follows every selection change, so Execute always sees the current
            // selection.
            ScriptTextBox.TextArea.SelectionChanged += (o, e) => { model.SelectedScript = ScriptTextBox.SelectedText; };
            Loaded += (o, e) => { ScriptTextBox.Focus(); };
        }

        public ScriptViewModel ViewModel => (ScriptViewModel)Model;
    }
}
