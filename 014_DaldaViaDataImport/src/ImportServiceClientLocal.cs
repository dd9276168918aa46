using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Database;
using DaldaVia.Common;

namespace DaldaVia.Data.Import
{
    /// <summary>
    /// Instance of <see cref="ImportServiceClient"/> that operates with a local data context
    /// </summary>
    public class ImportServiceClientLocal : ImportServiceClient
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportServiceClientLocal"/> class.
        /// </summary>
        /// <param name="existingDataContext">Data context to use.</param>
        public ImportServiceClientLocal(DataContext existingDataContext, DataContextSettings dataContextSettings)
            : base(existingDataContext)
        {
            DataContextSettings = dataContextSettings;
        }

        /// <summary>
        /// Base data context settings.
        /// </summary>
        private DataContextSettings DataContextSettings { get; set; }

        /// <summary>
        /// Imports data into data model.
        /// </summary>
        /// <param name="importDefinition">Import book definition to use (as Xaml).</param>
        /// <param name="sourceData">Source data (package) to import.</param>
        /// <param name="sourceFileName">File name of source data package (if not given a time stamp is used).</param>
        /// <param name="saveOnSuccess">Whether or not to save the data after successful import.</param>
        /// <param name="importTaskId">Import state object guid that is used to communicate the import progess.</param>
        /// <param name="definitionId">GUID of the import definition this import process uses. Only of interest when dealing with a CSV import.</param>
        /// <param name="definitionName">Name of the import definition by which this import process was started.</param>
        public override void Import(string importDefinition, byte[] sourceData, string sourceFileName, bool saveOnSuccess, Guid importTaskId, Guid? definitionId, string definitionName)
        {
            Import(importDefinition, sourceData, sourceFileName, saveOnSuccess, importTaskId, definitionId, definitionName, null, null);
        }

        /// <summary>
        /// Imports data into data model.
        /// </summary>
        /// <param name="importDefinition">Import book definition to use (as Xaml).</param>
        /// <param name="sourceData">Source data (package) to import.</param>
        /// <param name="sourceFileName">File name of source data package (if not given a time stamp is used).</param>
        /// <param name="saveOnSuccess">Whether or not to save the data after successful import.</param>
        /// <param name="importTaskId">Import state object guid that is used to communicate the import progess.</param>
        /// <param name="definitionId">GUID of the import definition this import process uses. Only of interest when dealing with a CSV import.</param>
        /// <param name="definitionName">Name of the import definition by which this import process was started.</param>
        /// <param name="onMessage">Import message callback to use. Is invoked once per import message.</param>
        /// <param name="onProgress">Import progress callback to use. Is invoked once per processed line of a source file(in CSV) or worksheet (in Excel).</param>
        public Task Import(string importDefinition, byte[] sourceData, string sourceFileName, bool saveOnSuccess, Guid importTaskId, Guid? definitionId, string definitionName, ImportEngine.MessageCallback onMessage, ImportEngine.ProgressCallback onProgress)
        {
            DataContext importDataContext = null;
            DataContext importStateDataContext = null;

            try
            {
                var stateSettings = DataContextSettings;
                importDataContext = DataContext.Create(DataContextSettings);
                importStateDataContext = DataContext.Create(stateSettings);

                var hasCancellationSupport = importDataContext.DbClient.HasBatchInstalled(ImportEngine.UpdateImportStateUuid);
                var cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = cancellationTokenSource.Token;
                var done = false;
                var definition = ImportBookDefinition.ReadXaml(importDefinition);
                var importEngine = ImportEngineFactory.Create(definition.SourceProvider, importDataContext);
                importEngine.DefinitionName = definitionName;
                importEngine.SourceFileName = sourceFileName;

                var importState = PrepareImportStateObject(importTaskId, importStateDataContext);
                var errorMessageCount = 0;
                var warningMessageCount = 0;
                DateTime lastUpdate = DateTime.UtcNow;
                string currentWorksheet = string.Empty;
                int currentRow = 0;
                int maxWorksheetRows = 0;

                var messages = new List<ImportMessage>();
                var createdCounts = new Dictionary<string, long>();
                var updatedCounts = new Dictionary<string, long>();

                // background task that updates import state object every 5s
                var stateUpdater = Task.Factory.StartNewWithCulture(() =>
                {
                    var parameters = new[] { new QueryParameter("ImportTaskStateUuid", importTaskId) };
                    var sleepTime = 5000;

                    while (!done)
                    {
                        importState.SetMember("APP_CurrentWorksheet", currentWorksheet);
                        importState.SetMember("APP_MaxWorksheetRows", maxWorksheetRows);
                        importState.SetMember("APP_CurrentRow", currentRow);

                        if (hasCancellationSupport)
                        {
                            importState.SetMember("APP_LastUpdate", lastUpdate);
                            importState.SetMember("APP_ErrorMessageCount", errorMessageCount);
                            importState.SetMember("APP_WarningMessageCount", warningMessageCount);
                        }

                        importStateDataContext.SaveObject(importState);

                        if (hasCancellationSupport)
                        {
                            // check for cancellation requested by some external
                            var state = importStateDataContext.SelectSingle(@"From I In APP_ImportTaskState Where I.APP_ImportTaskStateUuid = @ImportTaskStateUuid Select New With { I.APP_CancellationRequested }", parameters);
                            bool? requested = (bool?)state.GetMember("APP_CancellationRequested");
                            if (requested == true)
                            {
                                cancellationTokenSource.Cancel();
                                done = true;
                            }
                            else
                            {
                                Thread.Sleep(sleepTime);
                            }
                        }
                        else
                        {
                            Thread.Sleep(sleepTime);
                        }
                    }

                    importState.SetMember("APP_CurrentWorksheet", currentWorksheet);
                    importState.SetMember("APP_MaxWorksheetRows", maxWorksheetRows);
                    importState.SetMember("APP_CurrentRow", currentRow);

                    if (hasCancellationSupport)
                    {
                        importState.SetMember("APP_LastUpdate", lastUpdate);
                        importState.SetMember("APP_ErrorMessageCount", errorMessageCount);
                        importState.SetMember("APP_WarningMessageCount", warningMessageCount);
                    }

                }, TaskCreationOptions.LongRunning);

                // core import run
                var t = Task.Factory.StartNewWithCulture(() =>
                {
                    // collect messages and count warnings and errors
                    importEngine.OnMessage += (source, worksheet, row, severity, message) =>
                    {
                        messages.Add(new ImportMessage(worksheet, row, severity, message));
                        lastUpdate = DateTime.UtcNow;
                        switch (severity)
                        {
                            case ImportMessage.Kind.Warning: warningMessageCount++; break;
                            case ImportMessage.Kind.Error: errorMessageCount++; break;
                        }
                    };

                    if (onMessage != null)
                        importEngine.OnMessage += onMessage;

                    // ensure last worksheet and current row get set
                    importEngine.OnProgress += (s, ws, max, current, created, updated) =>
                    {
                        currentWorksheet = ws;
                        currentRow = current;
                        maxWorksheetRows = max;
                        lastUpdate = DateTime.UtcNow;
                        createdCounts[ws] = created;
                        updatedCounts[ws] = updated;
                    };

                    if (onProgress != null)
                        importEngine.OnProgress += onProgress;

                    // during an excel import, we may have an excel report including comments on the input data
                    byte[] reportData = null;
                    importEngine.OnReportFinished += (source, reportDataArray, reportMimeType, sourceDataArray, sourceMimeType) => { reportData = reportDataArray; };

                    importEngine.PerformImport(definition, saveOnSuccess, sourceData, definitionName, importTaskId, definitionId, cancellationToken);

                    done = true;

                    try
                    {
                        stateUpdater.Wait();
                    }
                    catch (Exception ex)
                    {
                        Common.Logger.Write(LogLevel.Error, ex, "Error during import state handling.");
                    }

                    importState.SetMember("APP_ReportData", reportData);
                    FinishImportState(importState, importStateDataContext, new ImportResult(createdCounts, updatedCounts, messages, saveOnSuccess));
                }, TaskCreationOptions.LongRunning).ContinueWithWithCulture((t2) =>
                {
                    done = true; // make sure any wait loop for e.g. import progress is abandoned
                    Common.Logger.Write(LogLevel.Error, t2.Exception, "Import failed.");

                    try
                    {
                        stateUpdater.Wait();
                    }
                    catch (Exception ex)
                    {
                        Common.Logger.Write(LogLevel.Error, ex, "Error during import state handling.");
                    }

                    FinishImportState(importState, importStateDataContext, new ImportResult(createdCounts, updatedCounts, messages, saveOnSuccess));
                    throw t2.Exception;
                }, TaskContinuationOptions.OnlyOnFaulted);

                return Task.WhenAll(t, stateUpdater).ContinueWith((tx) =>
                {
                    if (importDataContext != null)
                    {
                        importDataContext.Dispose();
                        importDataContext = null;
                    }

                    if (importStateDataContext != null)
                    {
                        importStateDataContext.Dispose();
                        importStateDataContext = null;
                    }

                    if (t.IsFaulted)
                        throw t.Exception;
                }).DebugWriteExceptions();
            }
            catch (Exception ex)
            {
                if (importDataContext != null)
                {
                    importDataContext.Dispose();
                    importDataContext = null;
                }

                if (importStateDataContext != null)
                {
                    importStateDataContext.Dispose();
                    importStateDataContext = null;
                }
                Common.Logger.Write(LogLevel.Critical, ex, "Import setup failed.");
                throw;
            }
        }

        public override IObservable<PreviewWorkbook> LoadPreviewData(string sourceProvider, byte[] sourceData, int sampleSize, Dictionary<string, int> headerRowPositions = null, int defaultHeaderRowNumber = 1)
        {
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var currentUiCultureInfo = Thread.CurrentThread.CurrentUICulture;
            return Observable.Defer(() =>
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = currentUiCultureInfo;
                return Observable.Return(ImportEngineFactory.Create(sourceProvider, DataContext).LoadPreviewData(sampleSize, sourceData, headerRowPositions, defaultHeaderRowNumber));
            });
        }

        public override IObservable<byte[]> SavePreviewData(string sourceProvider, PreviewWorkbook previewWorkbook)
        {
            var cultureInfo = Thread.CurrentThread.CurrentCulture;
            var currentUiCultureInfo = Thread.CurrentThread.CurrentUICulture;
            return Observable.Defer(() =>
            {
                Thread.CurrentThread.CurrentCulture = cultureInfo;
                Thread.CurrentThread.CurrentUICulture = currentUiCultureInfo;
                return Observable.Return(ImportEngineFactory.Create(sourceProvider, DataContext).SavePreviewData(previewWorkbook));
            });
        }

        /// <summary>
        /// Wrap-up import state with final statistics.
        /// </summary>
        /// <param name="importState">Import state object.</param>
        /// <param name="progressStateContext">Data context with cancellation claims.</param>
        /// <param name="importResult">Import statistics containing infos about created count, updated count and any messages occured during import.</param>
        protected static void FinishImportState(EntityObject importState, DataContext progressStateContext, ImportResult importResult)
        {
            using (var ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms))
                {
                    using (var jtw = new JsonTextWriter(sw))
                    {
                        ImportResult.ToJSON(jtw, importResult);
                    }
                }

                importState.SetMember("APP_ImportResult", ms.ToArray());
            }

            var now = DateTime.UtcNow;

            importState.SetMember("APP_EndTime", now);

            if (progressStateContext.DbClient.HasBatchInstalled(ImportEngine.UpdateImportStateUuid))
            {
                importState.SetMember("APP_LastUpdate", now);
            }

            progressStateContext.SaveObject(importState);
        }

        protected static EntityObject PrepareImportStateObject(Guid importStateId, DataContext progressStateDataContext)
        {
            EntityObject importState = null;

            importState = progressStateDataContext.SelectSingle("From X In APP_ImportTaskState Where X.APP_ImportTaskStateUuid = @ObjectId Select X", new[] { new QueryParameter("ObjectId", importStateId) });

            if (importState != null)
            {
                importState.SetMember("APP_CurrentRow", 0M);
                importState.SetMember("APP_BeginTime", DateTime.UtcNow);
                progressStateDataContext.SaveObject(importState);
                return importState;
            }
            throw new ArgumentException("Could not find import state object for given guid.");
        }
    }
}
