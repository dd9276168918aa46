/*
 * Hosts the dialog for entering a new model entity permission, with an injected
 * NewModelEntityPermissionModel as both DataContext and Model. After InitializeComponent, the
 * constructor installs the model's always-executable submit command, which sets the dialog result
 * to true only when Validator.Error returns null for this dialog.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    using System.ComponentModel.Composition;

    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;
    using DaldaVia.Windows.Controls;

    /// <summary>
    /// Dialog for creating a new permission of a model entity.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelEntityPermission : Dialog
    {
        [ImportingConstructor]
        public NewModelEntityPermission(NewModelEntityPermissionModel model)
        {
            this.InitializeComponent();

            this.DataContext = model;

            this.Model = model;

            // Set the ok-action
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(
                o => true,
                o =>
                {
                    if (DaldaVia.UI.Common.Validator.Error(this) == null)
                    {
                        this.SetDialogResult(true);
                    }
                });
        }

        public NewModelEntityPermissionModel Model { get; private set; }
    }
}
