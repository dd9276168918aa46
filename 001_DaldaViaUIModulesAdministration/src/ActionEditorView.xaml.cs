/*
 * Builds the action editor around its imported view model. The model becomes the "ViewModel"
 * resource and the data context before the markup loads. The view then hands it the localization
 * grid's view model and the Save binding.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Editor of a model action's script and localizations.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ActionEditorView : DocumentView
    {
        [ImportingConstructor]
        public ActionEditorView(ActionEditorViewModel model)
            : base(model)
        {
            Resources.Add("ViewModel", model);
            Model = model;
            DataContext = model;

            InitializeComponent();

            // The model's Action setter and Prepare both use this grid without a null check, so it
            // has to be set here first.
            model.LocalizationGridViewModel = LocalizationGrid.ViewModel;
            CommandBindings.Add(model.SaveCommandBinding);
        }

        public ActionEditorViewModel ViewModel => (ActionEditorViewModel)Model;
    }
}
