/*
 * Backs a modal dialog for naming a new permission on an entity view. The view takes its view
 * model from composition and sets it as data context. It also gives the view model a submit
 * command, all before InitializeComponent runs. The caller must set EntityView before validation
 * runs, since the duplicate check reads that view's Permissions.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewFormPermission : Dialog
    {
        [ImportingConstructor]
        public NewFormPermission(NewFormPermissionModel model)
        {
            this.Model = model;
            this.DataContext = model;

            // Submit is always enabled. It closes the dialog with a true result only when
            // Validator.Error finds nothing on this view.
            this.Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
            {
                if (Validator.Error(this) == null)
                {
                    this.SetDialogResult(true);
                }
            });

            this.InitializeComponent();
        }

        public NewFormPermissionModel Model { get; private set; }
    }

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewFormPermissionModel : ViewModel
    {
        private EntityView entityView;

        private string permissionName;

        public NewFormPermissionModel()
        {
        }

        public ICommand SubmitDialogCommand { get; set; }

        public EntityView EntityView
        {
            get
            {
                return this.entityView;
            }

            set
            {
                this.entityView = value;
                this.OnPropertyChanged(nameof(EntityView));
            }
        }

        public string PermissionName
        {
            get { return this.permissionName; }
            set { this.permissionName = value; this.OnPropertyChanged("PermissionName"); }
        }

        protected override string Validate(string property)
        {
            string result = string.Empty;

            // The checks run in order and the first failure wins: an empty name, then a name that
            // is not a valid identifier, then a name already among the view's permissions, either
            // as given or with the USR_ prefix. For example, "Approve" is rejected if
            // "USR_Approve" already exists. A null or empty property name also runs these checks.
            if (property == "PermissionName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.PermissionName))
                {
                    result = Resources.NewModelActionPermission_NameRequired;
                }
                else if (!this.PermissionName.IsValidIdentifier())
                {
                    result = Resources.NewModelActionPermission_NameNotValid;
                }
                else if (this.EntityView.Permissions.Contains(this.PermissionName) || this.EntityView.Permissions.Contains("USR_" + this.PermissionName))
                {
                    result = Resources.NewModelActionPermission_PermissionAlreadyExists;
                }
            }

            return result;
        }
    }
}
