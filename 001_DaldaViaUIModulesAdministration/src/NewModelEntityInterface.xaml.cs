/*
 * Dialog for choosing an interface to add to a model entity, created by MEF with its own
 * NewModelEntityInterfaceModel. The constructor binds that view model as data context and gives it
 * a submit command that sets a true dialog result only when Validator.Error finds nothing wrong on
 * the view.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelEntityInterface :Dialog
    {
        [ImportingConstructor]
        public NewModelEntityInterface(NewModelEntityInterfaceModel model)
        {
            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model;
            
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(
                    (o) => true,
                    (o) => 
                    {
                        // When an error is found, the command returns and the dialog stays open.
                        var error = Validator.Error(this);

                        if (error == null)
                        {

                            this.SetDialogResult(true);
                        }
                    });
            
        }

        public NewModelEntityInterfaceModel Model { get; private set; }
    }
}
