/*
 * Hosts the manager view model as the shared configuration view, both as its data context and as
 * the "ViewModel" resource.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace DaldaVia.UI.Modules.SignalTracker
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SignalTrackerConfigurationView : UserControl
    {
        private SignalTrackerManagerViewModel model;

        [ImportingConstructor]
        public SignalTrackerConfigurationView(SignalTrackerManagerViewModel model)
        {
            // The resource is added before InitializeComponent so the XAML can resolve "ViewModel"
            // while it loads.
            this.Resources.Add("ViewModel", model);
            InitializeComponent();
            DataContext = model;
            this.model = model;
        }
    }
}
