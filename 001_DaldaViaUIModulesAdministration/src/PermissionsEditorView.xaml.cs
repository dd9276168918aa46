/*
 * Binds a permissions grid to the permission list of the view model's current model and wires the
 * Save, New and Delete commands to that view model. The view model comes in through the
 * constructor and is used as data context, as the resource "ViewModel" and as the base view's
 * model. When the view model reports a new Model, the grid is re-pointed at that model's
 * Permissions and the view listens for changes to that collection. Any change then rebinds the
 * grid.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;

using Telerik.Windows.Controls;

using DaldaVia.Data;
using System.Collections.Specialized;
using System.Windows.Controls;

using Telerik.Windows;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.ModelEntityControls;


namespace DaldaVia.UI.Modules.Administration
{
	/// <summary>
	/// Permissions editor view.
	/// </summary>
	[Export,PartCreationPolicy(CreationPolicy.NonShared)]
	public partial class PermissionsEditorView : DocumentView
    {
        /// <summary>
		/// Initializes a new instance of the <see cref="PermissionsEditorView"/> class.
		/// </summary>
		[ImportingConstructor]
		public PermissionsEditorView(PermissionsEditorViewModel model) : base(model)
		{
			// Added before InitializeComponent, so markup loaded there can find the view model
			// under the key ViewModel.
			Resources.Add("ViewModel", model);
			Model = model;

            this.DataContext = model;
            model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
			InitializeComponent();

            PermissionGrid.MouseDoubleClick += (sender, e) =>
            {
                // Walks up from the clicked element to its enclosing grid row; double-clicks
                // outside any row find none and do nothing.
                var row = (e.OriginalSource as System.Windows.UIElement).FindAncestor(typeof(Telerik.Windows.Controls.GridView.GridViewRow)) as Telerik.Windows.Controls.GridView.GridViewRow;
                if (row != null)
                {
                    row.ExpandRow();
                }
            };

			var saveCommandBinding = new CommandBinding(ApplicationCommands.Save,
				(o, e) =>
				{
					// Checks run in order: binding validation errors on the view first, then the
					// view model's own IsValid, and only then Save.
					var error = Validator.Error(this);

					if (error == null)
					{
						if (Model.IsValid)
						{
							try
							{
								// Save failures are shown in an error dialog rather than passed up
								// to the command system.
								Model.Save();
							}
							catch (Exception exception)
							{
								DaldaVia.Windows.Controls.ErrorDialog.ShowErrorMessage(exception);
							}
						}
						else
						{
							// The view model's own validation text is shown when IsValid is false.
							DaldaVia.Windows.Controls.ErrorDialog.ShowMessage(Model.Error, null);
						}
					}
					else
					{
                        // The error content comes from the first binding error the validator
                        // reports.
                        RadWindow.Alert(error.ErrorContent);
					}
				},
				(o, e) => { e.CanExecute = model.HasChanges && model.IsWriteable; });

            // New is enabled whenever the view model is writeable and delegates to
            // CreatePermission.
            var newCommandBinding = new CommandBinding(ApplicationCommands.New,
            (o, e) =>
            {
                var viewModel = Model as PermissionsEditorViewModel;

                viewModel.CreatePermission();

            },
            (o, e) => { e.CanExecute = (Model as PermissionsEditorViewModel).IsWriteable; });

            // Delete is enabled only when the view model is writeable and a permission is
            // selected.
            var removeCommandBinding = new CommandBinding(DaldaViaCommands.DeleteItem,
            (o, e) =>
            {
                var viewModel = Model as PermissionsEditorViewModel;

                viewModel.Delete();

            },
            (o, e) => { e.CanExecute = (Model as PermissionsEditorViewModel).IsWriteable && (Model as PermissionsEditorViewModel).SelectedPermission != null; });

            
			this.CommandBindings.Add(saveCommandBinding);
            this.CommandBindings.Add(newCommandBinding);
            this.CommandBindings.Add(removeCommandBinding);
        }

		/// <summary>
		/// Gets the view model.
		/// </summary>
		/// <value>The view model.</value>
		public PermissionsEditorViewModel ViewModel
		{
			get { return (PermissionsEditorViewModel)Model; }
		}

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {


        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only replacement of the whole Model matters here; a null new model leaves the grid
            // bound as before.
            if (e.PropertyName == "Model")
            {
                var model = Model as PermissionsEditorViewModel;

                if (model.Model != null)
                {
                    var oldPermissions = PermissionGrid.ItemsSource as INotifyCollectionChanged;
                    if (oldPermissions != null)
                    {
                        oldPermissions.CollectionChanged -= Properties_CollectionChanged;
                    }
                    PermissionGrid.ItemsSource = model.Model.Permissions;
                    // The handler on the previously bound collection is detached before the new
                    // collection is subscribed.
                    model.Model.Permissions.CollectionChanged += Properties_CollectionChanged;
                }

            }
        }


        /// <summary>
        /// Setting ItemsSource to the same reference is not a change for a WPF dependency property,
        /// so clearing it first forces the grid to rebuild its rows from the collection.
        /// </summary>
        private void Properties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var model = Model as PermissionsEditorViewModel;

            PermissionGrid.ItemsSource = null;
            PermissionGrid.ItemsSource = model.Model.Permissions;

        }
    }
}
