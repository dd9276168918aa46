/*
 * Shows the new-condition dialog for a model action, built by the container with its own
 * NewModelActionConditionModel as Model and binding source. The data context is set before
 * InitializeComponent, so bindings created while the XAML loads already see the model. Its
 * SubmitDialogCommand is always executable and sets a true dialog result only when Validator.Error
 * returns null.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    /// <summary>
    /// Interaction logic for NewModelActionCondition.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelActionCondition : Dialog
    {
        [ImportingConstructor]
        public NewModelActionCondition(NewModelActionConditionModel model)
        {
            this.Model = model;
            DataContext = model;

            InitializeComponent();

            Model.SubmitDialogCommand = new DelegateCommand<object>(
                (o) => { return true; },
                (o) =>
                    {
                        if (Validator.Error(this) == null)
                        {
                            this.SetDialogResult(true);
                        }
                    });
        }

        public NewModelActionConditionModel Model { get; private set; }
    }
}
