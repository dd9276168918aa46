/*
 * A view created by MEF as a new instance for each import; its view model is injected, becomes the
 * DataContext for bindings and stays reachable through Model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;

namespace DaldaVia.UI.Modules.Navigation
{
    /// <summary>
    /// Interaction logic for NavigationRibbonTabView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NavigationRibbonTabView
    {
        /// <summary>
        /// InitializeComponent runs before the model is assigned, so bindings resolve only once
        /// DataContext is set below.
        /// </summary>
        [ImportingConstructor]
        public NavigationRibbonTabView(NavigationRibbonTabViewModel model)
        {
            InitializeComponent();

            this.DataContext = model;
            this.Model = model;
        }

        public NavigationRibbonTabViewModel Model { get; private set; }
    }
}
