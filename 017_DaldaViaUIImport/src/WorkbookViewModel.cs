/*
 * Edits an import book definition for the UI by wrapping each ImportSheetDefinition in
 * Model.Sheets in a WorksheetViewModel. Add, remove and move operations keep Sheets in the same
 * order as Model.Sheets. A preview workbook supplies each sheet's source worksheet by name, and
 * when none is given one is built from the definition itself. Validation is gathered from the
 * sheets through IDataErrorInfo, and any property change on the selected sheet re-raises Error and
 * HasError. The delete and move commands act on the selected sheet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Import;
using DaldaVia.Data.Localization;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Import
{
    public class WorkbookViewModel : INotifyPropertyChanged, IWeakEventListener, IDataErrorInfo
    {
        private readonly ObservableCollection<ImportColumnType>
            sourceColumnTypes = new ObservableCollection<ImportColumnType>();

        private readonly ObservableCollection<WorksheetViewModel> sheets = new ObservableCollection<WorksheetViewModel>();
        private readonly ImportBookDefinition model;
        private readonly Model contextModel;
        private PreviewWorkbook sourceWorkbook;
        private LocalizedModelElement<ModelEntityBase>[] targetElements;
        private WorksheetViewModel selectedWorksheetViewModel;
        private bool hasError;
        private NameLocalizer localizer;

        public WorkbookViewModel(ImportBookDefinition model, Model contextModel, PreviewWorkbook sourceWorkbook, NameLocalizer localizer)
        {
            // This insertion order is the order the column types are offered in.
            // The types the import engine parses: numbers of every kind are read as Numeric (decimal).
            this.sourceColumnTypes.Add(ImportColumnType.Text);
            this.sourceColumnTypes.Add(ImportColumnType.Numeric);
            this.sourceColumnTypes.Add(ImportColumnType.DateTime);
            this.sourceColumnTypes.Add(ImportColumnType.Date);

            this.contextModel = contextModel;
            this.model = model;
            this.sourceWorkbook = sourceWorkbook;
            this.localizer = localizer;

            // With no preview workbook, one is built from the column names the definition already
            // references, so sheets can still be matched to a source worksheet.
            if (this.sourceWorkbook == null)
            {
                this.sourceWorkbook = CreateDefaultPreviewWorkbook(model);
            }

            // Target entities are offered sorted by their localized friendly name.
            this.targetElements = ImportDefinitionViewModel.GetImportableEntities(this.ContextModel.Entities).Select(e => new LocalizedModelElement<ModelEntityBase>(e, localizer)).OrderBy(e => e.FriendlyName).ToArray();

            foreach (var ws in model.Sheets)
            {
                // FirstOrDefault leaves SourceWorksheet null when no preview worksheet has the
                // sheet's SourceWorksheetName.
                this.sheets.Add(new WorksheetViewModel(this, ws, contextModel, this.sourceWorkbook.Worksheets.Where(sws=>sws.Name == ws.SourceWorksheetName).FirstOrDefault(), this.localizer));
            }
            // The listener is attached only after the initial sheets are added, so the Add
            // handler, which auto-selects a first sheet, does not run during construction.
            CollectionChangedEventManager.AddListener(this.sheets, this);

            this.DeleteSelectedWorksheetMappingCommand = new DelegateCommand(
                o => this.DeleteSelectedWorksheetMapping(),
                o => this.CanDeleteSelectedWorksheetMapping());

            this.MoveSelectedUpCommand = new DelegateCommand(o => this.MoveSelectedUp(), o => this.CanMoveSelectedUp());
            this.MoveSelectedDownCommand = new DelegateCommand(o => this.MoveSelectedDown(), o => this.CanMoveSelectedDown());

            // Selection is set last because the setter invalidates the three commands, which must
            // already exist.
            this.SelectedWorksheetViewModel = this.Sheets.FirstOrDefault();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ImportDefinitionViewModel DefinitionViewModel { get; set; }

        public ImportBookDefinition Model { get { return this.model; } }

        public Model ContextModel { get { return this.contextModel; } }

        public PreviewWorkbook SourceWorkbook
        {
            get { return this.sourceWorkbook; }

            set
            {
                if (this.sourceWorkbook != value)
                {
                    this.sourceWorkbook = value;
                    // A null workbook leaves every sheet's current SourceWorksheet untouched.
                    // Otherwise each sheet is rematched by name, possibly to null.
                    if (this.sourceWorkbook != null)
                    {
                        foreach (var s in this.Sheets)
                        {
                            s.SourceWorksheet =
                                this.sourceWorkbook.Worksheets.Where(sws => sws.Name == s.Model.SourceWorksheetName)
                                    .FirstOrDefault();
                        }
                    }
                    this.OnPropertyChanged("SourceWorkbook");
                }
            }
        }

        public IEnumerable<LocalizedModelElement<ModelEntityBase>> TargetElements { get { return this.targetElements; } }

        public ObservableCollection<ImportColumnType> SourceColumnTypes { get { return this.sourceColumnTypes; } }

        public ObservableCollection<WorksheetViewModel> Sheets { get { return this.sheets; } }

        public WorksheetViewModel SelectedWorksheetViewModel
        {
            get { return this.selectedWorksheetViewModel; }

            set
            {
                // Only the selected sheet is watched. The handler moves from the old selection to
                // the new one, so changes on other sheets do not trigger CheckErrors.
                if (this.selectedWorksheetViewModel != value)
                {
                    if (this.selectedWorksheetViewModel != null)
                    {
                        this.selectedWorksheetViewModel.PropertyChanged -= this.OnPropertyChangedOnSelectedWorksheet;
                    }
                    this.selectedWorksheetViewModel = value;
                    if (this.selectedWorksheetViewModel != null)
                    {
                        this.selectedWorksheetViewModel.PropertyChanged += this.OnPropertyChangedOnSelectedWorksheet;    
                    }
                    this.OnPropertyChanged("SelectedWorksheetViewModel");
                    this.DeleteSelectedWorksheetMappingCommand.InvalidateCanExecute();
                    this.MoveSelectedUpCommand.InvalidateCanExecute();
                    this.MoveSelectedDownCommand.InvalidateCanExecute();
                }
            }
        }

        public bool HasError { get { return this.hasError; } }

        public DelegateCommand DeleteSelectedWorksheetMappingCommand { get; private set; }

        public DelegateCommand MoveSelectedUpCommand { get; private set; }

        public DelegateCommand MoveSelectedDownCommand { get; private set; }

        public string Error
        {
            get
            {
                // Errors are computed on demand. hasError is a cache refreshed here, and HasError
                // is raised only when the cached value flips.
                var error = this[null];

                if (this.hasError != (error != null))
                {
                    this.hasError = error != null;
                    this.OnPropertyChanged("HasError");
                }

                return error;
            }
        }

        /// <summary>
        /// Asks each sheet in order and returns the first non-empty message. If no sheet has one,
        /// it returns the last sheet's answer, or null when there are no sheets.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string error = null;
                foreach (var sheet in this.Sheets)
                {
                    error = sheet[columnName];
                    if (!string.IsNullOrEmpty(error))
                    {
                        break;
                    }
                }

                return error;
            }
        }

        /// <summary>
        /// Sheet definitions naming the same source worksheet merge into one preview worksheet, and
        /// the HashSets drop repeated names. For example, two sheets on "S1" with columns {a, b}
        /// and {b, c}, both using status column st, give one worksheet S1 with columns a, b, c and
        /// st. Each SourceWorksheetName must be non-null, since Dictionary rejects null keys.
        /// </summary>
        public static PreviewWorkbook CreateDefaultPreviewWorkbook(ImportBookDefinition book)
        {
            var columns = new Dictionary<string, HashSet<string>>();
            
            //Add all columns from the definition
            foreach (var sheet in book.Sheets)
            {
                HashSet<string> sheetColumns;
                if (!columns.TryGetValue(sheet.SourceWorksheetName, out sheetColumns))
                {
                    sheetColumns = new HashSet<string>();
                    columns.Add(sheet.SourceWorksheetName, sheetColumns);		
                }
                foreach (var col in sheet.Columns)
                {
                    sheetColumns.Add(col.SourceColumnName);
                }
                sheetColumns.Add(sheet.StatusColumnName);
            }

            return new PreviewWorkbook(columns.Select(s=> new PreviewWorksheet(s.Key, s.Value.Select(c=> new PreviewColumn(c, null, null)))));
        }

        /// <summary>
        /// The new definition is appended to Model.Sheets here because the Add case of
        /// Sheets_CollectionChanged only handles selection. The new sheet starts with no source
        /// worksheet.
        /// </summary>
        public void AddWorksheetMapping()
        {
            var model = new ImportSheetDefinition();
            this.Model.Sheets.Add(model);
            var vmodel = new WorksheetViewModel(this, model, this.ContextModel, null, this.localizer);
            this.Sheets.Add(vmodel);
            this.MoveSelectedUpCommand.InvalidateCanExecute();
            this.MoveSelectedDownCommand.InvalidateCanExecute();
        }

        public void RemoveWorksheetMapping(WorksheetViewModel viewmodel)
        {
            // CheckErrors re-raises Error so the shown validation is recomputed without the
            // removed sheet.
            this.Sheets.Remove(viewmodel);
            this.Model.Sheets.Remove(viewmodel.Model);
            this.CheckErrors();
        }

        public void DeleteSelectedWorksheetMapping()
        {
            if (this.CanDeleteSelectedWorksheetMapping())
            {
                var selectedVM = this.SelectedWorksheetViewModel;
                this.RemoveWorksheetMapping(selectedVM);
                // Clearing the selection disables delete and move until another sheet is picked.
                this.SelectedWorksheetViewModel = null;
            }
        }

        public bool CanDeleteSelectedWorksheetMapping()
        {
            return this.SelectedWorksheetViewModel != null;
        }

        public void MoveSelectedUp()
        {
            if (this.CanMoveSelectedUp())
            {
                var viewmodel = this.SelectedWorksheetViewModel;
                var index = this.Sheets.IndexOf(viewmodel);
                // RemoveAt raises the Remove collection change, whose handler takes
                // viewmodel.Model out of Model.Sheets, so the Insert below puts it back at the new
                // index. For example, [A, B, C] with C selected (index 2) becomes [A, B], then [A,
                // C, B], and Model.Sheets follows the same way.
                this.Sheets.RemoveAt(index);
                this.Sheets.Insert(index - 1, viewmodel);

                this.Model.Sheets.Insert(index-1, viewmodel.Model);
                // If the selection changed while the item was out of the list, this restores it.
                // Otherwise the setter sees the same value and does nothing, which is why both
                // commands are invalidated explicitly afterwards.
                this.SelectedWorksheetViewModel = viewmodel;
                this.MoveSelectedDownCommand.InvalidateCanExecute();
                this.MoveSelectedUpCommand.InvalidateCanExecute();
            }
        }

        public void MoveSelectedDown()
        {
            if (this.CanMoveSelectedDown())
            {
                var viewmodel = this.SelectedWorksheetViewModel;
                var index = this.Sheets.IndexOf(viewmodel);
                // This uses the same remove-then-insert as MoveSelectedUp, but at index + 1. For
                // example, [A, B, C] with A selected becomes [B, C] after RemoveAt(0) and [B, A,
                // C] after Insert(1).
                this.Sheets.RemoveAt(index);
                this.Sheets.Insert(index + 1, viewmodel);

                this.Model.Sheets.Insert(index + 1, viewmodel.Model);
                this.SelectedWorksheetViewModel = viewmodel;
                this.MoveSelectedDownCommand.InvalidateCanExecute();
                this.MoveSelectedUpCommand.InvalidateCanExecute();
            }
        }

        public bool CanMoveSelectedUp()
        {
            // IndexOf gives 0 for the first sheet, so the top entry cannot move up.
            return this.SelectedWorksheetViewModel != null && this.Sheets.IndexOf(this.SelectedWorksheetViewModel) > 0;
        }

        public bool CanMoveSelectedDown()
        {
            // The last sheet has index Count - 1 and cannot move down.
            return this.SelectedWorksheetViewModel != null && this.Sheets.IndexOf(this.SelectedWorksheetViewModel) < this.Sheets.Count - 1;
        }

        /// <summary>
        /// Handles only CollectionChangedEventManager events raised by this object's own sheets
        /// collection, and returns false for anything else so the event counts as unhandled.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager) && sender == this.sheets)
            {
                var arg = (NotifyCollectionChangedEventArgs)e;
                this.Sheets_CollectionChanged(sender, arg);
                return true;
            }
            return false;
        }
        public void CheckErrors()
        {
            // Raising Error makes bindings read that getter, which recomputes hasError.
            this.OnPropertyChanged("Error");
            this.OnPropertyChanged("HasError");
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Sheets_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var panels = (ObservableCollection<WorksheetViewModel>)sender;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // A count of 1 after an Add means the collection was empty, so the first sheet
                    // added becomes selected automatically.
                    if (panels.Count == 1)
                    {
                        this.SelectedWorksheetViewModel = panels.FirstOrDefault();
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Keeps Model.Sheets in step with Sheets on every removal, including the
                    // RemoveAt calls in the move methods.
                    e.OldItems.Cast<WorksheetViewModel>().Select(wm=>wm.Model).ToList().ForEach(s=> this.Model.Sheets.Remove(s));
                    break;

            }
        }

        private void OnPropertyChangedOnSelectedWorksheet(object @source, PropertyChangedEventArgs args)
        {
            this.CheckErrors();
        }
    }
}
