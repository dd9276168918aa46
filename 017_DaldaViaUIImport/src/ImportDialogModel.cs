/*
 * Holds the state and commands behind the import dialog: it reads a chosen source file into
 * memory, asks for confirmation before a real import, and runs a real or simulated import in the
 * background. An import first saves a task-state entity, then publishes PerformImportEvent with
 * the definition, source bytes and callbacks. When the import finishes, OnImportCompleted reads
 * the JSON result and report bytes back from that entity, refills Messages and deletes the entity.
 * IsBusy, BusyMessage and the command availability checks are updated along the way so the view
 * can show progress and enable save options only when data exists.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.ComponentModel.Composition;
using DaldaVia.Data;
using DaldaVia.Data.Import;
using DaldaVia.Data.Import.Events;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Import.Events;
using DaldaVia.Windows.Controls;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Import
{
    /// <summary>
    /// The import dialog supports the import of data:
    /// 
    /// Selection    : select the source file (e.g. *.xlsx) for the import definition
    /// Import       : import / simulate the definition of the import, inserting or updating some data
    /// Report       : save the report of the import
    /// Template     : save a template for the import definition
    /// 
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ImportDialogModel : INotifyPropertyChanged
    {
        public ImportDialogModel()
        {
            // Selecting a source is always allowed; the other commands depend on CanSaveTemplate,
            // CanSaveReport or CanImport and must be re-queried through InvalidateCanExecute
            // whenever the data those checks read changes.
            SelectSourceCommand = new DelegateCommand(o => SelectSource());

            SaveTemplateCommand = new DelegateCommand(o => SaveTemplate(), o => CanSaveTemplate());

            SaveReportCommand = new DelegateCommand(o => SaveReport(), o => CanSaveReport());

            // Simulate and real import share CanImport, but only the real import asks for
            // confirmation; simulation passes commit false straight to Import.
            SimulateImportCommand = new DelegateCommand(o => Import(false), o => CanImport());

            ImportCommand = new DelegateCommand(o => ImportWithPrompt(true), o => CanImport());
        }


        /// <summary>
        /// Event raised after import is completed
        /// </summary>
        public event EventHandler ImportCompleted;

        /// <summary>
        /// Gets/sets Data connection via which the data displayed should be retrieved
        /// </summary>
        public DataContextConnection TargetDataContextConnection
        {
            // The setter reads value.FullDataContext, so assigning null throws here; afterwards
            // Import and OnImportCompleted work through that full context.
            get { return targetDataContextConnection; }
            set
            {
                targetDataContextConnection = value;
                TargetDataContext = targetDataContextConnection.FullDataContext;
            }
        }

        public DataContext TargetDataContext { get; set; }

        /// <summary>
        /// Passed unchanged into PerformImportEventArgs on every import; it stays Guid.Empty unless
        /// ImportDefinitionId is set.
        /// </summary>
        Guid importDefinitionId = Guid.Empty;
        DataContextConnection targetDataContextConnection;

        /// <summary>
        /// The XAML based import description
        /// </summary>
        string importDefinition;
        public string ImportDefinition
        {
            get { return importDefinition; }
            set
            {
                // The inequality check avoids redundant notifications; when the text does change,
                // both import commands are re-queried because CanImport needs a non-empty
                // definition.
                if (importDefinition != value)
                {
                    importDefinition = value;

                    // Update commands
                    ImportCommand.InvalidateCanExecute();
                    SimulateImportCommand.InvalidateCanExecute();
                    SaveTemplateCommand.InvalidateCanExecute();

                    // Notify source has been changed
                    OnPropertyChanged("ImportDefinition");
                }
            }
        }

        /// <summary>
        /// Name of import definition
        /// </summary>
        string importDefinitionName;
        public string ImportDefinitionName
        {
            get { return importDefinitionName; }
            set
            {
                if (importDefinitionName != value)
                {
                    importDefinitionName = value;

                    // Notify source has been changed
                    OnPropertyChanged("ImportDefinitionName");
                }
            }
        }

        /// <summary>
        /// Set to true by SelectSource, SaveTemplate, SaveReport and Import; after an import it
        /// returns to false once the task-state entity has been deleted, or when a step fails.
        /// </summary>
        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Optional message for busy indicator
        /// </summary>
        string busyMessage = string.Empty;
        /// <summary>
        /// Filled by OnProgress while an import runs and reset to empty in OnImportCompleted.
        /// </summary>
        public string BusyMessage
        {
            get { return busyMessage; }
            set
            {
                if (busyMessage != value)
                {
                    busyMessage = value;
                    OnPropertyChanged("BusyMessage");
                }
            }
        }

        /// <summary>
        /// Result of the import definition execution (committed or simulated)
        /// </summary>
        ImportResult result;
        /// <summary>
        /// Assigned only in OnImportCompleted; CanSaveReport becomes true as soon as it is
        /// non-null.
        /// </summary>
        public ImportResult Result
        {
            get { return result; }
            set
            {
                if (result != value)
                {
                    result = value;
                    OnPropertyChanged("Result");
                }
            }
        }

        /// <summary>
        /// Report data returned after running the import
        /// </summary>
        public byte[] ReportData { get; private set; }

        /// <summary>
        /// Source to use for import, normally an Excel file
        /// </summary>
        byte[] sourceData;
        public byte[] SourceData
        {
            get { return sourceData; }
            set
            {
                // Arrays are compared by reference, so choosing the same file again still counts
                // as a change, because ReadFully returns a new array each time.
                if (sourceData != value)
                {
                    sourceData = value;

                    // Update commands
                    ImportCommand.InvalidateCanExecute();
                    SimulateImportCommand.InvalidateCanExecute();

                    // Notify source has been changed
                    OnPropertyChanged("SourceData");
                }
            }
        }

        /// <summary>
        /// Template to use for import, normally an Excel file
        /// </summary>
        byte[] templateData;
        public byte[] TemplateData
        {
            get { return templateData; }
            set
            {
                // Only SaveTemplateCommand is re-queried, since CanSaveTemplate is the only check
                // that reads templateData.
                if (templateData != value)
                {
                    templateData = value;

                    // Update commands
                    SaveTemplateCommand.InvalidateCanExecute();

                    // Notify source has been changed
                    OnPropertyChanged("TemplateData");
                }
            }
        }

        /// <summary>
        /// The setter only raises a notification; Import reads the importDefinitionId field
        /// directly.
        /// </summary>
        public Guid ImportDefinitionId
        {
            get { return importDefinitionId; }
            set
            {
                if (importDefinitionId != value)
                {
                    importDefinitionId = value;
                    OnPropertyChanged("ImportDefinitionId");
                }
            }
        }

        /// <summary>
        /// Time stamp of last source file selection, used to 
        /// inform user about spreadsheet source selection
        /// </summary>
        DateTime lastSelectSourceTimeStamp;

        /// <summary>
        /// Last filename selected for the source
        /// </summary>
        string lastSelectFilename;

        /// <summary>
        /// Status message indicating the selection source
        /// </summary>
        public string SelectSourceStatus
        {
            get
            {
                // The selected text appears only after a file has been read successfully; for a
                // 2048-byte file the result is the selected-source text followed by the full path,
                // the time of selection and "2048 bytes".
                if (lastSelectFilename != null)
                {
                    if (lastSelectSourceTimeStamp != default(DateTime) && SourceData!=null)
                    {
                        return  Properties.Resources.ImportDialog_SourceSelected + string.Format("{0}, {1}, {2} bytes", lastSelectFilename, lastSelectSourceTimeStamp, SourceData.Length);
                    }
                }
                return Properties.Resources.ImportDialog_NoSourceSelected;
            }
        }

        /// <summary>
        /// The same collection instance is kept for the model's lifetime, so bindings to Messages
        /// stay valid while UpdateMessageSheets clears and refills it.
        /// </summary>
        readonly ObservableCollection<ImportMessage> messages = new ObservableCollection<ImportMessage>();

        /// <summary>
        /// Contains the messages of the import result
        /// </summary>
        public ObservableCollection<ImportMessage> Messages
        {
            get { return messages; }
        }

        /// <summary>
        /// Select the source file
        /// </summary>
        public ICommand SelectSourceCommand { get; private set; }

        /// <summary>
        /// Save the template file
        /// </summary>
        public DelegateCommand SaveTemplateCommand { get; set; }

        /// <summary>
        /// Simulate the import
        /// </summary>
        public DelegateCommand SimulateImportCommand { get; set; }

        /// <summary>
        /// Execute the import
        /// </summary>
        public DelegateCommand ImportCommand { get; set; }

        /// <summary>
        /// Save the report
        /// </summary>
        public DelegateCommand SaveReportCommand { get; set; }

        /// <summary>
        /// Helper method to read bytes from a stream and convert to byte array
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static byte[] ReadFully(Stream input)
        {
            //  Allocate buffer
            var buffer = new byte[16 * 1024];

            // The input is copied in 16 KB chunks until Read returns 0; a 40 KB file takes reads
            // of 16, 16 and 8 KB, and then one read that returns 0. The input stream is not
            // disposed here; the caller owns it.
            using (var ms = new MemoryStream())
            {
                int read;
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Return true if the  report could be saved
        /// </summary>
        /// <returns></returns>
        public bool CanSaveReport()
        {
            // Only Result is checked, so the command is enabled once a result exists, whether that
            // result came from a simulation or a real import.
            return Result != null;
        }

        /// <summary>
        /// Update the message sheets from the import result.
        /// It is displayed in the import dialog's User interface
        /// </summary>
        public void UpdateMessageSheets()
        {
            // With no result the old messages are kept; otherwise the list is cleared and refilled
            // from Result.Messages in order.
            if (Result != null)
            {
                Messages.Clear();

                foreach (var sheet in Result.Messages)
                {
                    Messages.Add(sheet);
                }
            }
        }

        /// <summary>
        /// Save the report
        /// </summary>
        public void SaveReport()
        {
            if (CanSaveReport())
            {
                // The file filter comes from the definition's SourceProvider, so ImportDefinition
                // must parse as XAML before the dialog can open.
                var dialog = new SaveFileDialog();

                // Determine MIME type filter based on source engine
                var importDefinition = ImportBookDefinition.ReadXaml(ImportDefinition);

                dialog.Filter = ImportEngineFactory.GetEngineFileFilter(importDefinition.SourceProvider);

                // Display dialog
                var result = dialog.ShowDialog();

                try
                {
                    // Cancelling the dialog writes nothing; after a save, the confirmation alert
                    // is delayed 0.5 s and sent to the dispatcher so it appears after the save
                    // dialog has closed.
                    if (result == true)
                    {
                        // System is busy
                        IsBusy = true;

                        // Write report to the selected file
                        using (var reportStream = File.Create(dialog.FileName))
                        {
                            reportStream.Write(ReportData, 0, ReportData.Length);
                        }

                        // System is idle
                        IsBusy = false;

                        // Notify user of save
                        Observable.Return(0).Delay(TimeSpan.FromSeconds(0.5)).ObserveOnDispatcher().Subscribe(x => RadWindow.Alert(new DialogParameters
                        {
                            Header = " ",
                            Content = Properties.Resources.ImportDialog_SaveReportDone
                        }));
                    }
                }
                catch (IOException ex)
                {
                    // IOException is reported with the file-open warning, for example when another
                    // program holds the file open; each catch resets IsBusy itself because there
                    // is no finally block.
                    ErrorDialog.ShowErrorMessage(Properties.Resources.ImportDialog_ExcelFileOpenWarning, ex.Message);
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    ErrorDialog.ShowErrorMessage(ex);
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Read the BLOB data from a selected source file
        /// </summary>
        public void SelectSource()
        {
            // The filter depends on the engine named by the definition's SourceProvider, so the
            // definition is parsed before the dialog is shown.
            var dialog = new OpenFileDialog();
            
            // Determine MIME type filter based on source engine
            var importDefinition = ImportBookDefinition.ReadXaml(ImportDefinition);

            dialog.Filter = ImportEngineFactory.GetEngineFileFilter(importDefinition.SourceProvider);

            // Display dialog
            var result = dialog.ShowDialog();

            try
            {
                // IsBusy is set even when the dialog was cancelled; the finally block always
                // resets it.
                IsBusy = true;

                // Read the selected file
                if (result == true)
                {
                    // Get selected name
                    string filename = dialog.FileName;

                    // Read all bytes from stream and save in byte array
                    using (var fileStream = File.OpenRead(filename))
                    {
                        // Read source data
                        SourceData = ReadFully(fileStream);

                        // Apply settings including filename and timestamp
                        lastSelectFilename = filename;
                        // The filename and timestamp are recorded only after the whole file has
                        // been read, so a failed read leaves the previous status unchanged.
                        lastSelectSourceTimeStamp = DateTime.Now;

                        // Notify display properties have changed
                        OnPropertyChanged("SelectSourceStatus");
                    }
                }
            }
            catch (IOException ex)
            {
                // Errors are only shown to the user, and SourceData keeps its previous value.
                ErrorDialog.ShowErrorMessage(Properties.Resources.ImportDialog_ExcelFileOpenWarning, ex.Message);
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Display a confirmation prompt and continue if the user accepts
        /// </summary>
        /// <param name="commit"></param>
        public void ImportWithPrompt(bool commit)
        {
            // Show confirmation question
            RadWindow.Confirm(new DialogParameters()
            {
                Header = " ",
                Content = Properties.Resources.ImportDialog_ConfirmQuestionContent,
                OkButtonContent = Properties.Resources.ImportDialog_ConfirmQuestionImport,
                CancelButtonContent = Properties.Resources.ImportDialog_ConfirmQuestion_Cancel,
                Closed = (s, x) =>
                {
                    // A dialog closed without a result, or with Cancel, does nothing.
                    if (x.DialogResult.HasValue)
                    {
                        if (x.DialogResult.Value == true)
                        {
                            // Import saves a new APP_ImportTaskState entity, and only after that
                            // save completes does it publish PerformImportEvent with the source
                            // bytes, filename, commit flag, the entity's id, a forked context
                            // setting and OnProgress. It also passes a callback that calls
                            // OnImportCompleted with the same entity. A failed save shows the
                            // error instead.
                            this.Import(commit);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Perform an import with the selected SourceData (simulation if commit is false)
        /// </summary>
        public void Import(bool commit)
        {
            // System is busy
            IsBusy = true;

            // Create task state object
            var taskStateObject = TargetDataContext.Model.Entities["APP_ImportTaskState"].CreateEntityObject<EntityObject>(TargetDataContext.Environment);

            // Save task state object, then continue on UI thread
            TargetDataContext.SaveObjectAsync(taskStateObject).ObserveOnDispatcher().Subscribe(_ => { }, ex =>
                {
                    ErrorDialog.ShowErrorMessage(ex);
                    IsBusy = false;
                },
                () =>
            {
                // Post event
                EventAggregator.Instance.GetEvent<PerformImportEvent>().Publish(new PerformImportEventArgs(ImportDefinition, 
                    sourceData, lastSelectFilename, commit, ImportDefinitionName, taskStateObject.ObjectUuid, importDefinitionId,
                    () => OnImportCompleted(taskStateObject),
                    TargetDataContext, TargetDataContextConnection.CreateDataContextForkSettings(),OnProgress));
            });
        }

        /// <summary>
        /// Return true if the import execution is allowed
        /// </summary>
        /// <returns></returns>
        public bool CanImport()
        {
            // Both a loaded source and a non-empty definition are required; IsBusy is not
            // considered here.
            return sourceData != null && !string.IsNullOrEmpty(ImportDefinition);
        }

        /// <summary>
        /// Import has been completed, retrieve import result data from the task state entity in the database
        /// </summary>
        /// <param name="taskState"></param>
        public void OnImportCompleted(EntityObject taskState)
        {
            // Retrieve task state
            TargetDataContext.SelectSingleAsync(new EntityObjectProxy(taskState.ObjectUuid, taskState.Entity.Name)).ObserveOnDispatcher().Subscribe(x =>
            {
                // Get result data from action
                byte[] resultData = (byte[])x.GetMember("APP_ImportResult");

                // Update results
                if (resultData != null)
                {
                    // APP_ImportResult holds the result as JSON bytes; when it is null, Result and
                    // Messages keep their previous contents.
                    using (var memoryStream = new MemoryStream(resultData))
                    {
                        using (var sr = new StreamReader(memoryStream))
                        {
                            using (var jsonReader = new JsonTextReader(sr))
                            {
                                // Result must be set before UpdateMessageSheets, because that
                                // method copies Result.Messages into Messages.
                                Result = ImportResult.FromJSON(jsonReader, TargetDataContext.Model);
                                UpdateMessageSheets();
                            }
                        }
                    }
                }

                // Keep report data for save option
                this.ReportData = (byte[])x.GetMember("APP_ReportData");

                // Clear busy message
                BusyMessage = string.Empty;

                // Import completed
                if (ImportCompleted != null)
                {
                    // ImportCompleted is raised with null event data before the task state is
                    // deleted, so IsBusy is still true at this point; it is reset, and the
                    // save-report command re-queried, after the deletion succeeds or a step fails.
                    ImportCompleted(this, null);
                }

                // Delete task state
                TargetDataContext.DeleteObjectAsync(taskState).ObserveOnDispatcher().Subscribe(_ => { }, OnImportCompletedError,
                    () =>
                {
                    // System is idle
                    IsBusy = false;

                    // Notify can save report, after import has completed
                    SaveReportCommand.InvalidateCanExecute();
                });
            }, OnImportCompletedError);
        }

        private void OnImportCompletedError(Exception ex)
        {
            ErrorDialog.ShowErrorMessage(ex);
            IsBusy = false;
            SaveReportCommand.InvalidateCanExecute();
        }

        /// <summary>
        /// Property names are passed as literal strings, so renaming a property also means updating
        /// its OnPropertyChanged call.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// PropertyChanged event
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Return true if template can be saved
        /// </summary>
        /// <returns></returns>
        public bool CanSaveTemplate()
        {
            // The template can be saved only when templateData is non-null and a definition is
            // present.
            return templateData!=null && !string.IsNullOrEmpty(ImportDefinition);
        }

        /// <summary>
        /// Save a sample Excel for the current configuration
        /// </summary>
        public void SaveTemplate()
        {
            if (CanSaveTemplate())
            {
                // The filter comes from the parsed definition's SourceProvider, the same way as in
                // SelectSource and SaveReport.
                var dialog = new SaveFileDialog();

                // Determine MIME type filter based on source engine
                var importDefinition = ImportBookDefinition.ReadXaml(ImportDefinition);

                // Unlike SaveReport, IsBusy is raised before the dialog is shown; because both
                // catches handle every exception, the reset at the end of the method always runs.
                dialog.Filter = ImportEngineFactory.GetEngineFileFilter(importDefinition.SourceProvider);

                // System is busy
                IsBusy = true;

                // Display dialog
                var result = dialog.ShowDialog();

                // Save selected
                if (result == true)
                {

                    try
                    {

                        // Write template to the selected file
                        using (var saveStream = dialog.OpenFile())
                        {
                            // The bytes go through the stream that SaveFileDialog.OpenFile creates
                            // for the chosen path; the 0.5 s delayed alert confirms the save on
                            // the dispatcher.
                            saveStream.Write(TemplateData, 0, TemplateData.Length);
                            saveStream.Close();

                            // Notify user of save
                            Observable.Return(0).Delay(TimeSpan.FromSeconds(0.5)).ObserveOnDispatcher().Subscribe(x => RadWindow.Alert(new DialogParameters {
                                Header = " ",
                                Content = Properties.Resources.ImportDefinitionView_SaveSampleDone
                            }));
                        }
                    }
                    catch (IOException ex)
                    {
                        // Write failures are shown to the user and no confirmation alert is
                        // raised.
                        ErrorDialog.ShowErrorMessage(Properties.Resources.ImportDialog_ExcelFileOpenWarning, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }

                // System is idle
                IsBusy = false;
            }
        }

        /// <summary>
        /// Update status message on progress changes from import engine
        /// </summary>
        /// <param name="worksheet">Worksheet or other grouping</param>
        /// <param name="max">Size of data set being processed</param>
        /// <param name="current">Current position in data set</param>
        void OnProgress(string worksheet, long max, long current)
        {
            if (!string.IsNullOrEmpty(worksheet))
            {
                // Arguments are placed as current then max, so worksheet "Sheet1" with max 200 and
                // current 50 shows "Sheet1: 50 / 200".
                BusyMessage = string.Format("{0}: {2} / {1}", worksheet, max, current);
            }
            else
            {
                // A null or empty worksheet name shows the preparing text, whatever max and
                // current are.
                BusyMessage = Properties.Resources.ImportDialog_Preparing;
            }
        }
    }
}
