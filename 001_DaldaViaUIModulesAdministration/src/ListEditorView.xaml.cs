/*
 * Builds the list editor around its imported view model. The model is the resource and the data
 * context before the markup loads, and its Save binding is registered on the view. EntityView
 * passes straight through to the view model, whose setter loads the list's markup.
 */
using System.ComponentModel.Composition;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Editor of a list's markup.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ListEditorView : DocumentView
    {
        [ImportingConstructor]
        public ListEditorView(ListEditorViewModel model)
            : base(model)
        {
            Resources.Add("ViewModel", model);
            Model = model;
            DataContext = model;

            InitializeComponent();

            CommandBindings.Add(model.SaveCommandBinding);
        }

        public ListEditorViewModel ViewModel => (ListEditorViewModel)Model;

        public EntityView EntityView
        {
            get { return ViewModel.EntityView; }
            set { ViewModel.EntityView = value; }
        }
    }
}
