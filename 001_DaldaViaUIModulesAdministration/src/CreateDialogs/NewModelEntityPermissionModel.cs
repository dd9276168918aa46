/*
 * Holds the state behind the new model entity permission dialog: the target entity, the typed name
 * and a parent element selected from PossibleParents. Assigning ModelEntity rebuilds
 * PossibleParents from that entity, its properties and its relations. Validate checks the name as
 * the sibling dialogs do and also requires a selected parent.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;

    using DaldaVia.Data.DataModel;
    using DaldaVia.UI.Modules.Administration.Properties;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.Windows.Controls;
    using DaldaVia.UI.Common;

    /// <summary>
    /// Viewmodel for <see cref="NewModelEntityPermission"/>.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityPermissionModel : ViewModel
    {
        private string permissionName;
        private ModelEntityBase modelEntity;
        private ModelElement selectedParent;

        /// <summary>
        /// The collection is created once here and never replaced; the ModelEntity setter clears
        /// and refills this same instance.
        /// </summary>
        public NewModelEntityPermissionModel()
        {
            this.PossibleParents = new ObservableCollection<ModelElement>();
        }

        public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

        public ModelEntityBase ModelEntity
        {
            get
            {
                return this.modelEntity;
            }

            set
            {
                this.modelEntity = value;

                // Clearing first stops a reassigned entity from leaving the previous entity's
                // elements behind. The order is the entity, then its properties, then its
                // relations: an entity with two properties and one relation yields four entries.
                // The value must not be null, because its members are read here.
                this.PossibleParents.Clear();
                this.PossibleParents.Add(this.ModelEntity);

                this.ModelEntity.Properties.ToList().ForEach(p => this.PossibleParents.Add(p));
                this.ModelEntity.Relations.ToList().ForEach(r => this.PossibleParents.Add(r));

                this.OnPropertyChanged("ModelEntity");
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

        public ModelElement SelectedParent
        {
            get
            {
                return this.selectedParent;
            }

            set
            {
                this.selectedParent = value;
                this.OnPropertyChanged("SelectedParent");
            }
        }

        public ObservableCollection<ModelElement> PossibleParents { get; private set; }

        protected override string Validate(string property)
        {
            string error = string.Empty;

            if (property == "PermissionName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.PermissionName))
                {
                    error = Resources.NewModelEntityPermission_NameRequired;
                }
                else if (!this.PermissionName.IsValidIdentifier())
                {
                    error = Resources.NewModelEntityPermission_NameNotValid;
                }
                else if (this.ModelEntity.Permissions.Contains(this.PermissionName) || this.ModelEntity.Permissions.Contains("USR_" + this.PermissionName))
                {
                    error = Resources.NewModelEntityPermission_PermissionAlreadyExists;
                }
            }

            // The parent check runs only when the name checks found nothing, so whole-object
            // validation reports a name error ahead of a missing parent. Validating SelectedParent
            // alone skips the name block and comes straight here.
            if (string.IsNullOrEmpty(error))
            {
                if (property == "SelectedParent" || string.IsNullOrEmpty(property))
                {
                    if (this.SelectedParent == null)
                    {
                        error = Resources.NewModelEntityPermission_ParentRequired;
                    }
                }
            }

            return error;
        }
    }
}
