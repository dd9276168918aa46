/*
 * Holds the input of the new-permission dialog: a name and a PermissionType, both raising change
 * notifications. It also exposes the identifiers of permission types that target objects, as
 * strings. Validate checks the name first: it must be non-empty, a valid identifier, and not
 * already in the model's Permissions. Only then does it check that a type other than None is
 * chosen. DataContextConnection must be set before a name reaches the duplicate check.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewPermissionViewModel : ViewModel
    {
        public NewPermissionViewModel()
        {
        }

        ICommand submitDialogCommand;
        public ICommand SubmitDialogCommand
        {
            get { return submitDialogCommand; }
            set
            {
                submitDialogCommand = value;
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }


        private PermissionType permissionType;
        public PermissionType PermissionType
        {
            get
            {
                return permissionType;
            }

            set
            {
                permissionType = value;
                OnPropertyChanged("PermissionType");
            }
        }

        DataContextConnection _dataContextConnection;
        /// <summary>
        /// A plain stored value without change notification; Validate reads the model's Permissions
        /// through it.
        /// </summary>
        public DataContextConnection DataContextConnection
        {
            get
            {
                return _dataContextConnection;
            }

            set
            {
                _dataContextConnection = value;
            }
        }

        /// <summary>
        /// Recomputed on every read. It keeps only entries whose Target is Object and returns each
        /// Identifier as text.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> PermissionTypes => PermissionTypeInfo.GetInformation().Where(pt => pt.Target == PermissionTarget.Object).Select(tp => tp.Identifier.ToString());

        protected override string Validate(string property)
        {
            var validationString = string.Empty;
            if (property == nameof(Name) || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(Name))
                {
                    validationString = Properties.Resources.NewPermission_NameRequired;
                }
                else if (!Common.ModelElementExtensions.IsValidIdentifier(Name))
                {
                    validationString = Properties.Resources.NewPermission_NameNotValid;
                }
                else if (DataContextConnection.DataContext.Model.Permissions.Contains(Name))
                {
                    validationString = Properties.Resources.NewPermission_NamedSetDefinitionAlreadyExists;
                }
            }

            // The type check also requires that no name message is set, so a missing name is
            // reported before a missing type. PermissionType.None counts as not chosen.
            if (property == nameof(PermissionType) || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(validationString) && this.PermissionType == PermissionType.None)
                {
                    validationString = Properties.Resources.NewPermission_PermissionTypeRequired;
                }
            }



            return validationString;
        }
    }
}
