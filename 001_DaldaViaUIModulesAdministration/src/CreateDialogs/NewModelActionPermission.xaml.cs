/*
 * Hosts the dialog for entering a new model action permission, with an injected
 * NewModelActionPermissionModel used as both Model and DataContext. InitializeComponent runs
 * first; then the constructor installs the model's submit command, always executable, which sets
 * the dialog result to true only when Validator.Error returns null for this dialog.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    using System.ComponentModel.Composition;

    using DaldaVia.Windows.Controls;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;

    /// <summary>
    /// Dialog for creating a new permission of a model action.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewModelActionPermission : Dialog
    {
        [ImportingConstructor]
        public NewModelActionPermission(NewModelActionPermissionModel model)
        {
            this.InitializeComponent();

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
        }

        public NewModelActionPermissionModel Model { get; private set; }
    }
}
