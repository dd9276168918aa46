using System.ComponentModel.Composition;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Ribbon tab of the administration module: its buttons send the administration commands to
    /// the object explorer and the editor commands to the active pane; Actions runs model actions.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class AdministrationRibbonTabView
    {
        [ImportingConstructor]
        public AdministrationRibbonTabView(AdministrationRibbonTabViewModel model)
        {
            InitializeComponent();

            this.DataContext = model;
            this.Model = model;
        }

        public AdministrationRibbonTabViewModel Model { get; private set; }
    }
}
