/*
 * Ribbon tab whose bindings resolve against the shared manager view model.
 */
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Modules.SignalTracker
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SignalTrackerRibbonTabView : RadRibbonTab
    {
        [ImportingConstructor]
        public SignalTrackerRibbonTabView(SignalTrackerManagerViewModel model)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings get this model.
            DataContext = model;
        }
    }
}
