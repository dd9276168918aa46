/*
 * A view for writing and running TCQL statements, created as a new instance on each request. The
 * constructor builds an Execute command binding that hands execution and its enabled state to the
 * view model. It registers that binding with the view model's Save and Save As bindings and with
 * the result list's own bindings. It also copies the editor's selected text into the view model,
 * so the view model can use it when executing. OnClosed clears these bindings and handlers.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls.ModelEntityControls;
using System.Windows;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TcqlView : DocumentView
    {
        public CommandBinding ExecuteCommandBinding { get; private set; }
        public TcqlViewModel ViewModel => (TcqlViewModel)Model;

        [ImportingConstructor]
        public TcqlView(TcqlViewModel model)
            : base(model)
        {
            Resources.Add("ViewModel", model);
            // Execute only delegates: ExecuteTCQLStatement runs the statement, and
            // CanExecuteTCQLStatement decides whether the command is enabled.
            ExecuteCommandBinding = new CommandBinding(DaldaViaCommands.Execute,
                (o, e) =>
                    ((TcqlViewModel)Model).ExecuteTCQLStatement(),
                (o, e) =>
                {
                    e.CanExecute = ((TcqlViewModel)Model).CanExecuteTCQLStatement();
                });
            CommandBindings.Add(model.SaveCommandBinding);
            CommandBindings.Add(model.SaveAsCommandBinding);
            CommandBindings.Add(ExecuteCommandBinding);

            Model = model;
            DataContext = model;

            InitializeComponent();

            // setup events
            TCQLTextBox.TextArea.SelectionChanged += TCQLTextBox_SelectionChanged;

            // When the result list raises RequerySuggested, the whole statement is run again.
            TCQLStatmentResultList.RequerySuggested += (o, e) =>
            {
                ((TcqlViewModel)Model).ExecuteTCQLStatement();
            };

            Loaded += (o, e) =>
            {
                TCQLTextBox.Focus();
            };

            // Copying the result list's bindings onto the view lets commands routed to this view
            // be handled by them as well.
            CommandBindings.AddRange(TCQLStatmentResultList.CommandBindings);
        }

        /// <summary>
        /// Closes the result list first, then removes the editor's input bindings, the selection
        /// handler and all command bindings.
        /// </summary>
        public override void OnClosed()
        {
            TCQLStatmentResultList.OnClosed();
            TCQLTextBox.TextArea.InputBindings.Clear();
            TCQLTextBox.TextArea.SelectionChanged -= TCQLTextBox_SelectionChanged;
            CommandBindings.Clear();
            base.OnClosed();
        }

        private void TCQLTextBox_SelectionChanged(object sender, EventArgs e)
        {
            ((TcqlViewModel)Model).SelectedScript = TCQLTextBox.SelectedText;
        }
    }
}
