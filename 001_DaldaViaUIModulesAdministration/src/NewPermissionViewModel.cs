/*
 * View model for creating a permission: a name and a permission type, both raising change
 * notifications when set. PermissionTypes supplies the identifiers of model-level permission types
 * for selection. Validate checks only the name, requiring it, requiring identifier syntax and
 * rejecting names already in the model's Permissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data.Security;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.Data.DataModel;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class NewPermissionViewModel : ViewModel
    {
        private string name;
        private PermissionType permissionType;
        public NewPermissionViewModel()
        {
        }

        #region properties

        public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                // The change is raised after the field is stored, so bindings that re-read Name
                // see the new value.
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }

        public PermissionType PermissionType
        {
            get
            {
                return this.permissionType;
            }
            set
            {
                this.permissionType = value;
                this.OnPropertyChanged("PermissionType");
            }
        }

        /// <summary>
        /// The caller must set this before a non-empty, valid Name is validated, because the
        /// uniqueness check reads the model through it.
        /// </summary>
        public DataContextConnection DataContextConnection { get; set; }
       
        #endregion properties
        
        /// <summary>
        /// The list is rebuilt on every get, keeping only entries whose Target is
        /// PermissionTarget.Model and returning each Identifier as a string.
        /// </summary>
        public IEnumerable<string> PermissionTypes
        {
            get
            {
                var allowedtypes = PermissionTypeInfo.GetInformation().Where(pt => pt.Target == PermissionTarget.Model);
                return from tp in allowedtypes select tp.Identifier.ToString();
            }
        }

        /// <summary>
        /// Only Name is validated; PermissionType has no rule here, so Validate("PermissionType")
        /// returns an empty string. The name checks stop at the first failure: an empty Name
        /// returns NewPermission_NameRequired without touching DataContextConnection.
        /// </summary>
        protected override string Validate(string property)
        {
            var result = string.Empty;
            if (property == "Name" || String.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(Name))
                { result = Resources.NewPermission_NameRequired; }
                else if (!DaldaVia.UI.Common.ModelElementExtensions.IsValidIdentifier(Name))
                { result = Resources.NewPermission_NameNotValid; }
                else if (this.DataContextConnection.DataContext.Model.Permissions.Contains(Name))
                { result = Resources.NewPermission_NamedSetDefinitionAlreadyExists; }
            }
            return result;
        }
    }
}
