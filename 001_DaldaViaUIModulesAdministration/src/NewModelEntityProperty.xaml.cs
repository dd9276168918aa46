/*
 * Dialog for adding a property to a model entity, created by MEF with its own
 * NewModelEntityPropertyModel. The constructor sets that view model as data context and installs a
 * submit command that closes the dialog with a true result only when Validator.Error reports no
 * error on the view.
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
    public partial class NewModelEntityProperty :Dialog
    {
        [ImportingConstructor]
        public NewModelEntityProperty(NewModelEntityPropertyModel model)
        {
            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model;
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(
                    (o) => true,
                    (o) =>
                    {
                        // A null result is the only case that ends the dialog; any error keeps it
                        // open.
                        var error = Validator.Error(this);

                        if (error == null)
                        {
                            this.SetDialogResult(true);
                        }
                    });
            
        }

        public NewModelEntityPropertyModel Model { get; private set; }
    }
}
