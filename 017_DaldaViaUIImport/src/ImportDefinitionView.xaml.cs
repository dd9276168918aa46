/*
 * Editor view for a single import definition. Its constructor wires the injected view model's
 * close, save and save-and-close commands, and saving is allowed only when the view model agrees
 * and no WPF validation error is reported in this view. When the data context connection changes,
 * the view sets its header, the converter's localizer and the view model's target connection.
 * LoadConfiguration reads a definition id and loads the matching record asynchronously. Before a
 * save, the view model's PreviewSaving event makes the column grid commit any pending edit, and
 * new grid rows start with placeholder names.
 */
using System;
using System.Reactive.Linq;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data.DataModel;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using Telerik.Windows.Controls.GridView;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Import
{
    /// <summary>
    /// Interaction logic for ImportDefinitionView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ApplicationPartMetadata(Type = typeof(ImportDefinitionView), InvariantFriendlyName = "Import Definition View", ApplicationPartConfigurationType = typeof(ImportDefinitionViewConfiguration), ApplicationPartConfigurationViewType = typeof(ImportDefinitionViewConfigurationView))]
    public partial class ImportDefinitionView : ApplicationPart, IEntityObjectEditor
    {
        [ImportingConstructor]
        public ImportDefinitionView(ImportDefinitionViewModel viewModel)
            : base()
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            // Registered under the key ViewModel so XAML can reference the view model through a
            // resource lookup as well as through DataContext.
            Resources.Add("ViewModel", viewModel);

            ViewModel.PreviewSaving += ViewModel_PreviewSaving;
            // Closing sets a true dialog result without saving anything.
            viewModel.CloseCommand = new DelegateCommand((o) => this.SetDialogResult(true));
            viewModel.SaveAndCloseDefinitionCommand = new DelegateCommand((o) =>
                {
                    // The dialog closes only when SaveDefinition returns true, so a failed save
                    // leaves the editor open.
                    if (viewModel.SaveDefinition()) this.SetDialogResult(true);
                },
                (o) =>
                {
                    // All three checks must pass: the view model allows saving, Validator.Error
                    // reports no error for this view, and the view model's HasError is false.
                    return viewModel.CanSaveDefinition() && Validator.Error(this) == null && !ViewModel.HasError;
                });

            viewModel.SaveDefinitionCommand = new DelegateCommand((o) => viewModel.SaveDefinition(),
            (o) =>
            {
                return viewModel.CanSaveDefinition() && Validator.Error(this) == null && !ViewModel.HasError;
            });


            // The commands are assigned before InitializeComponent, so they already exist when the
            // XAML bindings are first evaluated.
            this.InitializeComponent();

            this.DataContextConnectionChanged += (o, e) =>
                {
                    // The header is the localized friendly name of the APP_ImportDefinition entity
                    // in the current UI culture.
                    Header = this.DataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(this.DataContextConnection.DataContext.Model.Entities["APP_ImportDefinition"], System.Globalization.CultureInfo.CurrentUICulture);
                    (Resources["PrepareLocalizerConverter"] as PrepareLocalizerConverter).Localizer = this.DataContextConnection.DataContext.Localizer;
                    ViewModel.TargetDataContextConnection = this.DataContextConnection;
                };

            // Validation errors bubble up to here. The handler copies the current error text into
            // the view model and re-queries both save commands, because their CanExecute depends
            // on validation state.
            this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler((o, ea) =>
                {
                    var error = Validator.Error(this);
                    ViewModel.Error = error?.ErrorContent.ToString();
                    ViewModel.SaveAndCloseDefinitionCommand.InvalidateCanExecute();
                    ViewModel.SaveDefinitionCommand.InvalidateCanExecute();
                }));

            // Maps the standard Save command to SaveDefinition. Unlike the button commands, its
            // CanExecute does not check HasError.
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Save, undoBindingCommand_Executed, undoBindingCommand_CanExecute));
            // Pressing Enter triggers the save-and-close button.
            SaveAndCloseButton.IsDefault = true;
        }

        public ImportDefinitionViewModel ViewModel
        {
            get;
            private set;
        }

        public DaldaVia.Data.EntityObject SelectedItem
        {
            get
            {
                return ViewModel.ImportDefinition.EntityObject;
            }
            set
            {
                // Wrapping needs DataContextConnection, so this setter must not run before a
                // connection is assigned.
                this.ViewModel.ImportDefinition = DependencyEntityObject.Create(value, this.DataContextConnection.DataContext);
            }
        }

        public override void LoadConfiguration(ConfigurationViewModel configuration)
        {
            // Set before the query below, which runs against ViewModel.TargetDataContext.
            ViewModel.TargetDataContextConnection = this.DataContextConnection;
            base.LoadConfiguration(configuration);
            var config = configuration as ImportDefinitionViewConfiguration;

            Guid defId = Guid.Empty;
            // An id that does not parse as a Guid skips loading and leaves the current definition
            // in place.
            if (Guid.TryParse(config.DefinitionId, out defId))
            {
                // ObserveOnDispatcher moves the query result onto the UI thread before the
                // view-model property is assigned.
                ViewModel.TargetDataContext.SelectSingleAsync(@"From I In ImportDefinition Where I.ImportDefinitionUuid = @ImportDefId Select I", new[] { new DaldaVia.Data.QueryLanguage.QueryParameter("ImportDefId", defId) }, null)
                    .ObserveOnDispatcher()
                    .Subscribe(x =>
                    {
                        // When no record matches, the previously shown definition stays.
                        if( x != null)
                            this.ViewModel.ImportDefinition = DependencyEntityObject.Create(x, ViewModel.TargetDataContext);
                    }); 
            }
        }

        public override Size GetDefaultWindowSize()
        {
            return new Size(900, 700);
        }

        private void ViewModel_PreviewSaving(object sender, EventArgs e)
        {
            // Commits an in-progress cell edit so values still being typed are part of the save.
            ColumnGrid.CommitEdit();
        }

        void undoBindingCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ViewModel.CanSaveDefinition() && Validator.Error(this) == null;
        }

        void undoBindingCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.SaveDefinition();
        }

        private void SheetGrid_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
            // New sheet rows start with placeholder names that the user is expected to overwrite.
            e.NewObject = new DaldaVia.Data.Import.ImportSheetDefinition()
            {
                SourceWorksheetName = "SourceSheetName",
                TargetModelEntityName = "TargetModelEntity"
            };
        }

        private void ColumnGrid_AddingNewDataItem(object sender, GridViewAddingNewEventArgs e)
        {
            e.NewObject = new DaldaVia.Data.Import.ImportColumnDefinition()
            {
                SourceColumnName = "Source Column",
                TargetPropertyName = "Target Column"
            };
        }
    }
}
