/*
 * Holds the state behind the new list permission dialog: the target EntityView and the name the
 * user types, each raising a change notification when set. Validate checks the name for presence,
 * identifier form and clashes with existing permissions, returning an empty string when nothing
 * fails.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    using System.ComponentModel.Composition;

    using DaldaVia.Data.DataModel;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.Windows.Controls;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Modules.Administration.Properties;

    /// <summary>
    /// Viewmodel for <see cref="NewListPermission"/>.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewListPermissionModel : ViewModel
    {
        private EntityView entityView;
        private string permissionName;

        public NewListPermissionModel()
        {
        }

        public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

        public EntityView EntityView
        {
            get
            {
                return this.entityView;
            }

            set
            {
                this.entityView = value;
                this.OnPropertyChanged("EntityView");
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
        /// A property of PermissionName, or a null or empty property name for whole-object
        /// validation, runs the name checks; any other property yields an empty string. EntityView
        /// must be set before a non-empty, valid name is checked, because its Permissions is read.
        /// </summary>
        protected override string Validate(string property)
        {
            string error = string.Empty;

            if (property == "PermissionName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.PermissionName))
                {
                    error = Resources.NewListPermission_NameRequired;
                }
                else if (!this.PermissionName.IsValidIdentifier())
                {
                    error = Resources.NewListPermission_NameNotValid;
                }
                else if (this.EntityView.Permissions.Contains(this.PermissionName) || this.EntityView.Permissions.Contains("USR_" + this.PermissionName))
                {
                    // A name clashes if it is already listed bare or with the USR_ prefix; for
                    // example, Edit is rejected when Permissions holds Edit or USR_Edit.
                    error = Resources.NewListPermission_PermissionAlreadyExists;
                }
            }

            return error;
        }
    }
}
