/*
 * Lists and edits a data model's permissions as a document. Prepare picks a writable model for
 * database and server connections, or the read-only data context model otherwise. The Model setter
 * hooks the model and each of its permissions, so any property change runs Validate, which sets
 * HasChanges to IsWriteable. CreatePermission and Delete change the permission collection after a
 * dialog, and Save persists the whole model, refreshes it and publishes a ModelUpdatedEvent. When
 * the underlying model changes, OnModelHasChanged replaces Model with a newly fetched instance on
 * the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldaVia.UI.Common;
using DaldaVia.Data;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Composition;
using DaldaVia.Windows.Controls;
using DaldaVia.Data.Security;
using DaldaVia.UI.Modules.Administration.CreateDialogs;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Events;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.Common;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// View model for permissions editor.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PermissionsEditorViewModel : DocumentViewModel
    {
        #region fields
        
        /// <summary>
        /// Assign through Model so that event handlers follow this reference.
        /// </summary>
        private Data.DataModel.Model model;
        private bool isWriteable;
        private Permission selectedPermission;

        #endregion

        #region constructors
        
        /// <summary>
        /// Constructs new instance.
        /// </summary>
        public PermissionsEditorViewModel()
        {
            this.Title = Properties.Resources.PermissionsEditor_Permissions;
        }

        #endregion

        #region events

        /// <summary>
        /// Notifies when a new permission has been added.
        /// </summary>
        public event EventHandler<DataEventArgs<Permission>> PermissionAdded;

        #endregion

        #region properties
        
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public Data.DataModel.Model Model
        {
            get { return model; }
            // Handlers are removed from the old model and its permissions and added to the new
            // ones, so the replaced model no longer triggers Validate. Only permissions present at
            // this moment are hooked; CreatePermission hooks the ones it adds.
            set
            {
                // unhook old version
                if (model != null)
                {
                    model.PropertyChanged -= Model_PropertyChanged;

                    foreach (var per in model.Permissions)
                        per.PropertyChanged -= Model_PropertyChanged;
                }

                // set 
                model = value;

                // hook new version
                if (model != null)
                {
                    model.PropertyChanged += Model_PropertyChanged;

                    foreach (var per in model.Permissions)
                        per.PropertyChanged += Model_PropertyChanged;
                }

                OnPropertyChanged("Model");
            }
        }

        /// <summary>
        /// Records the connection as writable or not.
        /// </summary>
        public bool IsWriteable
        {
            get { return isWriteable; }

            set
            {
                isWriteable = value;
                OnPropertyChanged("IsWriteable");
            }
        }

        /// <summary>
        /// Gets or sets the selected permission.
        /// </summary>
        public Permission SelectedPermission
        {
            get
            {
                return selectedPermission;
            }

            set
            {
                this.selectedPermission = value;

                OnPropertyChanged("SelectedPermission");
            }
        }

        /// <summary>
        /// Gets the permission types.
        /// </summary>
        public IEnumerable<string> PermissionTypes
        {
            get
            {
                // Offers only permission types whose target is Function, as identifier strings.
                return PermissionTypeInfo.GetInformation().Where(pt => pt.Target == PermissionTarget.Function).Select(tp => tp.Identifier.ToString());
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Initialize the model and the UI with the right approach depending on the connection type.
        /// </summary>
        /// <param name="dcc">The data context connection to use.</param>
        public void Prepare(DataContextConnection dcc)
        {
            DataContextConnection = dcc;

            // Unlike the background load in the named set editor, the writable model is fetched on
            // the calling thread, so Prepare returns only once it is loaded.
            if (DataContextConnection.ConnectionType == ConnectionType.Database ||
                DataContextConnection.ConnectionType == ConnectionType.Server)
            {
                Model = DataContextConnection.FullDataContext.GetWritableModel();

                IsWriteable = true;
            }
            else
            {

                Model = DataContextConnection.DataContext.Model;

                IsWriteable = false;
            }
        }

        /// <summary>
        /// Persist changes - that is saving the model to the data context.
        /// </summary>
        public override void Save()
        {
            // A read-only connection or a save already in progress makes this a no-op.
            if (IsWriteable && !IsSaving)
            {
                IsSaving = true;

                try
                {
                    // The whole model is saved, then the shared model is refreshed and published
                    // to other subscribers.
                    DataContextConnection.FullDataContext.SaveModel(Model);
                    DataContextConnection.FullDataContext.RefreshModel();
                    EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(DataContextConnection.DataContext.Model);
                    // HasChanges is cleared only on success, so a failed save stays dirty.
                    HasChanges = false;
                }
                catch (InvalidOperationException invalidOperationException)
                {
                    // An InvalidOperationException is shown through its inner exception when it
                    // has one, and as itself otherwise.
                    if (invalidOperationException.InnerException != null)
                    {
                        ErrorDialog.ShowErrorMessage(invalidOperationException.InnerException);
                    }
                    else
                    {
                        ErrorDialog.ShowErrorMessage(invalidOperationException);
                    }
                }
                catch (Exception exception)
                {
                    ErrorDialog.ShowErrorMessage(exception);
                }

                // This reset follows the try and catch blocks, so IsSaving is also cleared after a
                // failure.
                IsSaving = false;
            }
        }

        /// <summary>
        /// Creates new permission.
        /// </summary>
        public void CreatePermission()
        {
            try
            {
                // Nothing happens on a read-only connection. The dialog view comes from the
                // composition catalog and receives this connection before it is shown.
                if (IsWriteable)
                {
                    NewPermissionView newPermissionView = CompositionCatalog.Current.GetExportedValue<NewPermissionView>();
                    newPermissionView.Model.DataContextConnection = DataContextConnection;

                    var modalWindow = new ModalWindow
                    {
                        Width = 500,
                        Height = 300,
                        Content = newPermissionView,
                        Title = Properties.Resources.ObjectExplorer_NewPermission
                    };
                    modalWindow.ShowDialog();
                    // Only a DialogResult of true creates a permission; cancelling or closing the
                    // window leaves the model untouched.
                    if (modalWindow.DialogResult.HasValue && modalWindow.DialogResult.Value)
                    {
                        // create new permisison 
                        Permission permission = new Permission
                        {
                            Name = newPermissionView.Model.Name,
                            InvariantFriendlyName = newPermissionView.Model.Name,
                            AccessType = newPermissionView.Model.PermissionType,
                            Condition = "'Admin' In Set('CurrentUserRoles', 'Code')",
                            Message = newPermissionView.Model.Name
                        };

                        // The entered name is used as name, friendly name and message, with a
                        // fixed condition text. The handler is attached here because the Model
                        // setter hooked only the permissions present when it ran.
                        Model.Permissions.Add(permission);
                        permission.PropertyChanged += Model_PropertyChanged;

                        // notify 
                        PermissionAdded?.Invoke(this, new DataEventArgs<Permission>(permission));

                        // set changes to true
                        HasChanges = IsWriteable;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure while showing the dialog or creating the permission is logged at
                // debug level and then shown.
                Logger.Write(LogLevel.Debug, exception);

                ErrorDialog.ShowErrorMessage(exception);
            }
        }

        /// <summary>
        /// Deletes the selected permission.
        /// </summary>
        public void Delete()
        {
            // Starts as false, so nothing is deleted unless the dialog's Closed callback reports
            // true.
            bool? isConfirmed = false;

            RadWindow.Confirm(
                new DialogParameters
                {
                    Header = Properties.Resources.PermissionsEditor_ConfirmDeleteTitle,
                    Content = Properties.Resources.PermissionsEditor_ConfirmDeletePermission,
                    Closed = (s, e) => isConfirmed = e.DialogResult
                });

            if (isConfirmed.HasValue && isConfirmed.Value == true)
            {
                try
                {
                    if (IsWriteable)
                    {
                        // The selection is removed only when it belongs to the current model;
                        // Validate then sets HasChanges to IsWriteable.
                        if (SelectedPermission != null && Model.Permissions.Contains(SelectedPermission))
                        {
                            // delete permission
                            Model.Permissions.Remove(SelectedPermission);

                            // validate model
                            Validate();
                        }
                    }
                }
                catch (Exception exception)
                {
                    Logger.Write(LogLevel.Debug, exception);

                    ErrorDialog.ShowErrorMessage(exception);
                }
            }
        }

        #endregion

        #region protected methods

        protected override void OnModelHasChanged()
        {
            base.OnModelHasChanged();
            
            // The reload is queued with BeginInvoke and does not wait. A writable connection gets
            // a newly fetched writable model and the others get the data context model; the Model
            // setter moves the handlers.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (IsWriteable)
                {
                    // pull updated model
                    Model = DataContextConnection.FullDataContext.GetWritableModel();
                }
                else
                {
                    Model = DataContextConnection.DataContext.Model;
                }
            }));
        }

        /// <summary>
        /// No property-level errors are reported, so Error stays empty here and Validate only
        /// updates the dirty state.
        /// </summary>
        protected override string Validate(string property)
        {
            return string.Empty;
        }


        #endregion

        #region private methods

        /// <summary>
        /// Validates the current model.
        /// </summary>
        private void Validate()
        {
            // Any model or permission change sets HasChanges to IsWriteable, then raises Error and
            // IsValid so bindings read them again.
            this.HasChanges = this.IsWriteable;

            this.OnPropertyChanged("Error");
            this.OnPropertyChanged("IsValid");
        }

        /// <summary>
        /// Reacts to model change by revalidating.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Arguments passed with the event.</param>
        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Validate();
        }

        #endregion

    }
}
