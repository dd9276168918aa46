/*
 * Hosts the dialog for entering a new list permission, with an injected NewListPermissionModel
 * used as both Model and DataContext. The constructor installs the model's submit command, which
 * is always executable and sets the dialog result to true only when Validator.Error returns null
 * for this dialog.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    using System.ComponentModel.Composition;

    using DaldaVia.Windows.Controls;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;

    /// <summary>
    /// Dialog for creating a new permission of a list.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewListPermission : Dialog
    {
        [ImportingConstructor]
        public NewListPermission(NewListPermissionModel model)
        {
            this.Model = model;

            this.DataContext = model;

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

            this.InitializeComponent();
        }

        public NewListPermissionModel Model { get; private set; }
    }
}
