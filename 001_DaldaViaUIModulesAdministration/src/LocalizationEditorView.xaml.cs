/*
 * Builds the localization editor around its imported view model. The model becomes the resource
 * and the data context before the markup loads. The view then gives it the grid's view model and
 * registers the Save binding.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Editor of all localizations of a connection.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LocalizationEditorView : DocumentView
    {
        [ImportingConstructor]
        public LocalizationEditorView(LocalizationEditorViewModel model)
            : base(model)
        {
            Resources.Add("ViewModel", model);
            Model = model;
            DataContext = model;

            InitializeComponent();

            // Prepare uses this grid without a null check, so the grid must be assigned before
            // Prepare is called.
            model.LocalizationGridViewModel = LocalizationGrid.ViewModel;
            CommandBindings.Add(model.SaveCommandBinding);
        }

        public LocalizationEditorViewModel ViewModel => (LocalizationEditorViewModel)Model;
    }
}
