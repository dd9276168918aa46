/*
 * Dialog for defining a new relation on a model entity, created by MEF with its own
 * NewModelEntityRelationModel. The constructor makes that view model the data context and installs
 * a submit command that sets a true dialog result only when Validator.Error finds no error on the
 * view.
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
    public partial class NewModelEntityRelation :Dialog
    {
        [ImportingConstructor]
        public NewModelEntityRelation(NewModelEntityRelationModel model)
        {
            this.InitializeComponent();
            this.DataContext = model;
            this.Model = model; 
            
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(
                    (o) => true,
                    (o) => 
                    {
                        // Any error leaves the dialog open with no result set.
                        var error = Validator.Error(this);

                        if (error == null)
                        {

                            this.SetDialogResult(true);
                        }
                    });
            
        }

        public NewModelEntityRelationModel Model { get; private set; }
    }
}
