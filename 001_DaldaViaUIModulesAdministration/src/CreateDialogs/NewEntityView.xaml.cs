/*
 * Dialog for naming a new entity, created fresh through MEF with its own view model; it binds that
 * model and gives it a submit command that closes the dialog as accepted after validation passes.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewEntityView : Dialog
    {
        [ImportingConstructor]
        public NewEntityView(NewEntityViewModel model)
        {
            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model;
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
            {
                // Validator.Error on this view must return null for a true result; otherwise
                // submitting does nothing and the dialog stays open for correction.
                if (Validator.Error(this) == null)
                    this.SetDialogResult(true);
            });
        }

        public NewEntityViewModel Model { get; private set; }
    }
}
