/*
 * Task-area view for the signal tracker manager, which binds to the shared manager view model and
 * wires its pause, start and stop command bindings into the control.
 */
using System.ComponentModel.Composition;
using DaldaVia.SignalTracker;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.SignalTracker
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SignalTrackerManagerView : ModuleView
    {
        private SignalTrackerManagerViewModel model;

        [ImportingConstructor]
        public SignalTrackerManagerView(SignalTrackerManagerViewModel model)
        {
            // Bindings are registered before the XAML loads, so commands used by its controls
            // already have handlers on this element.
            CommandBindings.Add(model.PauseCommandBinding);
            CommandBindings.Add(model.StartCommandBinding);
            CommandBindings.Add(model.StopCommandBinding);
            InitializeComponent();
            DataContext = model;
            this.model = model;
            Resources.Add("ViewModel", model);
        }
    }
}
