/*
 * Dialog for adding a validation rule to a model entity, created by MEF with its own
 * NewModelEntityValidationModel. The constructor binds that view model as data context and gives
 * it a submit command that closes the dialog with a true result only when Validator.Error finds no
 * error on the view.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Common;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelEntityValidation :Dialog
    {
        [ImportingConstructor]
        public NewModelEntityValidation(NewModelEntityValidationModel model)
        {
            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model; 
            
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(
                    (o) => true,
                    (o) => 
                    {
                        // Because the condition is compiled during validation, a formula that does
                        // not compile keeps the dialog open here.
                        var error = Validator.Error(this);

                        if (error == null)
                        {
                            this.SetDialogResult(true);
                        }
                    });
            
        }

        public NewModelEntityValidationModel Model { get; private set; }
    }
}
