/*
 * Edits one worksheet's import mapping and writes every change straight into its
 * ImportSheetDefinition, which stays the stored state, while ColumnViewModel items, the status
 * column and the target entity are rebuilt from it on demand. The constructor wraps the stored
 * column definitions, then resolves the stored target entity name, and setting TargetEntity
 * reloads the sorted list of target properties and relations before re-binding each column to one
 * of them by name. Removing a column view model also removes its definition, through a weak
 * collection listener. The IDataErrorInfo indexer checks the target entity, status column, source
 * sheet and unmapped required fields.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Import;
using DaldaVia.Data.Localization;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls;
using DaldaVia.Windows.Controls.Events;

namespace DaldaVia.UI.Import
{
	/// <summary>
	/// View model of a worksheet of an import definition
	/// </summary>
	public class WorksheetViewModel : INotifyPropertyChanged, IWeakEventListener, IDataErrorInfo
    {
        /// <summary>
        /// The definition being edited; every setter below writes into it, so it must be non-null
        /// before construction.
        /// </summary>
        private ImportSheetDefinition model;
        /// <summary>
        /// Held weakly so this sheet does not keep its parent workbook alive; WorkbookViewModel
        /// returns null once the parent has been collected.
        /// </summary>
        private WeakReference workbookViewModel;
        private Model contextModel;
        private PreviewWorksheet sourceWorksheet;
        private ObservableCollection<ColumnViewModel> columns = new ObservableCollection<ColumnViewModel>();
        /// <summary>
        /// Rebuilt by LoadTargetElements with new wrapper objects, so columns must be re-bound
        /// after each reload because they are matched by wrapped element, not by wrapper.
        /// </summary>
        private ObservableCollection<LocalizedModelElement<ModelElement>> targetElements = new ObservableCollection<LocalizedModelElement<ModelElement>>();
        private LocalizedModelElement<ModelEntityBase> targetEntity;
        private ColumnViewModel selectedColumnViewModel;
        private NameLocalizer localizer;

        /// <summary>
        /// Initializes a new instance of the worksheet view model
        /// </summary>
        /// <param name="workbookViewModel">Parent workbook view model</param>
        /// <param name="model">Associated worksheet model</param>
        /// <param name="contextModel">Context model on which target entities will be matched</param>
        public WorksheetViewModel(WorkbookViewModel workbookViewModel, ImportSheetDefinition model, Model contextModel, PreviewWorksheet sourceWorksheet, NameLocalizer localizer)
        {
            this.workbookViewModel = new WeakReference(workbookViewModel);
            this.model = model;
            this.contextModel = contextModel;
            this.localizer = localizer;

            // Without a loaded preview, a worksheet is built from the definition's own sheet and
            // column names with empty sample arrays, so every column still finds a SourceColumn by
            // name.
            this.sourceWorksheet = sourceWorksheet ?? new PreviewWorksheet(model.SourceWorksheetName, model.Columns.Select(x => new PreviewColumn(x.SourceColumnName, new string[0], null)).ToArray());
            foreach (var column in this.model.Columns)
            {
                // A column whose source name is absent from the preview gets a null SourceColumn,
                // because FirstOrDefault finds no match.
                Columns.Add(
                    new ColumnViewModel(this,
                        column,
                        this.sourceWorksheet.Columns.Where(swc => swc.Name == column.SourceColumnName).FirstOrDefault()));
            }

            // Registered only after the initial columns are added; only Remove notifications are
            // acted on, so the stored definitions are not touched.
            CollectionChangedEventManager.AddListener(columns, this);

            AddColumnMappingCommand = new DelegateCommand(o => AddColumnMapping(), o => CanAddColumnMapping());
            RemoveColumnMappingCommand = new DelegateCommand(o => RemoveColumnMapping(), o => CanRemoveColumnMapping());
            AutogenerateColumnMappingCommand = new DelegateCommand(o => AutogenerateColumnMapping(), o => CanAutogenerateColumnMapping());

			AdvancedWorksheetSettingsCommand = new DelegateCommand(o => AdvancedWorksheetSettings());

			// TargetEntity is still null here, so this only clears the list; FindTargetEntity then
			// sets TargetEntity, whose setter reloads the elements and re-binds the columns.
			LoadTargetElements();
            FindTargetEntity();

		}
        #region Events
        /// <summary>
        /// Holds event raised when a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Properties
        /// <summary>
        /// Holds parent <see cref="WorkbookViewModel"/>
        /// </summary>
        public WorkbookViewModel WorkbookViewModel
        {
            // Yields null if the parent workbook has already been garbage-collected.
            get { return workbookViewModel.Target as WorkbookViewModel; }
        }
        /// <summary>
        /// Holds associated <see cref="ImportSheetDefinition"/>
        /// </summary>
        public ImportSheetDefinition Model
        {
            get { return this.model; }
        }

        /// <summary>
        /// Holds <see cref="ColumnViewModel"/> of currently selected column
        /// </summary>
        public ColumnViewModel SelectedColumnViewModel
        {
            get { return this.selectedColumnViewModel; }
            set
            {
                // The handler is moved from the old selection to the new one, so only the selected
                // column raises "Error" on this sheet; without the unsubscribe an old column would
                // keep raising it.
                if (this.selectedColumnViewModel != value)
                {
                    if (this.selectedColumnViewModel != null)
                    {
                        this.selectedColumnViewModel.PropertyChanged -= OnSelectedColumnPropertyChanged;
                    }
                    this.selectedColumnViewModel = value;
                    if (this.selectedColumnViewModel != null)
                    {
                        this.selectedColumnViewModel.PropertyChanged += OnSelectedColumnPropertyChanged;
                    }
                    OnPropertyChanged("SelectedColumnViewModel");
                    // Remove is enabled only while a column is selected, so the command is told to
                    // re-query.
                    this.RemoveColumnMappingCommand.InvalidateCanExecute();
                }
            }
        }
        /// <summary>
        /// Holds add column mapping command
        /// </summary>
        public DelegateCommand AddColumnMappingCommand { get; set; }
        /// <summary>
        /// Holds remove column mapping command
        /// </summary>
        public DelegateCommand RemoveColumnMappingCommand { get; set; }
        /// <summary>
        /// Holds autogenerate column mapping 
        /// </summary>
        public DelegateCommand AutogenerateColumnMappingCommand { get; set; }
        /// <summary>
        /// Holds advanced worksheet settings command.
        /// </summary>
        public DelegateCommand AdvancedWorksheetSettingsCommand { get; set; }

        /// <summary>
        /// Holds source worksheet
        /// </summary>
        public PreviewWorksheet SourceWorksheet
        {
            get { return this.sourceWorksheet; }
            set
            {
                // Assigning null keeps the old sheet name in the definition and leaves each
                // column's SourceColumn unchanged.
                if (this.sourceWorksheet != value)
                {
                    sourceWorksheet = value;
                    if (sourceWorksheet != null)
                    {
                        this.Model.SourceWorksheetName = sourceWorksheet.Name;
                        foreach (var column in Columns)
                        {
                            // Columns are re-bound by source column name; a name missing from the
                            // new sheet leaves that column with a null SourceColumn.
                            column.SourceColumn = sourceWorksheet.Columns.Where(sc => sc.Name == column.Model.SourceColumnName).FirstOrDefault();
                        }
                        // Goes through the StatusColumn setter: if the new sheet has no column
                        // with the stored status name, the lookup yields null and the stored name
                        // is cleared to an empty string.
                        this.StatusColumn = sourceWorksheet.Columns.Where(sc => sc.Name == this.Model.StatusColumnName).FirstOrDefault();
                    }
                    OnPropertyChanged("SourceWorksheet");
                }
            }
        }
        /// <summary>
        /// Gets or sets selected target entity
        /// </summary>
        public LocalizedModelElement<ModelEntityBase> TargetEntity
        {
            get { return this.targetEntity; }
            set
            {
                if (this.targetEntity != value)
                {
                    this.targetEntity = value;
                    // A null entity keeps the stored TargetModelEntityName; only the element list
                    // and column bindings are cleared.
                    if (targetEntity != null)
                    {
                        this.model.TargetModelEntityName = targetEntity.Element.Name;
                    }
                    // Elements must be reloaded before rematching, because RematchTargetProperties
                    // searches TargetElements for each column's element.
                    LoadTargetElements();
                    this.RematchTargetProperties();
                    OnPropertyChanged("TargetEntity");
                    // Autogeneration is only possible with a target entity, so the command is told
                    // to re-query.
                    this.AutogenerateColumnMappingCommand.InvalidateCanExecute();
                }
            }
        }
        /// <summary>
        /// Holds target elements
        /// </summary>
        public ObservableCollection<LocalizedModelElement<ModelElement>> TargetElements
        {
            get { return this.targetElements; }
        }
        /// <summary>
        /// Holds columns mapping
        /// </summary>
        public ObservableCollection<ColumnViewModel> Columns
        {
            get { return this.columns; }
        }
        /// <summary>
        /// Holds status column
        /// </summary>
        public PreviewColumn StatusColumn
        {
            // Not stored in a field: it is looked up in the current sheet by the stored
            // StatusColumnName on every read, so it is null when the name is empty or absent from
            // the sheet.
            get
            {
                if (SourceWorksheet == null)
                {
                    return null;
                }
                return SourceWorksheet.Columns.Where(c => c.Name == Model.StatusColumnName).FirstOrDefault();
            }
            set 
            {
                // Clearing the status column stores an empty string rather than null, and the
                // definition is written only when the name actually changes.
                if (value != null)
                {
                    if (Model.StatusColumnName != value.Name)
                    {
                        Model.StatusColumnName = value.Name;
                    }
                }
                else
                {
                    if (Model.StatusColumnName != string.Empty)
                    {
                        Model.StatusColumnName = string.Empty;
                    }
                }
                // Each column's error is recomputed, as column validation may depend on which
                // source column is used for status.
                foreach (var column in this.Columns)
                {
                    column.UpdateError();
                }
                OnPropertyChanged("StatusColumn");
            }
        }
        /// <summary>
        /// Holds handle on insert expression
        /// </summary>
        public string HandleOnInsertExpression
        {
            get { return this.Model.HandleOnInsertExpression; }
            set
            {
                if (this.Model.HandleOnInsertExpression != value)
                {
                    this.model.HandleOnInsertExpression = value;
                    OnPropertyChanged("HandleOnInsertExpression");
                    // HasAdvancedSettings is derived from both expressions, so its change
                    // notification is raised too.
                    OnPropertyChanged("HasAdvancedSettings");
                }
            }
        }
        /// <summary>
        /// Holds handle on update expression
        /// </summary>
        public string HandleOnUpdateExpression
        {
            get { return this.Model.HandleOnUpdateExpression; }
            set
            {
                if (this.Model.HandleOnUpdateExpression != value)
                {
                    this.model.HandleOnUpdateExpression = value;
                    OnPropertyChanged("HandleOnUpdateExpression");
                    OnPropertyChanged("HasAdvancedSettings");
                }
            }
        }
        /// <summary>
        /// Indicates whether the worksheet has advanced settings (on insert or on update expressions)
        /// </summary>
        public bool HasAdvancedSettings
        {
            get
            {
                // For example, an empty insert expression with an update expression of any
                // non-empty text returns true.
                return !string.IsNullOrEmpty(this.Model.HandleOnInsertExpression) || !string.IsNullOrEmpty(this.Model.HandleOnUpdateExpression);
            }
        }
        /// <summary>
        /// Holds context model containing target entities
        /// </summary>
        public Model ContextModel
        {
            get { return this.contextModel; }
        }
        #endregion
        #region Indexer
        /// <summary>
        /// Runs the indexer with a null name, which enables every check, including the
        /// required-field check that no single property name triggers.
        /// </summary>
        public string Error
        {
            get { return this[null]; }
        }
        /// <summary>
        /// Indexer
        /// </summary>
        /// <param name="columnName">Column name</param>
        /// <returns>Error message</returns>
        public string this[string columnName]
        {
            get
            {
                string result = null;

                // Checks run in order and each one assigns result, so when several fail only the
                // last failing message is returned; a null name runs them all, a property name
                // only its own.
                if (columnName == "TargetEntity" || columnName == null)
                {
                    if (TargetEntity == null)
                    {
                        result = string.Format(Properties.Resources.ImportDefinition_TargetEntityIsNotSet, SourceWorksheet != null ? SourceWorksheet.Name : string.Empty);
                    }
                }

                if (columnName == "StatusColumnName" || columnName == null)
                {
                    // Conflict example: with StatusColumnName "Status" and a mapping whose
                    // SourceColumnName is also "Status", the assigned-twice message is produced
                    // and the sample-data check is skipped.
                    if (Columns.Any(x => x.Model.SourceColumnName == Model.StatusColumnName))
                    {
                        result = string.Format(Properties.Resources.ImportSheetDefinition_StatusColumnAssignedTwice, Model.StatusColumnName);
                    }
                    else if (StatusColumn != null)
                    {
                        // The chosen status column is accepted only if all its preview sample
                        // values are null or empty.
                        if (StatusColumn.SampleValues.Any(x => !string.IsNullOrEmpty(x)))
                        {
                            result = Properties.Resources.ImportSheetDefinition_StatusColumnContainsData;
                        }
                    }
                }

                if (columnName == "SourceWorksheet" || columnName == null)
                {
                    if (SourceWorksheet == null)
                    {
                        result = Properties.Resources.ImportDefinition_SourceWorksheetNotSet;
                    }
                }

                if (columnName == null && TargetEntity != null)
                {
                    // Required fields are checked only when no column is marked as key; with a key
                    // column this check is skipped.
                    if (!Columns.Any(x => x.IsKey))
                    {
                        foreach (var requiredElement in
                            TargetElements.Where(e =>
                            {
                                // An element is required when it is a property or relation that is
                                // not nullable and has no default value expression; anything else
                                // is ignored.
                                var p = e.Element as ModelProperty;
                                var r = e.Element as Relation;
                                if (p != null)
                                {
                                    return !p.IsNullable && !p.HasDefaultValueExpression;
                                }
                                else if (r != null)
                                {
                                    return (!r.IsNullable && !r.HasDefaultValueExpression);
                                }
                                return false;
                            })
                            .ToArray())
                        {
                            // A required element counts as mapped only if some column targets that
                            // exact wrapper and also has a source column; a mapping with no source
                            // column does not satisfy it.
                            if (!Columns.Any(c => c.TargetProperty == requiredElement && c.SourceColumn != null))
                            {
                                result = string.Format(Properties.Resources.ImportSheetDefinition_RequiredFieldNotMapped, requiredElement.FriendlyName);
                            }
                        }
                    }
                }
                return result;
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Loads target elements
        /// </summary>
        public void LoadTargetElements()
        {
            // Cleared even when no entity is set, which leaves an empty list after the entity is
            // reset to null.
            TargetElements.Clear();
            if (this.TargetEntity != null)
            {
                // Properties and relations are merged into one list sorted by localized friendly
                // name, each wrapped in a new LocalizedModelElement.
                foreach (var element in TargetEntity.Element.Properties.Select(p => new LocalizedModelElement<ModelElement>(p, localizer))
                    .Union(TargetEntity.Element.Relations.Select(r => new LocalizedModelElement<ModelElement>(r, localizer))).OrderBy(x => x.FriendlyName))
                {
                    TargetElements.Add(element);
                }
                OnPropertyChanged("TargetElements");
            }
        }
        /// <summary>
        /// Adds column mapping
        /// </summary>
        public void AddColumnMapping()
        {
            // CanAddColumnMapping always returns true, so this check never blocks.
            if (CanAddColumnMapping())
            {
                var column = new ImportColumnDefinition();
                // The definition is added to the model directly because the collection listener
                // only mirrors removals, not additions.
                Model.Columns.Add(column);
                // A new mapping has no source column yet and is selected immediately so it can be
                // edited.
                var viewModel = new ColumnViewModel(this, column, null);
                Columns.Add(viewModel);
                this.SelectedColumnViewModel = viewModel;
            }
        }
        /// <summary>
        /// Removes selected column mapping
        /// </summary>
        public void RemoveColumnMapping()
        {
            if (CanRemoveColumnMapping())
            {
                // Removing from Columns raises a Remove notification, and OnCollectionChanged
                // deletes the matching definition from Model.Columns, so it is not removed here.
                Columns.Remove(SelectedColumnViewModel);
                SelectedColumnViewModel = null;

                // The definition-level error is reset and recomputed by the workbook, then both
                // save commands re-query, as removing a mapping may resolve or create errors.
                this.WorkbookViewModel.DefinitionViewModel.Error = null;
                this.WorkbookViewModel.CheckErrors();
                this.WorkbookViewModel.DefinitionViewModel.SaveAndCloseDefinitionCommand.InvalidateCanExecute();
                this.WorkbookViewModel.DefinitionViewModel.SaveDefinitionCommand.InvalidateCanExecute();
            }
        }
        /// <summary>
        /// Determines if we can remove selected column mapping
        /// </summary>
        /// <returns>True if we can remove, false otherwise</returns>
        public bool CanRemoveColumnMapping()
        {
            return SelectedColumnViewModel != null;
        }
        /// <summary>
        /// Determines if we can add column mapping
        /// </summary>
        /// <returns>True if we can add, false otherwise</returns>
        public bool CanAddColumnMapping()
        {
            return true;
        }
        /// <summary>
        /// Automatically generates column mapping on the basis of source worksheet columns
        /// and target entity properties using <see cref="ImportDefinitionBuilder"/>.
        /// </summary>
        public void AutogenerateColumnMapping()
        {
            // Requires a target entity, so TargetEntity.Element is non-null below.
            if (CanAutogenerateColumnMapping())
            {
                // The builder receives only the sheet's column names, the target entity and the
                // localizer; its definitions replace all existing mappings.
                var columnDefinitions = ImportDefinitionBuilder.BuildColumnMappings(
                        SourceWorksheet.Columns.Select(c => c.Name).ToArray(),
                        TargetEntity.Element,
                        localizer);

                // Clear raises a Reset notification rather than Remove, which OnCollectionChanged
                // ignores, so the definitions are cleared explicitly.
                Columns.Clear();
                Model.Columns.Clear();

                foreach (var columnDefinition in columnDefinitions)
                {
                    Model.Columns.Add(columnDefinition);
                    var columnViewModel = new ColumnViewModel(this, columnDefinition, SourceWorksheet.Columns.Where(x => x.Name == columnDefinition.SourceColumnName).FirstOrDefault());
                    ModelProperty prop;
                    Relation rel;
                    // The generated target name is resolved first among properties and then among
                    // relations; if neither matches, TargetProperty stays as the ColumnViewModel
                    // constructor left it.
                    if (TargetEntity.Element.Properties.TryGetValue(columnDefinition.TargetPropertyName, out prop))
                    {
                        columnViewModel.TargetProperty = TargetElements.SingleOrDefault(e => e.Element == prop);
                    }
                    else if (TargetEntity.Element.Relations.TryGetValue(columnDefinition.TargetPropertyName, out rel))
                    {
                        columnViewModel.TargetProperty = TargetElements.SingleOrDefault(e => e.Element == rel);
                    }
                    Columns.Add(columnViewModel);
                }

                // Only a source column named exactly "Status" is picked; if none exists, the
                // existing status column setting is kept.
                var status = SourceWorksheet.Columns.FirstOrDefault(x => x.Name == "Status");
                if (status != null)
                {
                    this.StatusColumn = status;
                }
            }
        }

        /// <summary>
        /// Opens the advanced settings dialog with the current insert and update expressions and
        /// writes them back only when it closes with a true dialog result.
        /// </summary>
        public void AdvancedWorksheetSettings()
        {
            ModalWindow w = new ModalWindow();
            
            var content = CompositionCatalog.Current.GetExportedValue<SheetAdvancedOptions>();
            content.ViewModel.HandleOnInsertExpression = HandleOnInsertExpression;
            content.ViewModel.HandleOnUpdateExpression = HandleOnUpdateExpression;
			// The title is formatted from the source sheet name and the target entity's friendly
			// name; with no target entity, an empty name is used.
			content.ViewModel.Title = string.Format(Properties.Resources.ImportDefinition_SheetAdvancedTitleMapping, SourceWorksheet.Name, TargetEntity != null ? TargetEntity.FriendlyName : string.Empty);
			w.Title = DaldaVia.UI.Import.Properties.Resources.ImportDefinition_SheetAdvancedTitle;
            w.Width = 600;
            w.Content = content;

            // On cancel or close without confirmation, the edits made in the dialog are discarded;
            // on confirm they go through the property setters, which raise change notifications.
            w.Closed += (s, e) =>
            {
                if (e.DialogResult == true)
                {
                    HandleOnInsertExpression = content.ViewModel.HandleOnInsertExpression;
                    HandleOnUpdateExpression = content.ViewModel.HandleOnUpdateExpression;
                }
            };

            // Any exception from the window preparation event is ignored, so a failing subscriber
            // does not stop the dialog from opening.
            try
            {
                EventAggregator.Instance.GetEvent<Windows.Controls.Events.PrepareWindowEvent>().Publish(new PrepareWindowEventArgs(w));
            }
            catch (Exception) { }

            w.ShowDialog();
        }

        /// <summary>
        /// Determines if we can automatically generate column mapping
        /// </summary>
        /// <returns>True if we can automatically generate column mapping, false otherwise</returns>
        public bool CanAutogenerateColumnMapping()
        {
            return TargetEntity != null;
        }
        /// <summary>
        /// Tries to find target entity in given context
        /// </summary>
        public void FindTargetEntity()
        {
            // With no stored entity name, nothing is resolved and TargetEntity stays null.
            if (!string.IsNullOrEmpty(Model.TargetModelEntityName))
            {
                ModelEntityBase target = null;
                // The name is first confirmed in the context model, then the matching wrapper is
                // taken from the workbook's list by element name; SingleOrDefault throws if that
                // list holds more than one match.
                if (ContextModel.Entities.TryGetValue(Model.TargetModelEntityName, out target))
                {
                    // Setting TargetEntity runs its setter, which reloads TargetElements and
                    // re-binds every column.
                    TargetEntity = this.WorkbookViewModel.TargetElements.SingleOrDefault(e => e.Element.Name == target.Name);
                }
            }
        }

        /// <summary>
        /// Re-matches column mappings with target properties
        /// </summary>
        public void RematchTargetProperties()
        {
            foreach (var column in Columns)
            {
                // Without a target entity, every column loses its target binding.
                if (TargetEntity != null)
                {
                    ModelProperty modelProperty;
                    Relation modelReation;
                    // A property takes precedence over a relation with the same name; if the name
                    // matches neither, the binding is cleared rather than kept.
                    if (TargetEntity.Element.Properties.TryGetValue(column.Model.TargetPropertyName, out modelProperty))
                    {
                        column.TargetProperty = TargetElements.SingleOrDefault(e => e.Element == modelProperty);
                    }
                    else if (TargetEntity.Element.Relations.TryGetValue(column.Model.TargetPropertyName, out modelReation))
                    {
                        column.TargetProperty = TargetElements.SingleOrDefault(e => e.Element == modelReation);
                    }
                    else
                    {
                        column.TargetProperty = null;
                    }
                }
                else
                {
                    column.TargetProperty = null;
                }
            }
        }
        #endregion

        #region IWeakEventListener

        /// <summary>
        /// Returning true tells the weak event manager the event was handled; events from any other
        /// manager are declined with false.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                OnCollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Raises PropertyChanged only if anything is subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals are mirrored into Model.Columns; additions and resets must update the
            // definition themselves, as AddColumnMapping and AutogenerateColumnMapping do.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                (from c in e.OldItems.Cast<ColumnViewModel>() select c.Model)
                    .ToList().ForEach(s => Model.Columns.Remove(s));
            }
        }

        #endregion
        /// <summary>
        /// Any property change on the selected column makes bindings re-read this sheet's Error,
        /// since the required-field check depends on column mappings.
        /// </summary>
        private void OnSelectedColumnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPropertyChanged("Error");
        }
    }
}
