/*
 * Dialog for adding a condition to a model action, created by MEF with its own
 * NewModelActionConditionModel. The model and data context are set before InitializeComponent, so
 * they are already in place while the markup loads. The submit command closes the dialog with a
 * true result only when Validator.Error finds no error on the view.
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
    public partial class NewModelActionCondition :Dialog
    {
        [ImportingConstructor]
        public NewModelActionCondition(NewModelActionConditionModel model)
        {
            Model = model;
            this.DataContext = model;
            this.InitializeComponent();

            this.Model.SubmitDialogCommand = new DelegateCommand<object>(
                    (o) => true,
                    (o) =>
                    {
                        var error = Validator.Error(this);

                        if (error == null)
                        {
                            this.SetDialogResult(true);
                        }
                    });
        }
        public NewModelActionConditionModel Model { get; private set; }
    }
}
