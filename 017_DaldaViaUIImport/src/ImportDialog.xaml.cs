/*
 * Lets a user load a stored import definition, choose a source file, run a test or committed
 * import and see or save the outcome. ImportDialog is the view part: LoadConfiguration looks the
 * definition up by id and fills the view model, and each connection change is passed on to the
 * model. ImportDialogModel holds the definition text, source bytes and template bytes, and its
 * commands are enabled or disabled from them. Import saves a task state record and then publishes
 * PerformImportEvent with a completion callback. That callback reads the record back, parses the
 * result and report, raises ImportCompleted so the view shows a summary, and then deletes the
 * record.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using Newtonsoft.Json;
using DaldaVia.Data;
using DaldaVia.Data.Database;
using DaldaVia.Data.Import;
using DaldaVia.Data.Import.Events;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Import.Events;
using DaldaVia.UI.Import.Properties;
using DaldaVia.Windows.Controls;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Import
{
    /// <summary>
    /// Interaction logic for ImportDialog.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ApplicationPartMetadata(
        Type = typeof(ImportDialog), 
        InvariantFriendlyName = "Import View", 
        ApplicationPartConfigurationType = typeof(ImportDialogConfiguration), 
        ApplicationPartConfigurationViewType = typeof(ImportDialogConfigurationView))]
    public partial class ImportDialog : ApplicationPart
    {
        /// <summary>
        /// Set only when the definition query returns a row. The query's completion handler takes
        /// null here to mean that no definition matched the id.
        /// </summary>
        private EntityObject importDefinition = null;

        /// <summary>
        /// Create a new instance
        /// </summary>
        /// <param name="viewModel"></param>
        [ImportingConstructor]
        public ImportDialog(ImportDialogModel viewModel)
        {
            // The view model is wired before InitializeComponent so bindings find their
            // DataContext. The ImportCompleted handler turns the model's completion into the
            // summary alert.
            ViewModel = viewModel;
            ViewModel.ImportCompleted += (o,e) => OnImportCompleted();
            DataContext = viewModel;
            // Each connection change reaches the model, whose setter also takes the connection's
            // FullDataContext as TargetDataContext. Import needs both to be set before it runs.
            DataContextConnectionChanged += (sender, args) => ViewModel.TargetDataContextConnection = DataContextConnection;
            InitializeComponent();
        }

        /// <summary>
        /// The viewmodel for the import view
        /// </summary>
        public ImportDialogModel ViewModel { get; private set; }


        /// <summary>
        /// Called when import dialog has been completed.
        /// </summary>
        public void OnImportCompleted()
        {
            // Reports success only when a Result exists and holds no messages. The body lists row
            // counts per entity, for example CreatedCounts {Customer: 1, Order: 3} gives
            // "Customer: 1" with the singular row text and "Order: 3" with the plural, and a
            // created total of 4.
            string headerMessage = string.Empty;
            string contentMessage = string.Empty;
            var result = ViewModel.Result;
            // Any message at all, or a missing Result, sends control to the failure branch, even
            // if rows were created.
            if (result != null && result.Messages.Count() == 0)
            {
                var sbMessages = new StringBuilder();
                sbMessages.AppendLine("Created:");
                foreach (var item in result.CreatedCounts)
                {
                    sbMessages.AppendLine(string.Format("{0}: {1} {2}", item.Key, item.Value, item.Value == 1 ? Properties.Resources.ImportDialog_Row : Properties.Resources.ImportDialog_Rows));
                }

                sbMessages.AppendLine();
                sbMessages.AppendLine("Updated:");
                foreach (var item in result.UpdatedCounts)
                {
                    sbMessages.AppendLine(string.Format("{0}: {1} {2}", item.Key, item.Value, item.Value == 1 ? Properties.Resources.ImportDialog_Row : Properties.Resources.ImportDialog_Rows));
                }

                contentMessage = string.Empty;
                // The patterns take the created, updated and deleted totals (the import deletes nothing); the
                // "One" pattern, used when CreatedCounts holds a single entity type, first takes that type.
                var created = result.CreatedCounts.Values.Sum();
                var updated = result.UpdatedCounts.Values.Sum();
                // Committed is false after a simulated run (Import(false)), so the text says the
                // changes were not kept.
                if (result.Committed ==false)
                {
                    // Exactly one created entity type picks the "One" pattern, which names that
                    // type. Zero or several types pick the "Many" pattern.
                    if (result.CreatedCounts.Count == 1)
                    {
                        contentMessage = string.Format(Properties.Resources.ImportDialog_TestImportSuccessfulFormatPatternOne, result.CreatedCounts.Keys.First(), created, updated, 0);
                    }
                    else
                    {
                        contentMessage = string.Format(Properties.Resources.ImportDialog_TestImportSuccessfulFormatPatternMany, created, updated, 0);
                    }
                    contentMessage += "\n\n" + sbMessages.ToString();
                    contentMessage += "\n" + Properties.Resources.ImportDialog_ImportSuccessNotCommitted;
               
                }
                else
                {
                    if (result.CreatedCounts.Count == 1)
                    {
                        contentMessage = string.Format(Properties.Resources.ImportDialog_ImportSuccessfulFormatPatternOne, result.CreatedCounts.Keys.First(), created, updated, 0);
                    }
                    else
                    {
                        contentMessage = string.Format(Properties.Resources.ImportDialog_ImportSuccessfulFormatPatternMany, created, updated, 0);
                    }
                    contentMessage += "\n\n" + sbMessages.ToString();
                    contentMessage += "\n" + Properties.Resources.ImportDialog_ImportSuccessCommitted;
                }
                headerMessage = Properties.Resources.ImportDialog_ImportSuccessfulHeader;
            }
            else 
            {
                // With no Result the failure resource is shown as it is, without format arguments.
                contentMessage = Properties.Resources.ImportDialog_ImportFailedContent;
                if (result != null)
                {
                    // The text takes the sheet, the number of messages and the first message with its row.
                    var first = result.Messages.First();
                    // First() cannot fail here: a non-null Result only reaches this branch when it
                    // has at least one message.
                    contentMessage = string.Format(contentMessage, first.SheetName, result.Messages.Count(), first.RowNumber + ": " + first.Message);
                }
                headerMessage = Properties.Resources.ImportDialog_ImportFailedHeader;
            }
            // The alert is owned by this view, so it opens over the import part.
            RadWindow.Alert(new DialogParameters()
            {
                Header = headerMessage,
                Content = contentMessage,
                Owner = this
            });
        }

        /// <summary>
        /// Runs the definition lookup as a job. AddJob comes before the id check so that every path
        /// ends with exactly one RemoveJob.
        /// </summary>
        public override void LoadConfiguration(ConfigurationViewModel configuration)
        {
            base.LoadConfiguration(configuration);

            var importDialogConfiguration = configuration as ImportDialogConfiguration;

            AddJob();

            Guid id = Guid.Empty;

            // An id that does not parse as a Guid ends the job at once, and no query or error
            // dialog follows.
            if (!Guid.TryParse(importDialogConfiguration.DefinitionId, out id))
            {
                RemoveJob();
            }
            else
            {
                // The id is passed as a query parameter. ObserveOnDispatcher makes the view model
                // setters run on the UI thread, and Finally ends the job whether the query
                // completes or fails.
                DataContextConnection.FullDataContext.SelectAsync($"From I In ImportDefinition Where I.ImportDefinitionUuid = @DefId Select I", new[] { new QueryParameter("DefId", id) })
                    .ObserveOnDispatcher()
                    .Finally(RemoveJob)
                    .Subscribe(
                        x =>
                            {
                                // The stored definition is UTF-8 bytes. A null column gives an
                                // empty string, which keeps CanImport false.
                                var definition = (byte[])x.GetMember("Definition");
                                string definitionString = string.Empty;
                                if (definition != null)
                                {
                                    definitionString = Encoding.UTF8.GetString(definition, 0, definition.Length);
                                }

                                ViewModel.ImportDefinitionName = (string)x.GetMember("ImportDefinitionName");

                                ViewModel.ImportDefinition = definitionString;
                                ViewModel.ImportDefinitionId = x.ObjectUuid;
                                // Setting TemplateData re-evaluates SaveTemplateCommand, so the
                                // save-template button turns on when the row has a template.
                                ViewModel.TemplateData = (byte[])x.GetMember("TemplateFile");
                                importDefinition = x;
                            },
                        () => 
                        {
                            // Completion with no row delivered leaves importDefinition null, and
                            // the user is told which id was not found.
                            if (importDefinition == null)
                            {
                                ErrorDialog.ShowErrorMessage("Could not find import definition", $"Could not find import definition with id '{importDialogConfiguration.DefinitionId}'");
                            }
                        }
                    );
            }



        }
    }

    /// <summary>
    /// Holds the state and commands of the import view and runs an import through
    /// PerformImportEvent and a task state record. It raises PropertyChanged for bound properties
    /// and ImportCompleted once the result has been read back.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ImportDialogModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler ImportCompleted;
        private string busyMessage = string.Empty;
        private string importDefinition;
        private Guid importDefinitionId = Guid.Empty;
        private string importDefinitionName;

        private bool isBusy;
        /// <summary>
        /// Together with lastSelectFilename, records the last chosen source for SelectSourceStatus.
        /// default(DateTime) means no file has been chosen yet.
        /// </summary>
        private DateTime lastSelectSourceTimeStamp;
        private string lastSelectFilename;
        private ImportResult result;
        private byte[] sourceData;
        private byte[] templateData;
        private DataContextConnection targetDataContextConnection;
        /// <summary>
        /// A single collection for the life of the model. UpdateMessageSheets refills it in place
        /// so bindings keep the same instance.
        /// </summary>
        private ObservableCollection<ImportMessage> messages = new ObservableCollection<ImportMessage>();

        /// <summary>
        /// Create a new instance
        /// </summary>
        public ImportDialogModel()
        {
            // Simulate calls Import(false) straight away. Import asks for confirmation and then
            // calls Import(true). Both share CanImport.
            SelectSourceCommand = new DelegateCommand(o => { SelectSource(); });
            SaveTemplateCommand = new DelegateCommand(o => { SaveTemplate(); }, o => { return CanSaveTemplate(); });
            SaveReportCommand = new DelegateCommand(o => { SaveReport(); }, o => { return CanSaveReport(); });
            SimulateImportCommand = new DelegateCommand(o => 
            {
                this.Import(false); 
            }, o => 
            {
                return CanImport(); 
            });
            ImportCommand = new DelegateCommand(o =>
            {
                ImportWithPrompt(true);
            }, o =>
            {
                return CanImport();
            });
        }

        /// <summary>
        /// The value must not be null, because its FullDataContext is read at once. No change
        /// notification is raised for this property or for TargetDataContext.
        /// </summary>
        public DataContextConnection TargetDataContextConnection
        {
            get
            {
                return targetDataContextConnection;
            }
            set
            {
                targetDataContextConnection = value;
                TargetDataContext = targetDataContextConnection.FullDataContext;
            }
        }

        public DataContext TargetDataContext { get; set; }

        /// <summary>
        /// CanImport reads this value, so both import commands are asked to re-query when it
        /// changes.
        /// </summary>
        public string ImportDefinition
        {
            get
            {
                return importDefinition;
            }
            set
            {
                if (importDefinition != value)
                {
                    importDefinition = value;
                    ImportCommand.InvalidateCanExecute();
                    SimulateImportCommand.InvalidateCanExecute();
                    OnPropertyChanged("ImportDefinition");
                }
            }
        }

        public string ImportDefinitionName
        {
            get
            {
                return importDefinitionName;
            }
            set
            {
                if (importDefinitionName != value)
                {
                    importDefinitionName = value;
                    OnPropertyChanged("ImportDefinitionName");
                }
            }
        }

        public bool IsBusy
        {
            get
            {
                return isBusy;
            }
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    OnPropertyChanged("IsBusy");
                }
            }
        }

        public string BusyMessage
        {
            get
            {
                return busyMessage;
            }
            set
            {
                if (busyMessage != value)
                {
                    busyMessage = value;
                    OnPropertyChanged("BusyMessage");
                }
            }
        }

        public ImportResult Result
        {
            get
            {
                return result;
            }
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
        /// The comparison is by reference, so any newly read array counts as a change, even one
        /// with the same bytes. SelectSourceStatus is raised by SelectSource, not here.
        /// </summary>
        public byte[] SourceData
        {
            get
            {
                return sourceData;
            }
            set
            {
                if (sourceData != value)
                {
                    sourceData = value;
                    ImportCommand.InvalidateCanExecute();
                    SimulateImportCommand.InvalidateCanExecute();
                    OnPropertyChanged("SourceData");
                }
            }
        }

        public byte[] TemplateData
        {
            get
            {
                return templateData;
            }
            set
            {
                if (templateData != value)
                {
                    templateData = value;
                    SaveTemplateCommand.InvalidateCanExecute();
                    OnPropertyChanged("TemplateData");
                }
            }
        }

        /// <summary>
        /// Filled from the task state record after each import, and possibly null. SaveReport
        /// writes it, and no change notification is raised.
        /// </summary>
        public byte[] ReportData { get; private set; }

        public Guid ImportDefinitionId
        {
            get
            {
                return importDefinitionId;
            }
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
        /// Needs a file name, a timestamp and data before reporting a source. For example, a
        /// 2048-byte orders.xlsx gives the selected text followed by "orders.xlsx, &lt;time&gt;,
        /// 2048 bytes".
        /// </summary>
        public string SelectSourceStatus
        {
            get
            {
                if (lastSelectFilename != null && lastSelectSourceTimeStamp != default(DateTime) && SourceData != null)
                {
                    return Resources.ImportDialog_SourceSelected + string.Format("{0}, {1}, {2} bytes", lastSelectFilename, lastSelectSourceTimeStamp, SourceData.Length);
                }
                else
                {
                    return Resources.ImportDialog_NoSourceSelected;
                }
            }
        }

        public ObservableCollection<ImportMessage> Messages
        {
            get
            {
                return messages;
            }
        }


        #region Commands

        public ICommand SelectSourceCommand { get; private set; }

        public DelegateCommand SaveTemplateCommand { get; set; }

        public DelegateCommand SimulateImportCommand { get; set; }

        public DelegateCommand ImportCommand { get; set; }

        public DelegateCommand SaveReportCommand { get; set; }

        #endregion

        /// <summary>
        /// Copies the stream in 16 KiB chunks until Read returns 0. A 40000-byte file is read as
        /// 16384, 16384 and 7232 bytes, and then 0 ends the loop.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16 * 1024];
            using (MemoryStream ms = new MemoryStream())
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
        /// A report exists only after an import has produced a Result.
        /// </summary>
        public bool CanSaveReport()
        {
            return Result != null;
        }

        /// <summary>
        /// A null Result leaves the current messages untouched. Otherwise the list is cleared and
        /// refilled with the Result's messages, in order.
        /// </summary>
        public void UpdateMessageSheets()
        {
            if (Result != null)
            {
                Messages.Clear();
                
                foreach (var item in Result.Messages)
                {
                    Messages.Add(item);
                }
            }
        }

        /// <summary>
        /// The file filter comes from the definition's source provider, so the report is offered in
        /// the same file type as the import source.
        /// </summary>
        public void SaveReport()
        {
            if (CanSaveReport())
            {
                var dialog = new SaveFileDialog();
                var definition = ImportBookDefinition.ReadXaml(ImportDefinition);

                dialog.Filter = ImportEngineFactory.GetEngineFileFilter(definition.SourceProvider);
                var result = dialog.ShowDialog();
                try
                {
                    if (result == true)
                    {
                        IsBusy = true;
                        using (Stream output = File.Create(dialog.FileName))
                        {
                            output.Write(ReportData, 0, ReportData.Length);
                        }
                        IsBusy = false;

                        // The confirmation alert is delayed by half a second and then raised on
                        // the dispatcher, not shown in the middle of the save.
                        Observable.Return(0)
                            .Delay(TimeSpan.FromSeconds(0.5))
                            .ObserveOnDispatcher()
                            .Subscribe(
                                x => 
                                {
                                    RadWindow.Alert(new DialogParameters() { Header = " ", Content = Resources.ImportDialog_SaveReportDone });
                                }
                            );
                    }

                }
                catch (IOException ex)
                {
                    // An IOException, such as a target file held open elsewhere, shows the
                    // file-open warning. Busy is cleared on every error path.
                    ErrorDialog.ShowErrorMessage(Resources.ImportDialog_ExcelFileOpenWarning, ex.Message);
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
        /// Busy is set even when the dialog is cancelled, and finally clears it in every case. The
        /// filter again follows the definition's source provider.
        /// </summary>
        public void SelectSource()
        {
            var dialog = new OpenFileDialog();
            var definition = ImportBookDefinition.ReadXaml(ImportDefinition);

            dialog.Filter = ImportEngineFactory.GetEngineFileFilter(definition.SourceProvider);
            var result = dialog.ShowDialog();
            try
            {
                IsBusy = true;
                if (result == true)
                {
                    var filename = dialog.FileName;
                    using (Stream input = File.OpenRead(filename))
                    {
                        // SourceData is set first, which re-queries the import commands. The name
                        // and time follow, and only then is SelectSourceStatus raised, so the
                        // status text sees all three.
                        SourceData = ReadFully(input);
                        lastSelectFilename = filename;
                        lastSelectSourceTimeStamp = DateTime.Now;
                        OnPropertyChanged("SelectSourceStatus");
                    }
                }
            }
            catch (IOException ex)
            {
                ErrorDialog.ShowErrorMessage(Resources.ImportDialog_ExcelFileOpenWarning, ex.Message);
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
        /// Runs Import(commit) only when the confirmation closes with OK. Cancel, or closing
        /// without a result, does nothing.
        /// </summary>
        public void ImportWithPrompt(bool commit)
        {
            RadWindow.Confirm(new DialogParameters() { Header = " ", Content = Resources.ImportDialog_ConfirmQuestionContent, OkButtonContent = Resources.ImportDialog_ConfirmQuestionImport, CancelButtonContent = Resources.ImportDialog_ConfirmQuestion_Cancel,
                Closed = (s, x) => 
                {
                    if (x.DialogResult.HasValue)
                    {
                        if (x.DialogResult.Value == true)
                        {
                            this.Import(commit);
                        }
                    }
                }
            });
        }

        public void Import(bool commit)
        {
            // Busy stays set until the task state record has been deleted in OnImportCompleted, or a step fails.
            IsBusy = true;

            // Create positive return state
            var taskStateType = TargetDataContext.Model.Entities["APP_ImportTaskState"];
            // A fresh APP_ImportTaskState object. Its ObjectUuid is what the import and
            // OnImportCompleted use to find the same record again.
            var taskStateObject = taskStateType.CreateEntityObject<EntityObject>(TargetDataContext.Environment);

            // Values from the save are ignored. An error shows the message and clears busy without
            // publishing. Only successful completion starts the import.
            TargetDataContext.SaveObjectAsync(taskStateObject)
                .ObserveOnDispatcher()
                .Subscribe( 
                    _ => 
                    { },
                    ex =>
                    {
                        ErrorDialog.ShowErrorMessage(ex);
                        IsBusy = false;
                    },
                    () => 
                    {
                        // The event carries the definition, source bytes and file name, the commit
                        // flag, the task state id, the data context, fork settings from the
                        // connection, and OnProgress for busy text. The callback passed with it
                        // returns control through OnImportCompleted.
                        EventAggregator.Instance.GetEvent<PerformImportEvent>().Publish(
                            new PerformImportEventArgs(ImportDefinition, sourceData, lastSelectFilename, commit, ImportDefinitionName, taskStateObject.ObjectUuid, ImportDefinitionId,
                                () =>
                                {
                                    OnImportCompleted(taskStateObject);
                                }
                                , TargetDataContext
                                , TargetDataContextConnection.CreateDataContextForkSettings()
                                , OnProgress));
                    }
                );
        }

        /// <summary>
        /// Both a source file and a non-empty definition are needed. The same test serves the
        /// simulate and commit commands.
        /// </summary>
        public bool CanImport()
        {
            return sourceData != null && !string.IsNullOrEmpty(ImportDefinition);
        }


        /// <summary>
        /// Reselects the task state record by id and entity name to read the members the import
        /// wrote. Any failure in the select or in the later delete goes to OnImportCompletedError.
        /// </summary>
        public void OnImportCompleted(EntityObject taskState)
        {
            TargetDataContext.SelectSingleAsync(new EntityObjectProxy(taskState.ObjectUuid, taskState.Entity.Name))
                .ObserveOnDispatcher()
                .Subscribe(
                    x =>
                    {
                        // Convert result from JSON
                        var resultMemeber = (byte[])x.GetMember("APP_ImportResult");
                        if (resultMemeber != null)
                        {
                            using (MemoryStream ms = new MemoryStream(resultMemeber))
                            {
                                using (var sr = new StreamReader(ms))
                                {
                                    using (JsonReader r = new JsonTextReader(sr))
                                    {
                                        // The result is parsed against the target model, and the
                                        // message list is rebuilt from it at once.
                                        Result = ImportResult.FromJSON(r, TargetDataContext.Model);
                                        UpdateMessageSheets();
                                    }
                                }
                            }
                        }

                        // Replaced on every completion, even with null, so SaveReport writes the
                        // latest report.
                        ReportData = (byte[])x.GetMember("APP_ReportData");

                        BusyMessage = string.Empty;

                        // ImportCompleted fires before the delete, so the view's summary appears
                        // while IsBusy is still true.
                        if (ImportCompleted != null)
                        {
                            ImportCompleted(this, null);
                        }

                        // Remove positive return state

                        TargetDataContext.DeleteObjectAsync(taskState)
                            .ObserveOnDispatcher()
                            .Subscribe(
                                _ =>
                                {
                                },
                                OnImportCompletedError,
                                () =>
                                {
                                    // Busy is cleared after the delete has finished, or when a step fails.
                                    // SaveReport is re-queried because Result may now be set.
                                    IsBusy = false;
                                    SaveReportCommand.InvalidateCanExecute();
                                }
                            );
                    },
                    OnImportCompletedError
                );
        }

        /// <summary>
        /// Shared error path for the reselect and the delete. It ends the busy state and re-queries
        /// SaveReport as the normal completion does.
        /// </summary>
        private void OnImportCompletedError(Exception ex)
        {
            ErrorDialog.ShowErrorMessage(ex);
            IsBusy = false;
            SaveReportCommand.InvalidateCanExecute();
        }

        /// <summary>
        /// Raises PropertyChanged with the given name. Nothing happens if no one is subscribed.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// A template can be saved only when template bytes and a definition are both present.
        /// </summary>
        public bool CanSaveTemplate()
        {
            return templateData != null && !string.IsNullOrEmpty(ImportDefinition);
        }

        /// <summary>
        /// Busy is set before the dialog opens and cleared after it, cancel included. The file
        /// comes from dialog.OpenFile, so the chosen path is opened by the dialog itself.
        /// </summary>
        public void SaveTemplate()
        {
            if (CanSaveTemplate())
            {
                var dialog = new SaveFileDialog();
                var definition = ImportBookDefinition.ReadXaml(ImportDefinition);

                dialog.Filter = ImportEngineFactory.GetEngineFileFilter(definition.SourceProvider);

                IsBusy = true;
                var result = dialog.ShowDialog();
                if (result.HasValue == true && result.Value)
                {
                    try
                    {
                        using (var file = dialog.OpenFile())
                        {
                            file.Write(TemplateData, 0, TemplateData.Length);
                            file.Close();

                            Observable.Return(0)
                                .Delay(TimeSpan.FromSeconds(0.5))
                                .ObserveOnDispatcher()
                                .Subscribe(
                                    x =>
                                    {
                                        RadWindow.Alert(new DialogParameters() { Header = " ", Content = Resources.ImportDefinitionView_SaveSampleDone });
                                    }
                                );
                        }
                    }
                    catch (IOException ex)
                    {
                        // As in SaveReport, an IOException shows the file-open warning and any
                        // other exception the general error dialog. Execution then reaches the
                        // busy reset.
                        ErrorDialog.ShowErrorMessage(Resources.ImportDialog_ExcelFileOpenWarning, ex.Message);
                    }
                    catch (Exception ex)
                    {
                        ErrorDialog.ShowErrorMessage(ex);
                    }
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// The format puts current before max, so worksheet "Orders" with max 1000 and current 250
        /// shows "Orders: 250 / 1000". An empty or null worksheet shows the preparing text.
        /// </summary>
        private void OnProgress(string worksheet, long max, long current)
        {
            if (!string.IsNullOrEmpty(worksheet))
            {
                BusyMessage = string.Format("{0}: {2} / {1}", worksheet, max, current);
            }
            else
            {
                BusyMessage = Resources.ImportDialog_Preparing;
            }
        }
    }


}
