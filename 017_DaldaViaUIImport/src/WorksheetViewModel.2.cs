/*
 * Edits the import mapping for one worksheet. It links an ImportSheetDefinition to a preview
 * worksheet and a target model entity, and keeps one ColumnViewModel per column definition. The
 * column collection and the definition's Columns list are kept in step by hand: adds go to both,
 * and removals reach the definition through a weak collection-changed listener. Setting
 * TargetEntity reloads the sorted list of target elements and then rematches every column against
 * it. Validation goes through the IDataErrorInfo indexer, and Error runs every check at once.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Import;
using DaldaVia.Data.Localization;
using DaldaVia.Data.Script;
using DaldaVia.UI.Common;
using DaldaVia.UI.Import.Properties;

namespace DaldaVia.UI.Import
{
    public class WorksheetViewModel : INotifyPropertyChanged, IWeakEventListener, IDataErrorInfo
    {
        #region Private fields

        private ImportSheetDefinition model;
        /// <summary>
        /// Held weakly so this view model does not keep its workbook alive; once the workbook is
        /// collected, the WorkbookViewModel property returns null.
        /// </summary>
        private WeakReference workbookViewModel;
        private Model contextModel;
        private PreviewWorksheet sourceWorksheet;
        private LocalizedModelElement<ModelEntityBase> targetEntity;
        /// <summary>
        /// Mirrors Model.Columns one to one; only removals flow back to the definition
        /// automatically, through OnCollectionChanged.
        /// </summary>
        private ObservableCollection<ColumnViewModel> columns = new ObservableCollection<ColumnViewModel>();
        /// <summary>
        /// The target entity's properties and relations, wrapped with friendly names and sorted,
        /// which column TargetProperty values are matched against by element reference.
        /// </summary>
        private ObservableCollection<LocalizedModelElement<ModelElement>> targetElements = new ObservableCollection<LocalizedModelElement<ModelElement>>();
        private ColumnViewModel selectedColumnViewModel;
        private NameLocalizer localizer;
        #endregion

        #region Properties

        public WorkbookViewModel WorkbookViewModel
        {
            // The as-cast yields null once the weak target has been collected.
            get { return this.workbookViewModel.Target as WorkbookViewModel; }
        }

        public ImportSheetDefinition Model
        {
            get { return model; }
        }

        /// <summary>
        /// ColumnViewModel currently selected in the view
        /// </summary>
        public ColumnViewModel SelectedColumnViewModel
        {
            get { return selectedColumnViewModel; }
            set
            {
                // The old column is unsubscribed before the swap, so only the currently selected
                // column's changes raise Error on this view model.
                if (selectedColumnViewModel != value)
                {
                    if (selectedColumnViewModel != null)
                    {
                        this.selectedColumnViewModel.PropertyChanged -= this.OnSelectedColumnPropertyChanged;
                    }
                    this.selectedColumnViewModel = value;
                    if (selectedColumnViewModel != null)
                    {
                        this.selectedColumnViewModel.PropertyChanged += this.OnSelectedColumnPropertyChanged;
                    }
                    this.OnPropertyChanged("SelectedColumnViewModel");
                    // Removal is only possible while a column is selected, so the command state is
                    // refreshed on every change of selection.
                    this.RemoveColumnMappingCommand.InvalidateCanExecute();
                }
            }
        }

        public DelegateCommand AddColumnMappingCommand { get; set; }

        public DelegateCommand RemoveColumnMappingCommand { get; set; }

        public DelegateCommand AutogenerateColumnMappingCommand { get; set; }

        public PreviewWorksheet SourceWorksheet
        {
            get
            {
                return this.sourceWorksheet;
            }
            set
            {
                if (this.sourceWorksheet != value)
                {
                    this.sourceWorksheet = value;

                    // Setting null leaves Model.SourceWorksheetName and the column bindings as
                    // they were.
                    if (this.sourceWorksheet != null)
                    {
                        this.Model.SourceWorksheetName = this.sourceWorksheet.Name;
                        foreach (ColumnViewModel columnViewModel in this.Columns)
                        {
                            // Each column is rebound by name; a column whose source name is
                            // missing from the new sheet gets a null SourceColumn.
                            columnViewModel.SourceColumn = this.sourceWorksheet.Columns.Where(sc => sc.Name == columnViewModel.Model.SourceColumnName).FirstOrDefault();
                        }
                        // Goes through the StatusColumn setter, so if the new sheet has no column
                        // with the stored status name, Model.StatusColumnName is cleared to empty.
                        StatusColumn = this.sourceWorksheet.Columns.Where(sc => sc.Name == Model.StatusColumnName).FirstOrDefault();
                    }
                    this.OnPropertyChanged("SourceWorksheet");
                }
            }
        }

        public LocalizedModelElement<ModelEntityBase> TargetEntity
        {
            get
            {
                return this.targetEntity;
            }
            set
            {
                if (this.targetEntity != value)
                {
                    this.targetEntity = value;
                    // Setting null keeps the stored entity name in the definition, but still
                    // empties TargetElements and clears every column's TargetProperty.
                    if (this.targetEntity != null)
                    {
                        this.model.TargetModelEntityName = this.targetEntity.Element.Name;
                    }
                    // Must run before rematching, because RematchTargetProperties looks columns up
                    // in TargetElements.
                    this.LoadTargetElements();
                    this.RematchTargetProperties();
                    this.OnPropertyChanged("TargetEntity");
                    this.AutogenerateColumnMappingCommand.InvalidateCanExecute();
                }
            }
        }

        public ObservableCollection<LocalizedModelElement<ModelElement>> TargetElements
        {
            get
            {
                return this.targetElements;
            }
        }

        public ObservableCollection<ColumnViewModel> Columns
        {
            get
            {
                return this.columns;
            }
        }

        public PreviewColumn StatusColumn
        {
            get
            {
                // Not stored; the column is looked up by Model.StatusColumnName on every read, so
                // it is null when no sheet column carries that name.
                if (this.SourceWorksheet == null)
                {
                    return null;
                }
                return this.SourceWorksheet.Columns.Where(c => c.Name == this.Model.StatusColumnName).FirstOrDefault();
            }
            set
            {
                // Only the name is persisted; the model is written only when the name actually
                // differs.
                if (value != null)
                {
                    if (this.Model.StatusColumnName != value.Name)
                    {
                        this.Model.StatusColumnName = value.Name;
                    }
                }
                else
                {
                    if (this.Model.StatusColumnName != string.Empty)
                    {
                        this.Model.StatusColumnName = string.Empty;
                    }
                }

                // Every column refreshes its error, because the status column choice can conflict
                // with any column's source mapping.
                foreach (ColumnViewModel columnviewModel in this.Columns)
                {
                    columnviewModel.UpdateError();
                }

                this.OnPropertyChanged("StatusColumn");
            }
        }

        public Model ContextModel
        {
            get { return contextModel; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// workbookViewModel must still be alive and expose its TargetElements when
        /// FindTargetEntity runs at the end of construction.
        /// </summary>
        public WorksheetViewModel(WorkbookViewModel workbookViewModel, ImportSheetDefinition model, Model contextModel, PreviewWorksheet sourceWorksheet, NameLocalizer localizer)
        {
            this.workbookViewModel = new WeakReference(workbookViewModel);
            this.model = model;
            this.contextModel = contextModel;
            this.localizer = localizer;
            // With no preview sheet, a worksheet is built from the definition's column names with
            // empty sample arrays, so each column can still bind to a source column.
            this.sourceWorksheet = sourceWorksheet ??
                    new PreviewWorksheet(model.SourceWorksheetName,
                        model.Columns.Select(x => new PreviewColumn(x.SourceColumnName, new string[] { }, null)).ToArray());

            foreach (ImportColumnDefinition definition in model.Columns)
            {
                columns.Add(new ColumnViewModel(this, definition, this.sourceWorksheet.Columns.Where(swc => swc.Name == definition.SourceColumnName).FirstOrDefault()));
            }
            // Columns added in the loop above are not seen by the listener; later removals are
            // routed to OnCollectionChanged and removed from Model.Columns.
            CollectionChangedEventManager.AddListener(columns, this);
            // Commands are created before FindTargetEntity, because the TargetEntity setter it can
            // trigger invalidates AutogenerateColumnMappingCommand.
            this.AddColumnMappingCommand = new DelegateCommand(o => this.AddColumnMapping(), o => this.CanAddColumnMapping());
            this.RemoveColumnMappingCommand = new DelegateCommand(o => this.RemoveColumnMapping(), o => this.CanRemoveColumnMapping());
            this.AutogenerateColumnMappingCommand = new DelegateCommand(o => this.AutogenerateColumnMapping(), o => this.CanAutogenerateColumnMapping());
            // TargetEntity is still null here, so this only clears; the elements load when
            // FindTargetEntity assigns an entity.
            this.LoadTargetElements();
            this.FindTargetEntity();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Load elements of target entity.
        /// </summary>
        public void LoadTargetElements()
        {
            // Cleared even when no entity is set, so a null target leaves an empty list.
            this.TargetElements.Clear();
            if (this.TargetEntity != null)
            {
                // Properties and relations are merged and ordered by friendly name; for example,
                // elements named "Zip", "Amount" and "Customer" appear as Amount, Customer, Zip.
                foreach (LocalizedModelElement<ModelElement> element in this.TargetEntity.Element.Properties.Select(p => new LocalizedModelElement<ModelElement>(p, this.localizer))
                    .Union(this.TargetEntity.Element.Relations.Select(r => new LocalizedModelElement<ModelElement>(r, this.localizer)))
                    .OrderBy(x => x.FriendlyName))
                {
                    this.TargetElements.Add(element);
                }
                this.OnPropertyChanged("TargetElements");
            }
        }

        public void AddColumnMapping()
        {
            if (this.CanAddColumnMapping())
            {
                ImportColumnDefinition definition = new ImportColumnDefinition();
                // The definition is added first and separately, because the collection listener
                // ignores Add actions.
                this.Model.Columns.Add(definition);
                ColumnViewModel columnViewModel = new ColumnViewModel(this, definition, null);
                // The new, unmapped column becomes the selection, which also enables the remove
                // command.
                this.Columns.Add(columnViewModel);
                this.SelectedColumnViewModel = columnViewModel;
            }
        }

        public void RemoveColumnMapping()
        {
            if (this.CanRemoveColumnMapping())
            {
                // Removing from Columns raises a Remove action, and OnCollectionChanged then drops
                // the matching definition from Model.Columns.
                this.Columns.Remove(this.SelectedColumnViewModel);
                this.SelectedColumnViewModel = null;

                // Workbook-level errors are recomputed after the removal, and the save commands
                // are refreshed to match.
                this.WorkbookViewModel.DefinitionViewModel.Error = null;
                this.WorkbookViewModel.CheckErrors();
                this.WorkbookViewModel.DefinitionViewModel.SaveAndCloseDefinitionCommand.InvalidateCanExecute();
                this.WorkbookViewModel.DefinitionViewModel.SaveDefinitionCommand.InvalidateCanExecute();
            }
        }

        public bool CanRemoveColumnMapping()
        {
            return this.SelectedColumnViewModel != null;
        }

        public bool CanAddColumnMapping()
        {
            return true;
        }

        public void AutogenerateColumnMapping()
        {
            if (this.CanAutogenerateColumnMapping())
            {
                // Requires TargetEntity, as CanAutogenerateColumnMapping checks; the mappings are
                // built from the source column names alone.
                ImportColumnDefinition[] definitions = ImportDefinitionBuilder.BuildColumnMappings(this.SourceWorksheet.Columns.Select(c => c.Name).ToArray(),
                    this.TargetEntity.Element, this.localizer);

                // Clear raises a Reset rather than a Remove, which the listener ignores, so
                // Model.Columns has to be cleared explicitly as well.
                this.Columns.Clear();
                this.Model.Columns.Clear();

                foreach (ImportColumnDefinition definition in definitions)
                {
                    this.Model.Columns.Add(definition);
                    ColumnViewModel columnViewModel = new ColumnViewModel(this, definition, this.SourceWorksheet.Columns.Where(x => x.Name == definition.SourceColumnName).FirstOrDefault());
                    ModelProperty prop = null;
                    Relation rel = null;
                    // Properties are tried before relations, so a relation that shares a
                    // property's name is never chosen.
                    if (this.TargetEntity.Element.Properties.TryGetValue(definition.TargetPropertyName, out prop))
                    {
                        columnViewModel.TargetProperty = this.TargetElements.Where(e => e.Element == prop).SingleOrDefault();
                    }
                    else if (this.TargetEntity.Element.Relations.TryGetValue(definition.TargetPropertyName, out rel))
                    {
                        columnViewModel.TargetProperty = this.TargetElements.Where(e => e.Element == rel).SingleOrDefault();
                    }
                    this.Columns.Add(columnViewModel);
                }

                // A source column named exactly "Status" becomes the status column; if there is
                // none, the current status column is kept.
                PreviewColumn statusCol = this.SourceWorksheet.Columns.Where(x => x.Name == "Status").FirstOrDefault();
                if (statusCol != null)
                {
                    this.StatusColumn = statusCol;
                }
            }
        }

        public bool CanAutogenerateColumnMapping()
        {
            return this.TargetEntity != null;
        }

        public void FindTargetEntity()
        {
            // Nothing happens when the definition has no entity name, which leaves TargetEntity
            // null.
            if (!string.IsNullOrEmpty(this.Model.TargetModelEntityName))
            {
                ModelEntityBase target = null;

                // try to get entity based on entity name
                if (this.ContextModel.Entities.TryGetValue(this.Model.TargetModelEntityName, out target))
                {
                    // The entity is taken from the workbook's shared element list so that it is
                    // the same instance the view offers. SingleOrDefault gives null if no element
                    // has that name and throws if more than one does.
                    this.TargetEntity = this.WorkbookViewModel.TargetElements.SingleOrDefault(e => e.Element.Name == target.Name);
                }
            }
        }

        /// <summary>
        /// Rematch target properties with elements.
        /// </summary>
        public void RematchTargetProperties()
        {
            // Each column's stored TargetPropertyName is resolved against the current entity,
            // properties first, then relations.
            foreach (ColumnViewModel columnViewModel in this.Columns)
            {
                if (this.TargetEntity != null)
                {
                    ModelProperty modelProperty = null;
                    Relation modelReation = null;

                    if (this.TargetEntity.Element.Properties.TryGetValue(columnViewModel.Model.TargetPropertyName, out modelProperty))
                    {
                        columnViewModel.TargetProperty = this.TargetElements.SingleOrDefault(e => e.Element == modelProperty);
                    }
                    else if (this.TargetEntity.Element.Relations.TryGetValue(columnViewModel.Model.TargetPropertyName, out modelReation))
                    {
                        columnViewModel.TargetProperty = this.TargetElements.SingleOrDefault(e => e.Element == modelReation);
                    }
                    else
                    {
                        // A name that the current entity does not have leaves the column unmapped,
                        // but its stored name in the definition is untouched.
                        columnViewModel.TargetProperty = null;
                    }
                }
                else
                {
                    columnViewModel.TargetProperty = null;
                }
            }
        }

        #endregion

        #region IWeakEventListener Members

        /// <summary>
        /// Only collection-change events from the Columns listener are handled; returning true
        /// tells the weak event manager the event was consumed.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                this.OnCollectionChanged(sender, (NotifyCollectionChangedEventArgs)e);
                return true;
            }
            return false;
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Event handlers
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    // The definitions are copied to a list before removal, so Model.Columns is not
                    // changed while OldItems is being enumerated.
                    e.OldItems.Cast<ColumnViewModel>().Select(c => c.Model).ToList().ForEach(s =>
                        {
                            this.Model.Columns.Remove(s);
                        });
                    break;
                // Add, Replace, Move and Reset are ignored, so callers that add or clear columns
                // keep Model.Columns in step themselves.
                default:
                    break;
            }
        }

        /// <summary>
        /// Handle Selected column changed to notify about the possible changes in the Error property.
        /// </summary>
        /// <param name="sender">Sender object.</param>
        /// <param name="args">Event arguments.</param>
        private void OnSelectedColumnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            this.OnPropertyChanged("Error");
        }

        public string Error
        {
            // Passing null runs every check in the indexer, including the required-field check
            // that only a null name reaches.
            get { return this[null]; }
        }

        /// <summary>
        /// Checks run in order and each failing one overwrites the previous message, so only the
        /// last failure is returned. For example, with no target entity and no source worksheet,
        /// the result is the worksheet message.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                if ((columnName == "TargetEntity") || (columnName == null))
                {
                    if (this.TargetEntity == null)
                    {
                        error = string.Format(Resources.ImportDefinition_TargetEntityIsNotSet, this.SourceWorksheet != null ? this.SourceWorksheet.Name : string.Empty);
                    }
                }

                if ((columnName == "StatusColumnName") || (columnName == null))
                {
                    // A column that already uses the status column as its source is an error; this
                    // check takes precedence over the sample-data check.
                    if (this.Columns.Any(x => x.Model.SourceColumnName == this.Model.StatusColumnName))
                    {
                        error = string.Format(Resources.ImportSheetDefinition_StatusColumnAssignedTwice, this.Model.StatusColumnName);
                    }
                    else if (this.StatusColumn != null)
                    {
                        // The status column must be empty in the preview; a single non-empty
                        // sample value is an error.
                        if (this.StatusColumn.SampleValues.Any(x => !string.IsNullOrEmpty(x)))
                        {
                            error = Resources.ImportSheetDefinition_StatusColumnContainsData;
                        }
                    }
                }

                if ((columnName == "SourceWorksheet") || (columnName == null))
                {
                    if (this.SourceWorksheet == null)
                    {
                        error = Resources.ImportDefinition_SourceWorksheetNotSet;
                    }
                }

                // Required-field checking only runs for the whole-object query and only once a
                // target entity is set.
                if ((columnName == null) && (this.TargetEntity != null))
                {
                    // When any column is marked as a key, the required-field warning is skipped
                    // entirely.
                    if (!this.Columns.Any(x => x.IsKey))
                    {
                        // warn the user about required fields that are not mapped
                        LocalizedModelElement<ModelElement>[] requiredFields =
                            this.TargetElements.Where(e =>
                            {
                                ModelProperty prop = e.Element as ModelProperty;
                                Relation rel = e.Element as Relation;
                                if (prop != null)
                                {
                                    return !prop.IsNullable && !prop.HasDefaultValueExpression;
                                }
                                else if (rel != null)
                                {
                                    return !rel.IsNullable && !rel.HasDefaultValueExpression;
                                }
                                return false;
                            }).ToArray();
                        for (int i = 0; i < requiredFields.Length; i++)
                        {
                            LocalizedModelElement<ModelElement> prop = requiredFields[i];
                            // A field counts as mapped only if some column both targets it and has
                            // a source column bound.
                            if (!this.Columns.Any(c => c.TargetProperty == prop && c.SourceColumn != null))
                            {
                                // Overwritten for each unmapped field, so with fields "Amount" and
                                // "Date" both unmapped, the message names "Date", the later one in
                                // the sorted list.
                                error = string.Format(Resources.ImportSheetDefinition_RequiredFieldNotMapped, prop.FriendlyName);
                            }
                        }
                    }
                }

                // Null means no check failed for the requested name.
                return error;
            }
        }

        #endregion
    }

}
