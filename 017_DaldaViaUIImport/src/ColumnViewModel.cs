/*
 * Edits one column mapping of an import worksheet by writing through to its stored
 * ImportColumnDefinition. The source column and target element are held as objects but stored on
 * the model by name, and only when a non-null value is set. Each such change raises "Error" so the
 * view checks the mapping again. The validation reads the worksheet's status column, so the
 * worksheet also calls UpdateError when that changes. AdvancedOptions copies the stored options
 * into a dialog and copies them back only if the dialog is confirmed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Import;
using DaldaVia.Data.Localization;
using DaldaVia.UI.Common.Composition;
using DaldaVia.Windows.Controls;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Import
{
    /// <summary>
    /// View model of one column mapping of a worksheet: the source column of the preview and the target
    /// property or relation are written through to the stored <see cref="ImportColumnDefinition"/> by name.
    /// </summary>
    public class ColumnViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private PreviewColumn sourceColumn;
        private LocalizedModelElement<ModelElement> targetProperty;

        public ColumnViewModel(WorksheetViewModel worksheetViewModel, ImportColumnDefinition model, PreviewColumn sourceColumn)
        {
            this.WorksheetViewModel = worksheetViewModel;
            this.Model = model;
            this.sourceColumn = sourceColumn;
            // The command ignores its parameter and can always run.
            this.AdvancedOptionsCommand = new DelegateCommand(o => this.AdvancedOptions());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public WorksheetViewModel WorksheetViewModel { get; private set; }

        public ImportColumnDefinition Model { get; private set; }

        public DelegateCommand AdvancedOptionsCommand { get; private set; }

        /// <summary>
        /// Null when the stored source column name is not in the preview; the stored name is kept then.
        /// </summary>
        public PreviewColumn SourceColumn
        {
            get { return this.sourceColumn; }
            set
            {
                this.sourceColumn = value;
                // Setting null keeps the previously stored name, so clearing the selection does
                // not erase the model's mapping.
                if (value != null)
                {
                    this.Model.SourceColumnName = value.Name;
                }
                this.OnPropertyChanged("SourceColumn");
                // Raising "Error" after "SourceColumn" lets the view re-read the combined error,
                // which covers both the source and target checks.
                this.UpdateError();
            }
        }

        /// <summary>
        /// Null when the target entity holds no element of the stored name; the stored name is kept then.
        /// </summary>
        public LocalizedModelElement<ModelElement> TargetProperty
        {
            get { return this.targetProperty; }
            set
            {
                this.targetProperty = value;
                if (value != null)
                {
                    // Relations as well as properties are stored by their element name, so the
                    // stored definition does not record which kind of element was chosen.
                    this.Model.TargetPropertyName = value.Element.Name;
                }
                this.OnPropertyChanged("TargetProperty");
                this.UpdateError();
            }
        }

        public bool IsKey
        {
            get { return this.Model.IsKey; }
            set
            {
                this.Model.IsKey = value;
                // There is no equality check, so every set raises the notification, including the
                // write-back from the advanced options dialog.
                this.OnPropertyChanged("IsKey");
            }
        }

        public string Error
        {
            // A null column name runs both checks below.
            get { return this[null]; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = null;
                if (columnName == "SourceColumn" || columnName == null)
                {
                    if (this.SourceColumn == null)
                    {
                        // A missing source is reported before the status column check, because
                        // Name is only read when a column is set.
                        result = Properties.Resources.ImportDefinition_SourceColumnNotSet;
                    }
                    else if (this.SourceColumn.Name == this.WorksheetViewModel.Model.StatusColumnName)
                    {
                        // The sheet's status column cannot also be mapped as a data column; the
                        // check compares names.
                        result = string.Format(Properties.Resources.ImportSheetDefinition_StatusColumnAssignedTwice, this.SourceColumn.Name);
                    }
                }

                // This block runs after the source checks and overwrites result. When both the
                // source and the target are unset, Error reports only the missing target.
                if (columnName == "TargetProperty" || columnName == null)
                {
                    if (this.TargetProperty == null)
                    {
                        result = Properties.Resources.ImportDefinition_TargetPropertyIsNotSet;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Raised again when something the checks read has changed elsewhere (e.g. the status column of the sheet).
        /// </summary>
        public void UpdateError()
        {
            this.OnPropertyChanged("Error");
        }

        /// <summary>
        /// Opens the advanced column options with the stored values and writes them back when the dialog
        /// closes with a true result.
        /// </summary>
        public void AdvancedOptions()
        {
            var window = new ModalWindow();
            var content = CompositionCatalog.Current.GetExportedValue<ColumnAdvancedOptions>();
            var options = content.ViewModel;
            options.PreprocessFormula = this.Model.PreprocessFormula;
            options.PostprocessFormula = this.Model.PostprocessFormula;
            options.HandleOnInsertExpression = this.Model.HandleOnInsertExpression;
            options.HandleOnUpdateExpression = this.Model.HandleOnUpdateExpression;
            options.Optional = this.Model.Optional;
            options.IsKey = this.Model.IsKey;
            options.SourceColumnType = this.Model.SourceColumnType;
            // This is false for a relation target and for an unset target.
            options.IsPropertyMapping = this.TargetProperty != null && this.TargetProperty.Element is ModelProperty;
            options.TargetEntity = this.WorksheetViewModel.TargetEntity != null ? this.WorksheetViewModel.TargetEntity.Element : null;
            // The label is built from the stored names, so it still shows both names when
            // SourceColumn or TargetProperty is null. For example, source "A" and target "B" give
            // "A -> B".
            options.MappingName = this.Model.SourceColumnName + " -> " + this.Model.TargetPropertyName;
            window.Title = Properties.Resources.ImportDefinition_ColumnAdvancedTitle;
            window.Width = 600;
            window.Content = content;
            // The handler is attached before the dialog is shown. Any result other than true,
            // including a closed window, leaves the model unchanged.
            window.Closed += (s, e) =>
            {
                if (e.DialogResult == true)
                {
                    this.Model.PreprocessFormula = options.PreprocessFormula;
                    this.Model.PostprocessFormula = options.PostprocessFormula;
                    this.Model.HandleOnInsertExpression = options.HandleOnInsertExpression;
                    this.Model.HandleOnUpdateExpression = options.HandleOnUpdateExpression;
                    this.Model.Optional = options.Optional;
                    // This goes through the IsKey property rather than Model, so bindings to IsKey
                    // are notified.
                    this.IsKey = options.IsKey;
                    // A dialog that leaves the type unset stores ImportColumnType.Default.
                    this.Model.SourceColumnType = options.SourceColumnType ?? ImportColumnType.Default;
                }
            };
            window.ShowDialog();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
