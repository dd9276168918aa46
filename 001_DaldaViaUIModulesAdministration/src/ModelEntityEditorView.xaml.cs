/*
 * A view for editing a model entity, created as a new instance on each request. The constructor
 * does the setup: it builds the Save and Edit command bindings, registers them with the New and
 * Delete bindings that come from the view model, and wires selection, double-click and keyboard
 * behaviour for five grids. It also subscribes to the view model's events. When the view model's
 * WriteableEntity changes, the property grid is rebound and the entity's Properties collection is
 * watched so that later edits force another rebind. OnClosed undoes these subscriptions. Trigger
 * checkboxes and the script editor write their values straight back to the bound trigger objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using Trigger = DaldaVia.Data.DataModel.Triggers.Trigger;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Editor;
using DaldaVia.Windows.Controls.ModelEntityControls;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Modules.Administration.LocalizationGrid;
namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ModelEntityEditorView : DocumentView
    {
        /// <summary>
        /// A direct cast, so it throws if Model is not a ModelEntityEditorViewModel. GetModel
        /// instead returns null in that case.
        /// </summary>
        public ModelEntityEditorViewModel ViewModel => (ModelEntityEditorViewModel)Model;

        #region Properties
        
        /// <summary>
        /// Reads and writes the view model's Entity through GetModel(), so it needs Model to
        /// already be a ModelEntityEditorViewModel.
        /// </summary>
        public ModelEntityBase Entity
        {
            get { return GetModel().Entity; }
            set { GetModel().Entity = value; }
        }
        
        #endregion
        
        /// <summary>
        /// Built in the constructor and registered in CommandBindings together with the bindings
        /// that come from the view model.
        /// </summary>
        public CommandBinding EditCommandBinding { get; private set; }

        /// <summary>
        /// The Properties collection currently subscribed to. It is kept so the handler can be
        /// detached when the writeable entity changes and when the view closes.
        /// </summary>
        private INotifyCollectionChanged observedProperties;

        [ImportingConstructor]
        public ModelEntityEditorView(ModelEntityEditorViewModel model)
            : base(model)
        {
            // Registered before InitializeComponent, so the markup parsed there can already refer
            // to the view model as a resource.
            this.Resources.Add("ViewModel", model);
            DataContext = model;
            Model = model;

            // Creates the named grids and list box, so every handler below must be attached after
            // this call.
            InitializeComponent();

            // Save handler
            model.SaveCommandBinding = new CommandBinding(ApplicationCommands.Save, (o, e) =>
            {
                // Save runs three checks in turn. A view-level validation error shows an alert. An
                // invalid model shows its Error text. Otherwise Save is called, and any exception
                // it throws is logged and shown.
                var error = Validator.Error(this);
                if (error == null)
                {
                    try
                    {
                        if (Model.IsValid)
                        {
                            Model.Save();
                        }
                        else
                        {
                            ErrorDialog.ShowMessage(Model.Error);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Combines the message, the stack trace and the full ToString output into
                        // one detailed text for the log and the error dialog.
                        var message = $"{exception.Message}\r\n\r\n{exception.StackTrace}\r\n\r\n{exception}";
                        // Every caught exception is logged at this level, whatever its type.
                        Logger.Write(LogLevel.OptimisticConcurrencyError, message);
                        ErrorDialog.ShowErrorMessage(exception.Message, message);
                    }
                }
                else
                {
                    RadWindow.Alert(error.ErrorContent);
                }
            },
            (o, e) =>
            {
                // Save is enabled only when there are unsaved changes and the view model is
                // writeable.
                e.CanExecute = model.HasChanges && model.IsWriteable;
            }
            );
            
            EditCommandBinding = new CommandBinding(DaldaViaCommands.Edit,
                (o, e) =>
                {
                    // Edit picks the grid that matches the selected menu item and shows the
                    // details of its first selected realized row.
                    var selectedRow = GetActiveRadGridView().ChildrenOfType<GridViewRow>().FirstOrDefault(r => r.IsSelected);

                    if (selectedRow != null)
                        selectedRow.DetailsVisibility = Visibility.Visible;
                }
                , (o, e) =>
                {
                    // Edit is enabled only when the view model is writeable and a model element is
                    // selected.
                    e.CanExecute = GetModel().IsWriteable && GetModel().SelectedModelElement != null;
                });

            CommandBindings.Add(model.SaveCommandBinding);
            CommandBindings.Add(model.NewCommandBinding);
            CommandBindings.Add(EditCommandBinding);
            CommandBindings.Add(model.DeleteCommandBinding);

            // Changing the list box selection clears the view model's selected element and the
            // selection in all five grids. This disables Edit until a new row is picked.
            ViewListBox.SelectionChanged += (sender, e) =>
            {
                var modelEntity = (ModelEntityEditorViewModel)Model;
                if (modelEntity != null)
                {
                    modelEntity.SelectedModelElement = null;
                }
                PropertyGrid.SelectedItem = null;
                RelationGrid.SelectedItem = null;
                ValidationGrid.SelectedItem = null;
                PermissionGrid.SelectedItem = null;
                TriggerGrid.SelectedItem = null;
            };
            // Each time the selection changes, every row's details are collapsed, the newly
            // selected row included. Only Edit or a double-click on a row header expands them
            // again.
            PropertyGrid.SelectionChanged += (sender, e) => { CollapseAllRows(e.Source as RadGridView); };
            RelationGrid.SelectionChanged += (sender, e) => { CollapseAllRows(e.Source as RadGridView); };
            ValidationGrid.SelectionChanged += (sender, e) => { CollapseAllRows(e.Source as RadGridView); };
            PermissionGrid.SelectionChanged += (sender, e) => { CollapseAllRows(e.Source as RadGridView); };
            TriggerGrid.SelectionChanged += (sender, e) => { CollapseAllRows(e.Source as RadGridView); };

            // A double-click expands the row only when it lands on that row's header.
            // Double-clicks anywhere else are ignored. The same pattern repeats for each grid
            // below.
            PropertyGrid.MouseDoubleClick += (sender, e) =>
            {
                var element = e.OriginalSource as UIElement;
                if (GridViewHelper.IsElementOfGridViewRowHeader(element))
                {
                    GridViewHelper.ExpandRow(element.FindAncestor(typeof(GridViewRow)) as GridViewRow);
                }
            };
            // Each grid gets its own keyboard command provider, built around that grid.
            PropertyGrid.KeyboardCommandProvider = new ModelEntityEditorKeyboardCommandProvider(PropertyGrid);
            RelationGrid.MouseDoubleClick += (sender, e) =>
            {
                var element = e.OriginalSource as UIElement;
                if (GridViewHelper.IsElementOfGridViewRowHeader(element))
                {
                    GridViewHelper.ExpandRow(element.FindAncestor(typeof(GridViewRow)) as GridViewRow);
                }
            };
            RelationGrid.KeyboardCommandProvider = new ModelEntityEditorKeyboardCommandProvider(RelationGrid);
            ValidationGrid.MouseDoubleClick += (sender, e) =>
            {
                var element = e.OriginalSource as UIElement;
                if (GridViewHelper.IsElementOfGridViewRowHeader(element))
                {
                    GridViewHelper.ExpandRow(element.FindAncestor(typeof(GridViewRow)) as GridViewRow);
                }
            };
            ValidationGrid.KeyboardCommandProvider = new ModelEntityEditorKeyboardCommandProvider(ValidationGrid);
            PermissionGrid.MouseDoubleClick += (sender, e) =>
            {
                var element = e.OriginalSource as UIElement;
                if (GridViewHelper.IsElementOfGridViewRowHeader(element))
                {
                    GridViewHelper.ExpandRow(element.FindAncestor(typeof(GridViewRow)) as GridViewRow);
                }
            };
            PermissionGrid.KeyboardCommandProvider = new ModelEntityEditorKeyboardCommandProvider(PermissionGrid);
            TriggerGrid.MouseDoubleClick += (sender, e) =>
            {
                var element = e.OriginalSource as UIElement;
                if (GridViewHelper.IsElementOfGridViewRowHeader(element))
                {
                    GridViewHelper.ExpandRow(element.FindAncestor(typeof(GridViewRow)) as GridViewRow);
                }
            };
            TriggerGrid.KeyboardCommandProvider = new ModelEntityEditorKeyboardCommandProvider(TriggerGrid);

            // Removed again in OnClosed, so a closed view no longer reacts to view model changes.
            model.PropertyChanged += Model_PropertyChanged;

            // The view model asks to close by raising TriggerClose. The view answers by publishing
            // itself in a RemoveWindowEvent.
            model.TriggerClose += (o, e) =>
            {
                EventAggregator.Instance.GetEvent<RemoveWindowEvent>().Publish(this);
            };

            // definition of localizations view
            model.LocalizationGridViewModel = LocalizationGrid.ViewModel;
            // The localization grid's view model is handed to the editor's view model, and its
            // display root starts out with the generic keys.
            LocalizationGrid.ViewModel.DisplayRoot.Add(LocalizationGrid.ViewModel.GenericKeys);

        }

        public void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Detaches the collection handler and the PropertyChanged handler, and clears
        /// WriteableModel, before the base close logic runs.
        /// </summary>
        public override void OnClosed()
        {
            var viewModel = GetModel();
            if (observedProperties != null)
            {
                observedProperties.CollectionChanged -= Properties_CollectionChanged;
            }
            viewModel.WriteableModel = null;
            viewModel.PropertyChanged -= Model_PropertyChanged;

            base.OnClosed();
        }

        #region Helper
        /// <summary>
        /// ChildrenOfType walks only rows that currently exist in the visual tree. ToList takes a
        /// snapshot before the rows are changed.
        /// </summary>
        static void CollapseAllRows(RadGridView grid)
        {
            grid.ChildrenOfType<GridViewRow>().ToList().ForEach(r => r.DetailsVisibility = Visibility.Collapsed);
        }

        private ModelEntityEditorViewModel GetModel()
        {
            return Model as ModelEntityEditorViewModel;
        }

        /// <summary>
        /// Maps the selected menu item's key to its grid. Any other key gives null.
        /// </summary>
        private RadGridView GetActiveRadGridView()
        {
            var menuEntry = GetModel().SelectedMenuItem;
            switch (menuEntry.Key)
            {
                case "Properties":
                    return PropertyGrid;
                case "Relations":
                    return RelationGrid;
                case "Validations":
                    return ValidationGrid;
                case "Permissions":
                    return PermissionGrid;
                case "Triggers":
                    return TriggerGrid;
            }
            return null;
        }
        #endregion


        /// <summary>
        /// Only a WriteableEntity change is handled. The old subscription is always dropped first.
        /// If the new entity is null, nothing is observed and the grid keeps its previous
        /// ItemsSource.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WriteableEntity")
            {
                var modelEntity = Model as ModelEntityEditorViewModel;
                if (observedProperties != null)
                {
                    observedProperties.CollectionChanged -= Properties_CollectionChanged;
                    observedProperties = null;
                }
                if (modelEntity.WriteableEntity != null)
                {
                    PropertyGrid.ItemsSource = modelEntity.WriteableEntity.Properties;
                    // The handler on the previously observed entity is detached above, so only the
                    // current writeable entity stays subscribed.
                    modelEntity.WriteableEntity.Properties.CollectionChanged += Properties_CollectionChanged;
                    observedProperties = modelEntity.WriteableEntity.Properties;
                }
            }

        }
        private void Properties_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var modelEntity = Model as ModelEntityEditorViewModel;
            // ItemsSource is set to an empty list first and then back to the same collection.
            // Setting the same reference again would not count as a change, so this forces the
            // grid to rebuild its rows after any add, remove or move.
            PropertyGrid.ItemsSource = new List<ModelProperty>();
            PropertyGrid.ItemsSource = modelEntity.WriteableEntity.Properties;
        }

        /// <summary>
        /// Puts focus on the first descendant control that is a tab stop, if there is one.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            var grid = e.OriginalSource as UIElement;
            var controlToBeFocused = grid.ChildrenOfType<Control>().Where(c => c.IsTabStop).FirstOrDefault();
            if (controlToBeFocused != null)
            {
                controlToBeFocused.Focus();
            }
        }

        private void ExecutionTimeOnInsert_Click(object sender, RoutedEventArgs e)
        {
            UpdateExecutionTime(sender, TriggerExecutionTime.OnInsert);
        }

        private void ExecutionTimeOnUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdateExecutionTime(sender, TriggerExecutionTime.OnUpdate);
        }

        private void ExecutionTimeOnDelete_Click(object sender, RoutedEventArgs e)
        {
            UpdateExecutionTime(sender, TriggerExecutionTime.OnDelete);
        }

        /// <summary>
        /// Adds or removes one flag based on the checkbox state. For example, with
        /// OnInsert|OnUpdate set, unchecking the OnUpdate box leaves only OnInsert. An
        /// indeterminate (null) checkbox leaves the flags unchanged.
        /// </summary>
        private void UpdateExecutionTime(object sender, TriggerExecutionTime executionTime)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                var trigger = checkbox.DataContext as Trigger;
                if (checkbox.IsChecked.HasValue) {
                    if (checkbox.IsChecked.Value) {
                        if (!trigger.ExecutionTime.HasFlag(executionTime))
                        {
                            trigger.ExecutionTime |= executionTime;
                        }
                    }
                    else
                    {
                        if (trigger.ExecutionTime.HasFlag(executionTime))
                        {
                            trigger.ExecutionTime &= ~executionTime;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Copies the editor text into the bound SourceCodeBinding on every change, so the
        /// trigger's script always matches what is shown.
        /// </summary>
        private void TriggerScript_Changed(object sender, EventArgs e)
        {
            var editor = sender as PythonEditor;
            if (editor != null)
            {
                (editor.DataContext as SourceCodeBinding).SourceCode = editor.Text;
            }
        }
    }
}
