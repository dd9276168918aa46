/*
 * Shows the dialog for adding a validation rule to a model entity, built by the container with its
 * own NewModelEntityValidationModel as Model and data context.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    /// <summary>
    /// Interaction logic for NewModelEntityValidation.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelEntityValidation : Dialog
    {
        [ImportingConstructor]
        public NewModelEntityValidation(NewModelEntityValidationModel model)
        {
            InitializeComponent();

            DataContext = model;
            Model = model;

            // The command is always executable, so the check happens on execute: Validator.Error
            // runs over this dialog, and only a null result sets the dialog result to true;
            // otherwise nothing changes.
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

        public NewModelEntityValidationModel Model { get; private set; }
    }
}
