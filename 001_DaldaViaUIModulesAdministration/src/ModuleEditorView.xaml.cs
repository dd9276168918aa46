/*
 * Builds the module editor around its imported view model. The model is the resource and the data
 * context before the markup loads, and its Save binding is added to the view.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Editor of a UI module object: Save stores it through the view model.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ModuleEditorView : DocumentView
    {
        [ImportingConstructor]
        public ModuleEditorView(ModuleEditorViewModel model)
            : base(model)
        {
            Resources.Add("ViewModel", model);
            Model = model;
            DataContext = model;

            InitializeComponent();

            CommandBindings.Add(model.SaveCommandBinding);
            // When the view model raises TriggerClose, the view asks to be removed by publishing
            // itself in a RemoveWindowEvent.
            model.TriggerClose += (o, e) => { EventAggregator.Instance.GetEvent<RemoveWindowEvent>().Publish(this); };
        }

        public ModuleEditorViewModel ViewModel => (ModuleEditorViewModel)Model;
    }
}
