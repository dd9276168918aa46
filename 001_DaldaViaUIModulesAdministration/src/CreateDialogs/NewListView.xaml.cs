/*
 * Dialog for creating a list, built per request through MEF; the submit command placed on its view
 * model sets a true dialog result only when Validator.Error returns null.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewListView : Dialog
    {
        [ImportingConstructor]
        public NewListView(NewListViewModel model)
        {
            this.InitializeComponent();
            this.Model = model;
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
            {
                if (Validator.Error(this) == null)
                    this.SetDialogResult(true);
            });
            // Set last so that bindings read from this DataContext see a view model whose submit
            // command already exists.
            this.DataContext = model;
        }

        public NewListViewModel Model { get; private set; }
    }
}
