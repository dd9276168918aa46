/*
 * Dialog window for naming a new action, created by MEF with its own NewActionViewModel for each
 * instance. The constructor binds that view model as data context and gives it a submit command
 * that closes the dialog with a true result only when Validator.Error finds no error on the view.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewActionView :Dialog
    {
        [ImportingConstructor]
        public NewActionView(NewActionViewModel model)
        {
            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model; 
            
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(
                    (o) => true,
                    (o) => 
                    {
                        // A non-null error leaves the dialog open and does nothing else, so the
                        // user can correct the input and submit again.
                        var error = Validator.Error(this);

                        if (error == null)
                        {
                            this.SetDialogResult(true);
                        }
                    });
            
        }

        public NewActionViewModel Model { get; private set; }
        
    }
}
