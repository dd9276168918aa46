/*
 * Holds the state behind the new model action permission dialog: the ModelAction the permission
 * belongs to and the typed name, both raising change notifications when set. Validate applies the
 * required, identifier and duplicate checks to the name and returns an empty string when none
 * fails.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    using System.ComponentModel.Composition;

    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.UI.Modules.Administration.Properties;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.Windows.Controls;
    using DaldaVia.UI.Common;

    /// <summary>
    /// Viewmodel for <see cref="NewModelActionPermission"/>.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelActionPermissionModel : ViewModel
    {
        private ModelAction modelAction;
        private string permissionName;

        public NewModelActionPermissionModel()
        {
        }

        public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

        public ModelAction ModelAction
        {
            get
            {
                return this.modelAction;
            }

            set
            {
                this.modelAction = value;
                this.OnPropertyChanged("ModelAction");
            }
        }

        public string PermissionName
        {
            get
            {
                return this.permissionName;
            }

            set
            {
                this.permissionName = value;
                this.OnPropertyChanged("PermissionName");
            }
        }

        /// <summary>
        /// Only PermissionName or a null or empty property name (whole-object validation) triggers
        /// the checks; other properties yield an empty string. The checks stop at the first
        /// failure, in the order required, identifier form, duplicate. ModelAction must be set
        /// before a valid name reaches the duplicate check.
        /// </summary>
        protected override string Validate(string property)
        {
            string error = string.Empty;

            if (property == "PermissionName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.PermissionName))
                {
                    error = Resources.NewModelActionPermission_NameRequired;
                }
                else if (!this.PermissionName.IsValidIdentifier())
                {
                    error = Resources.NewModelActionPermission_NameNotValid;
                }
                else if (this.ModelAction.Permissions.Contains(this.PermissionName) || this.ModelAction.Permissions.Contains("USR_" + this.PermissionName))
                {
                    // Existing names match either bare or with the USR_ prefix, so Save is refused
                    // when Permissions contains Save or USR_Save.
                    error = Resources.NewModelActionPermission_PermissionAlreadyExists;
                }
            }

            return error;
        }
    }
}
