/*
 * Document view for editing a named set definition, exported through MEF as a fresh instance per
 * import. The constructor exposes its view model as both DataContext and resource and routes the
 * save and execute commands to it. It also focuses the query text box once it loads, and publishes
 * a window-removal event when the model raises TriggerClose.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Interaction logic for NamedSetDefinitionEditorView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NamedSetDefinitionEditorView : DocumentView
    {
        [ImportingConstructor]
        public NamedSetDefinitionEditorView(NamedSetDefinitionEditorViewModel model)
            : base(model)
        {
            // Added before InitializeComponent so that XAML lookups of the ViewModel resource can
            // resolve while the markup loads.
            Resources.Add("ViewModel", model);
            this.DataContext = model;
            Model = model;
            InitializeComponent();

            this.CommandBindings.Add(model.SaveCommandBinding);

            TCQLTextBox.Loaded += (o, e) =>
            {
                ((UIElement)o).Focus();
            };

            this.CommandBindings.Add(new System.Windows.Input.CommandBinding(DaldaViaCommands.Execute, (o, e) =>
            {
                ViewModel.ExecuteQuery();
            }));

            model.TriggerClose += (o, e) =>
            {
                // The view itself is the event payload, identifying which window to remove.
                EventAggregator.Instance.GetEvent<RemoveWindowEvent>().Publish(this);
            };
        }

        /// <summary>
        /// Hides the base ViewModel with a typed cast of Model, which was set to the imported view
        /// model in the constructor.
        /// </summary>
        public new NamedSetDefinitionEditorViewModel ViewModel { get { return (NamedSetDefinitionEditorViewModel)Model; } }
    }
}
