/*
 * Drives a row-by-row import of tabular source data into model entities, leaving file access to
 * derived engines through the abstract members. PerformImport prepares the source, writes an
 * import log entry, opens a transaction and calls ImportSheet for each sheet definition.
 * ImportSheet loads existing objects matched by key columns, then walks the rows and fills one
 * entity object per row through ImportRow, ImportColumn and TrySetProperty or TryFindRelation
 * before validating and saving it. Every problem goes through AddMessage, which records it for the
 * current row and raises OnMessage, whose first handler counts it in MessageCount. A non-zero
 * MessageCount stops a sheet after key loading and turns the final commit into a rollback.
 */
namespace DaldaVia.Data.Import
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.SqlTypes;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using DaldaVia.Common;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.Data.Import.Properties;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.QueryLanguage.Functions;
    using DaldaVia.Data.QueryLanguage.Syntax;

    /// <summary>
    /// Performs imports based on ImportDefinitions.
    /// </summary>
    public abstract partial class ImportEngine
    {
        /// <summary>
        /// Identifies a batch whose presence is checked through HasBatchInstalled; PerformImport
        /// sets the log's APP_Completed member, false at the start and true at the end, only when
        /// that batch is installed.
        /// </summary>
        internal static readonly Guid UpdateImportStateUuid = new Guid("25A82225-BBC2-4AC9-9B03-CC2E6FB11B50");

        /// <summary>
        /// The data context used for the import.
        /// </summary>
        private DataContext dataContext;

        /// <summary>
        /// Name of the sheet being imported; AddMessage stamps every message with it, so it is set
        /// before any sheet-level message can be raised.
        /// </summary>
        private string currentWorksheetName;
        /// <summary>
        /// Starts at the header row number plus one in ImportSheet and is incremented together with
        /// MoveToNextRow, so it stays equal to the row numbers FetchUpdateKeys uses as dictionary
        /// keys; GetTargetEntityObject and AddMessage read it.
        /// </summary>
        private int currentRowNumber;

        /// <summary>
        /// Set at the start of every PerformImport and default (never cancelled) until then;
        /// ImportSheet and FetchItemsToUpdate poll it between steps, rows and batches, so
        /// cancellation ends the run only at those points, with an OperationCanceledException.
        /// </summary>
        private CancellationToken cancellationToken;
        /// <summary>
        /// Backing field for OriginalSource; PerformImport stores the prepared source bytes here
        /// and later writes them into the log as APP_Source.
        /// </summary>
        private byte[] originalSource;

        /// <summary>
        /// Initializes a new instance of ImportEngine, bound to the given data context.
        /// </summary>
        /// <param name="dataContext">The context to use for the import.</param>
        public ImportEngine(DataContext dataContext)
        {
            this.dataContext = dataContext;
            // Compiled preprocessing formulas keyed by entity name, formula text and source value
            // type; the dictionary lives as long as the engine, so repeated imports with the same
            // engine reuse earlier compilations.
            this.PreProcessExpressionCache = new Dictionary<Tuple<string, string, Type>, CompiledEnvironmentExpression<object>>();
            // Subscribed first, so it runs before any handler added later; MessageCount therefore
            // counts every AddMessage call even when a later handler throws, and PerformImport
            // relies on this count to choose between commit and rollback.
            this.OnMessage += (source, worksheet, row, severity, message) => { this.MessageCount++; };
        }

        /// <summary>
        /// A callback for notification of import messages.
        /// </summary>
        /// <param name="source">The import engine that caused the callback.</param>
        /// <param name="worksheet">An identifier for the worksheet that caused the message.</param>
        /// <param name="row">The row number of the message.</param>
        /// <param name="severity">The message severity, e.g. Error, Warning or Info.</param>
        /// <param name="message">The actual message.</param>
        public delegate void MessageCallback(ImportEngine source, string worksheet, int row, ImportMessage.Kind severity, string message);

        /// <summary>
        /// A callback to save the import report, e.g. in a file.
        /// </summary>
        /// <param name="source">The import engine that caused the callback.</param>
        /// <param name="reportData">The data to be saved.</param>
        /// <param name="reportMimeType">The MIME type of reportData.</param>
        /// <param name="sourceData">The source data.</param>
        /// <param name="sourceMimeType">The MIME type of sourceData.</param>
        public delegate void SaveReportCallback(ImportEngine source, byte[] reportData, string reportMimeType, byte[] sourceData, string sourceMimeType);

        /// <summary>
        /// An event raised after an entity object has been saved
        /// </summary>
        /// <param name="source">The import engine that caused the callback.</param>
        /// <param name="worksheet">An identifier for the worksheet that caused the message.</param>
        /// <param name="entityObject">Saved entity object</param>
        public delegate void EntityObjectSaved(ImportEngine source, string worksheet, EntityObject entityObject);

        /// <summary>
        /// This event is raised after the progress of an import changes, e.g for progress bars.
        /// An Exception thrown from an event handler is caught and logged.
        /// </summary>
        public event ProgressCallback OnProgress;

        /// <summary>
        /// This event is raised when the an import message is produced, e.g. an Error or Warning that should be displayed.
        /// An Exception thrown from an event handler is caught and logged.
        /// </summary>
        public event MessageCallback OnMessage;

        /// <summary>
        /// This event is raised when the import has completed and the report can be saved.
        /// </summary>
        public event SaveReportCallback OnReportFinished;

        /// <summary>
        /// This event is raised when the a entity object is successfully saved
        /// </summary>
        public event EntityObjectSaved OnEntityObjectSaved;

        /// <summary>
        /// Gets the number of messages generated by the import engine while performing the last import.
        /// </summary>
        public int MessageCount { get; private set; }

        /// <summary>
        /// Gets or sets the source file name.
        /// </summary>
        public string SourceFileName { get; set; }

        /// <summary>
        /// Gets or sets of the original contents of the source file.
        /// </summary>
        public byte[] OriginalSource
        {
            get
            {
                return this.originalSource;
            }

            set
            {
                this.originalSource = value;
            }
        }

        /// <summary>
        /// Gets the DataContext that was passed to the import engine constructor.
        /// </summary>
        public DataContext DataContext
        {
            get { return this.dataContext; }
        }

        /// <summary>
        /// Gets or sets the definition Name.
        /// </summary>
        public string DefinitionName { get; set; }

        /// <summary>
        /// Gets the number of rows in the current source worksheet.
        /// </summary>
        public abstract int CurrentRowCount { get; }

        /// <summary>
        /// Per-column lookup cache for relation targets, mapping preprocessed cell text to the
        /// single matching object. Only single matches are stored and the private cache is never
        /// cleared, so it spans all rows and sheets handled by this engine.
        /// </summary>
        private Dictionary<ImportColumnDefinition, Dictionary<string, EntityObject>> selectCache = new Dictionary<ImportColumnDefinition, Dictionary<string, EntityObject>>();

        /// <summary>
        /// Messages of the current row only: ImportSheet clears it before each row, and a non-empty
        /// list both prevents saving the row's entity and becomes the row's message text.
        /// </summary>
        private List<ImportMessage> importMessages = new List<ImportMessage>();

        /// <summary>
        /// The compiled expression is built with the SourceValue parameter, so the key includes the
        /// value's type; the same formula applied to a string cell and to a decimal cell is
        /// compiled twice.
        /// </summary>
        private Dictionary<Tuple<string, string, Type>, CompiledEnvironmentExpression<object>> PreProcessExpressionCache { get; set; }

        /// <summary>
        /// Returns a status message for the given parameters
        /// </summary>
        /// <param name="messageCount">Count of error messages</param>
        /// <param name="cancelled">Whether the import was cancelled</param>
        /// <returns>status message</returns>
        public static string FormatStatusMessage(int messageCount, bool cancelled)
        {
            // Cancellation takes precedence over the count: a cancelled run always carries at
            // least the cancellation warning but reports Cancelled. Example: (3, false) yields
            // ImportEngine_FailedWithMessages formatted with 3, and (0, false) yields
            // ImportEngine_Success.
            if (cancelled)
            {
                return Resources.ImportEngine_Cancelled;
            }
            else if (messageCount == 0)
            {
                return Resources.ImportEngine_Success;
            }
            else
            {
                return string.Format(Resources.ImportEngine_FailedWithMessages, messageCount);
            }
        }

        /// <summary>
        /// Preprocesses a source value for a given column (when handling exceptions for example)
        /// </summary>
        /// <param name="targetContext">The context for data to be imported into.</param>
        /// <param name="targetEntity">The entity to be imported into.</param>
        /// <param name="icd">The column whose preprocessing expression is to be used.</param>
        /// <param name="sourceValue">The source value.</param>
        /// <returns>The value after preprocessing has been applied.</returns>
        public object PreprocessValue(DataContext targetContext, ModelEntityBase targetEntity, ImportColumnDefinition icd, object sourceValue)
        {
            // Without a formula the value passes through unchanged, including null.
            if (!string.IsNullOrEmpty(icd.PreprocessFormula))
            {
                // Null has no runtime type and is keyed as object; a text cell keys as String and
                // a parsed number as Decimal.
                Type sourceValueType = sourceValue == null ? typeof(object) : sourceValue.GetType();
                var key = Tuple.Create(targetEntity.Name, icd.PreprocessFormula, sourceValueType);
                CompiledEnvironmentExpression<object> compiledExpression;
                // Built before compilation so the compile step and the call below see the same
                // SourceValue parameter.
                var queryParameters = new[] { new QueryParameter("SourceValue", sourceValue) };
                // Compile only on a cache miss; later calls with the same entity, formula and
                // value type reuse the compiled function and just supply the new SourceValue.
                if (!this.PreProcessExpressionCache.TryGetValue(key, out compiledExpression))
                {
                    compiledExpression = ExpressionCompiler.CompileEnvironmentExpression<object>(icd.PreprocessFormula, targetEntity, false, queryParameters, targetContext.Model);
                    this.PreProcessExpressionCache[key] = compiledExpression;
                }

                // The formula's result replaces the source value and may be of any type, including
                // null.
                sourceValue = compiledExpression.Function(null, targetContext.Environment, queryParameters);
            }

            return sourceValue;
        }

        /// <summary>
        /// Performs the post-processing expressions on an Entity Object.
        /// </summary>
        /// <param name="dataContext">The Data Context.</param>
        /// <param name="eo">The entity object.</param>
        /// <param name="columnDefinitions">The column definitions, out of which only the post-processing ones will be evaluated.</param>
        public void PerformPostProcessExpressions(DataContext dataContext, EntityObject eo, IEnumerable<ImportColumnDefinition> columnDefinitions, bool includeAllinRelations)
        {
            // Runs after ImportRow for each row, so post-processing formulas see the values
            // already imported from all columns of the row; columns without a formula are ignored.
            foreach (var column in columnDefinitions.Where(x => !string.IsNullOrEmpty(x.PostprocessFormula)))
            {
                object sourceValue = eo.Evaluate<object>(column.PostprocessFormula, dataContext.Environment);
                // A text result for a column with a match path goes through ImportColumn like a
                // source cell, which applies the column's preprocessing and, for a relation, the
                // lookup by text.
                if (sourceValue is string && !string.IsNullOrWhiteSpace(column.RelationMatchPath))
                {
                    this.ImportColumn(column, sourceValue, eo, includeAllinRelations);
                }
                else
                {
                    // Any other result is assigned as-is, with no type conversion, preprocessing
                    // or handle expression.
                    eo.SetMember(column.TargetPropertyName, sourceValue);
                }
            }
        }

        /// <summary>
        /// Performs the import into the data context for the given definition.
        /// Intended to be called from the import task.
        /// The existance of previous import history object is assumed to have been checked before.
        /// This method will save the source workbook and report but not any imported objects.
        /// It assumes that sourceData is in the format returned by PrepareSourceData.
        /// </summary>
        /// <param name="definition">The import definition.</param>
        /// <param name="saveOnSuccess">If true, imported entities are saved into the data context if there was no error. 
        /// If false, no imported entities are saved in any case. As soon as an error record occurs, the data context is completely discarded.
        /// A report is always generated.</param>
        /// <param name="sourceData">The source file to import from.</param>
        /// <param name="definitionName">Name of the ImportSheetDefiniton.</param>
        /// <param name="importTaskId">ID of the import task.</param>
        /// <param name="definitionId">The definition's ObjectUuid property. Null if the definition is not persisted.</param>
        /// <param name="cancelToken">Cancellation token.</param>
        public void PerformImport(ImportBookDefinition definition, bool saveOnSuccess, byte[] sourceData, string definitionName, Guid importTaskId, Guid? definitionId = default(Guid?), CancellationToken? cancelToken = null)
        {
            Logger.Write(LogLevel.Info, "PerformImport starting (importTaskId = {0})", importTaskId);

            // Runs the optional preprocessing action first, so the rest of the run, the report
            // callback and the log all work on the prepared bytes.
            sourceData = this.PrepareSourceData(sourceData, definitionName);

            // Reset per run because the count drives the commit decision and the status text
            // below.
            this.MessageCount = 0;
            this.OriginalSource = sourceData;
#pragma warning disable SA1009 // Closing parenthesis must be spaced correctly. This is a false-positive on the execution of the lambda expression. 
            this.cancellationToken = cancelToken == null ? CancellationToken.None : cancelToken.Value;
#pragma warning restore SA1009

            // Taken before any work; stored as APP_ImportDateTime and passed to GetReportMetadata
            // for naming the report.
            DateTime importStartDateTime = DateTime.UtcNow;

            bool alreadyCommited = false;
            bool cancelled = false;

            // Queried once per run so APP_Completed is written at the start and at the end only
            // when the batch exists.
            bool updateImportStateBatchInstalled = DataContext.DbClient.HasBatchInstalled(UpdateImportStateUuid);

            // these are dummy values to satisfy NOT NULL constraints.
            // the actual values will be determined after the import has been carried out.
            var dummyBuffer = new byte[0];
            string reportFilename = "Report.txt";
            string reportMimeType = "text/plain";
            string sourceFilename = "Source.txt";
            string sourceMimeType = "text/plain";

            // The log entry is created and saved before the transaction is begun, so it is written
            // outside the import transaction that may later be rolled back.
            EntityObject newImportLog = DataContext.Model.Entities["APP_ImportLog"].CreateEntityObject<EntityObject>(DataContext.Environment);
            newImportLog.SetMember("APP_ImportDateTime", importStartDateTime);
            newImportLog.SetMember("APP_UserDetail", DataContext.Environment.CurrentUser);
            newImportLog.SetMember("APP_ImportTaskId", importTaskId);
            // A test import never commits; it can still be marked succeeded when it produces no
            // messages.
            var isTestImport = !saveOnSuccess;
            newImportLog.SetMember("APP_Succeeded", false);
            if (updateImportStateBatchInstalled)
            {
                newImportLog.SetMember("APP_Completed", false);
            }

            newImportLog.SetMember("APP_IsTestImport", isTestImport);
            // definitionId is null for a definition that is not persisted, which leaves this
            // relation empty.
            newImportLog.RelationIdentifiers["APP_Definition"] = definitionId;
            newImportLog.SetMember("APP_ReportFileName", reportFilename);
            newImportLog.SetMember("APP_ReportMimeType", reportMimeType);
            newImportLog.SetMember("APP_ReportFileSize", (decimal)dummyBuffer.Length);
            newImportLog.SetMember("APP_ReportFile", dummyBuffer);
            newImportLog.SetMember("APP_SourceFileName", sourceFilename);
            newImportLog.SetMember("APP_SourceMimeType", sourceMimeType);
            newImportLog.SetMember("APP_SourceFileSize", (decimal)dummyBuffer.Length);
            newImportLog.SetMember("APP_Source", dummyBuffer);
            newImportLog.SetMember("APP_StatusMessage", "...");
            Logger.Write(LogLevel.Debug, "Saving initial ImportLog object (importTaskId = {0})", importTaskId);
            DataContext.SaveObject(newImportLog);

            try
            {
                Logger.Write(LogLevel.Debug, "BeginTransaction for PerformImport, stateIdGuid = {0}", importTaskId);
                // All entity saves of all sheets fall inside this transaction, which the finally
                // block below ends with either a commit or a rollback.
                DataContext.DbClient.BeginTransaction();

                this.cancellationToken.ThrowIfCancellationRequested();
                this.ReportProgress(Resources.ImportEngine_PreparingSource, 0, 0, 0, 0);
                Logger.Write(LogLevel.Debug, "PrepareImportWorkbook in PerformImport, stateIdGuid = {0}", importTaskId);
                // Opens and checks the source. Its boolean result is not inspected here: anything
                // it reports through AddMessage raises MessageCount, and ImportSheet then stops
                // after key loading.
                this.PrepareImportWorkbook(definition);

                this.cancellationToken.ThrowIfCancellationRequested();
                Logger.Write(LogLevel.Debug, "Dry-run GetReportData to check for corrupted files in PerformImport, stateIdGuid = {0}", importTaskId);

                // Producing the report once before importing detects a source that cannot be
                // written back; the failure becomes an error message, which forces a rollback,
                // while the sheets are still imported so the report can list row messages.
                try
                {
                    this.GetReportData();
                }
                catch (Exception ex)
                {
                    this.AddMessage(ImportMessage.Kind.Error, string.Format(Resources.ImportEngine_CouldNotSaveReport, ex.Message));
                }

                this.cancellationToken.ThrowIfCancellationRequested();

                // Sheets run in definition order inside the same transaction. Row failures are
                // caught within ImportSheet, but an exception outside the row loop, such as from
                // key loading, leaves this loop and skips the remaining sheets.
                foreach (ImportSheetDefinition sheetDefinition in definition.Sheets)
                {
                    Logger.Write(LogLevel.Debug, "Before ImportSheet for PerformImport of '{1}', stateIdGuid = {0}", importTaskId, sheetDefinition.SourceWorksheetName);

                    this.ImportSheet(sheetDefinition);

                    Logger.Write(LogLevel.Debug, "After ImportSheet for PerformImport of '{1}', stateIdGuid = {0}", importTaskId, sheetDefinition.SourceWorksheetName);
                }

                this.cancellationToken.ThrowIfCancellationRequested();
            }
            catch (OperationCanceledException)
            {
                // Cancellation is recorded as a warning, which raises MessageCount and so forces
                // the rollback in the finally block.
                cancelled = true;
                this.AddMessage(ImportMessage.Kind.Warning, Resources.ImportEngine_Cancelled);
                Logger.Write(LogLevel.Info, "PerformImport cancelled (importTaskId = {0})", importTaskId);
            }
            catch (Exception e)
            {
                // Any other exception becomes an error message with the same effect: no commit.
                this.AddMessage(e);
                Logger.Write(LogLevel.Error, e, "PerformImport failed.");
            }
            finally
            {
                Logger.Write(LogLevel.Debug, "Done importing, calling commit or rollback (saveOnSuccess = {0}, message count = {1}, stateIdGuid = {2})", saveOnSuccess, this.MessageCount, importTaskId);
                // Commit requires both a real import and zero messages; warnings count too, so a
                // single unparsable cell anywhere rolls back the whole run. TryCommitTransaction's
                // result later decides whether the log reports success.
                if (saveOnSuccess && this.MessageCount == 0)
                {
                    Logger.Write(LogLevel.Debug, "Calling TryCommitTransaction (stateIdGuid = {0})", importTaskId);
                    alreadyCommited = this.DataContext.DbClient.TryCommitTransaction();
                    Logger.Write(LogLevel.Debug, "TryCommitTransaction finished (committed = {0}, stateIdGuid = {1})", alreadyCommited, importTaskId);
                }
                else
                {
                    // we rollback after every import to allow batch conversion routines that might be running on the transaction to be aborted if the import fails
                    Logger.Write(LogLevel.Debug, "Calling TryRollbackTransaction (stateIdGuid = {0})", importTaskId);
                    this.DataContext.DbClient.TryRollbackTransaction();
                    Logger.Write(LogLevel.Debug, "TryRollbackTransaction finished (stateIdGuid = {0})", importTaskId);
                }
            }

            try
            {
                // Built again after the transaction ends so it contains the row messages of all
                // sheets; if this fails, the empty placeholder array stays and the log stores a
                // zero-length report.
                dummyBuffer = this.GetReportData();
            }
            catch (Exception e)
            {
                Logger.Write(LogLevel.Error, e);
            }

            // Replace the placeholder names and MIME types with the values the concrete engine
            // supplies.
            this.GetReportMetadata(definitionName, importStartDateTime, out reportFilename, out reportMimeType);
            this.GetSourceMetadata(out sourceFilename, out sourceMimeType);

            if (this.OnReportFinished != null)
            {
                try
                {
                    // Receives the prepared source bytes, which differ from the bytes passed to
                    // PerformImport when a preprocessing action changed them. Handler exceptions
                    // are only logged, so the log update below still happens.
                    this.OnReportFinished(this, dummyBuffer, reportMimeType, sourceData, sourceMimeType);
                }
                catch (Exception e)
                {
                    Logger.Write(LogLevel.Error, e, "Error during ImportEngine.OnReportFinished.");
                }
            }

            // Overwrite the placeholder report fields with the final report and its real size.
            newImportLog.SetMember("APP_ReportFileName", reportFilename);
            newImportLog.SetMember("APP_ReportMimeType", reportMimeType);
            newImportLog.SetMember("APP_ReportFileSize", (decimal)dummyBuffer.Length);
            newImportLog.SetMember("APP_ReportFile", dummyBuffer);

            newImportLog.SetMember("APP_SourceFileName", sourceFilename);
            newImportLog.SetMember("APP_SourceMimeType", sourceMimeType);
            // The stored source is whatever OriginalSource holds now, which PerformImport set to
            // the prepared data.
            newImportLog.SetMember("APP_SourceFileSize", (decimal)this.OriginalSource.Length);
            newImportLog.SetMember("APP_Source", this.OriginalSource);

            // Cancellation wins over the message count here as well, because the cancelled flag is
            // checked first.
            newImportLog.SetMember("APP_StatusMessage", FormatStatusMessage(this.MessageCount, cancelled));
            if (updateImportStateBatchInstalled)
            {
                newImportLog.SetMember("APP_Completed", true);
            }

            // Example: a committed run is succeeded; a test run with zero messages is succeeded
            // although nothing was saved; a real run with zero messages whose commit failed is
            // not.
            newImportLog.SetMember("APP_Succeeded", alreadyCommited || (isTestImport && this.MessageCount == 0));

            Logger.Write(LogLevel.Debug, "Saving final ImportLog object (importTaskId = {0})", importTaskId);
            // Second save of the same object updates the entry written before the transaction.
            DataContext.SaveObject(newImportLog);

            Logger.Write(LogLevel.Info, "PerformImport completed (importTaskId = {0})", importTaskId);
        }

        /// <summary>
        /// Based on an import sheet definition and previously loaded source data,
        /// imports data into the data context.
        /// </summary>
        /// <param name="sheetDefinition">An import sheet definition.</param>
        public void ImportSheet(ImportSheetDefinition sheetDefinition)
        {
            try
            {
                // Set first so every message about this sheet, including the missing-entity error
                // below, carries its name.
                this.currentWorksheetName = sheetDefinition.SourceWorksheetName;

                ModelEntityBase targetEntity;
                // An unknown target entity adds an error and ends only this sheet; the error still
                // forces a rollback of the whole run.
                if (!this.DataContext.Model.Entities.TryGetValue(sheetDefinition.TargetModelEntityName, out targetEntity))
                {
                    string message = string.Format(Resources.ImportEngine_CouldNotFindEntityOfType, sheetDefinition.TargetModelEntityName);
                    this.AddMessage(ImportMessage.Kind.Error, message);
                    return;
                }

                this.cancellationToken.ThrowIfCancellationRequested();

                // A false result from the engine's sheet preparation ends this sheet without
                // further messages from here.
                if (!this.PrepareImportSheet(sheetDefinition))
                {
                    return;
                }

                this.cancellationToken.ThrowIfCancellationRequested();

                // Partial progress with zeros lets a UI show activity while existing items are
                // loaded.
                this.ReportProgress(string.Format("{0} - {1}", this.currentWorksheetName, Resources.ImportEngine_FetchExistingItems), 0, 0, 0, 0);

                Dictionary<int, string> rowKeyValues = null;
                // updateCache maps key strings to existing objects; rowKeyValues maps source row
                // numbers to key strings, or is null when the sheet has no key columns, in which
                // case every row creates a new object.
                Dictionary<string, EntityObject> updateCache = this.FetchItemsToUpdate(sheetDefinition, targetEntity, out rowKeyValues, sheetDefinition.HeaderRowNumber);

                this.cancellationToken.ThrowIfCancellationRequested();
                // Any message so far, from this sheet's key loading or from earlier steps and
                // sheets, stops the sheet before any row is touched, since the run will be rolled
                // back anyway.
                if (this.MessageCount > 0)
                {
                    return;
                }

                // Relation lookups include normally filtered items when any property or relation
                // of the target entity has both a default value expression and an
                // EvaluateDefaultValueExpression; one match is enough, hence the breaks.
                bool includeAllInRelations = false;
                foreach (ModelProperty mp in targetEntity.Properties)
                {
                    if (!string.IsNullOrEmpty(mp.DefaultValueExpression) && !string.IsNullOrEmpty(mp.EvaluateDefaultValueExpression))
                    {
                        includeAllInRelations = true;
                        break;
                    }
                }

                if (!includeAllInRelations)
                {
                    foreach (Relation mr in targetEntity.Relations)
                    {
                        if (!string.IsNullOrEmpty(mr.DefaultValueExpression) && !string.IsNullOrEmpty(mr.EvaluateDefaultValueExpression))
                        {
                            includeAllInRelations = true;
                            break;
                        }
                    }
                }

                this.ReportProgress(this.currentWorksheetName, this.CurrentRowCount, this.currentRowNumber, 0, 0);
                // Example: with HeaderRowNumber 1 the first data row is 2, matching the row
                // numbers used as keys in rowKeyValues.
                this.currentRowNumber = sheetDefinition.HeaderRowNumber + 1;

                int created = 0;
                int updated = 0;

                while (this.HasMoreRows())
                {
                    // With key columns, only rows present in rowKeyValues are imported; a row that
                    // FetchUpdateKeys left out is marked Skipped without reading its cells.
                    if (rowKeyValues == null || rowKeyValues.ContainsKey(this.currentRowNumber))
                    {
                        bool isNew = false;
                        bool isChanged = false;
                        bool skippedRow = false;
                        try
                        {
                            // Clearing per row keeps earlier rows' errors out of this row's save
                            // decision and message text; MessageCount is not reduced by this.
                            this.importMessages.Clear();

                            // Returns the existing object for a known key, otherwise a new one;
                            // isNew tells the two apart.
                            var entityObject = this.GetTargetEntityObject(sheetDefinition, updateCache, rowKeyValues, targetEntity);
                            isNew = entityObject.IsNew;

                            // Each column's conversion error is caught inside ImportRow, so one
                            // bad cell does not stop the other columns but leaves a message that
                            // blocks the save.
                            this.ImportRow(sheetDefinition.Columns.ToArray(), entityObject, includeAllInRelations);

                            this.PerformPostProcessExpressions(this.dataContext, entityObject, sheetDefinition.Columns, includeAllInRelations);

                            // Read after all members are set, including post-processing; for a new
                            // object isNew is checked first everywhere, so its IsChanged never
                            // decides the outcome.
                            isChanged = entityObject.IsChanged;

                            // A new object is handled when HandleOnInsertExpression is empty or
                            // evaluates to true on the filled object, a changed existing object
                            // likewise with HandleOnUpdateExpression. An unchanged existing object
                            // takes the else branch and stays Not Modified.
                            if ((isNew && (string.IsNullOrEmpty(sheetDefinition.HandleOnInsertExpression)
                                    || entityObject.Evaluate<bool>(sheetDefinition.HandleOnInsertExpression, this.DataContext.Environment)))
                                || (isChanged && (string.IsNullOrEmpty(sheetDefinition.HandleOnUpdateExpression)
                                    || entityObject.Evaluate<bool>(sheetDefinition.HandleOnUpdateExpression, this.DataContext.Environment))))
                            {
                                List<string> notProcessedProperties = new List<string>();
                                List<ValidationRule> notProcessedRules = new List<ValidationRule>();
                                // Only the notProcessedProperties list is turned into error
                                // messages here.
                                entityObject.Validate(out notProcessedProperties, out notProcessedRules, this.DataContext.Localizer);
                                if (notProcessedProperties.Count > 0)
                                {
                                    foreach (string notProcessedMessage in notProcessedProperties)
                                    {
                                        this.AddMessage(ImportMessage.Kind.Error, notProcessedMessage);
                                    }
                                }

                                // Saving needs no messages for this row, including conversion and
                                // relation lookup warnings, and an actual change. Example: a row
                                // whose date cell fails to parse keeps a warning, is not saved,
                                // and its row text becomes that warning.
                                if (this.importMessages.Count == 0 && notProcessedProperties.Count == 0 && (isChanged || isNew))
                                {
                                    this.DataContext.SaveObject(entityObject);
                                    created += isNew ? 1 : 0;
                                    updated += !isNew ? 1 : 0;

                                    if (this.OnEntityObjectSaved != null)
                                    {
                                        // Raised without a guard, so a handler exception lands in
                                        // the row catch below and becomes an error for a row that
                                        // has already been saved.
                                        this.OnEntityObjectSaved(this, this.currentWorksheetName, entityObject);
                                    }
                                }
                            }
                            else
                            {
                                // A row rejected by its handle expression drops its messages and
                                // is reported as Skipped rather than as an error.
                                if (isNew || isChanged)
                                {
                                    this.importMessages.Clear();
                                    skippedRow = true;
                                    isNew = false;
                                    isChanged = false;
                                }
                            }
                        }
                        catch (Exception x)
                        {
                            this.AddMessage(x);
                        }

                        // Errors win over the status: the row text becomes the messages joined by
                        // line feeds, otherwise one of Created., Updated., Skipped. or Not
                        // Modified., checked in that order.
                        var areThereErrors = this.importMessages.Any();
                        var rowComment = isNew ? "Created." : isChanged ? "Updated." : skippedRow ? "Skipped." : "Not Modified.";
                        var text = areThereErrors ? string.Join("\n", this.importMessages.Select(rm => rm.Message).ToArray()) : rowComment;

                        // The base implementation ignores this; derived engines can record it per
                        // source row.
                        this.SetRowMessage(sheetDefinition, text, areThereErrors, isChanged || isNew);
                    }
                    else
                    {
                        this.SetRowMessage(sheetDefinition, "Skipped.", false, false);
                    }

                    this.ReportProgress(this.currentWorksheetName, this.CurrentRowCount, this.currentRowNumber, created, updated);

                    // Moving the source and incrementing the counter together keeps
                    // currentRowNumber aligned with the source row; cancellation is checked
                    // between rows, not within one.
                    this.MoveToNextRow();

                    this.currentRowNumber++;

                    this.cancellationToken.ThrowIfCancellationRequested();
                }
            }
            finally
            {
                // needed as workaround for new TCS releases changing the UI culture and modifying his transaction state
                if (this.DataContext.Environment.CurrentUser != null)
                {
                    this.DataContext.RefreshEnvironment();
                }
            }
        }

        /// <summary>
        /// Imports the current row.
        /// </summary>
        /// <param name="columns">The column definitions.</param>
        /// <param name="target">An entity object that will be updated based on the columns.</param>
        /// <param name="includeAllinRelations">Whether or not to include also deactivated relations.</param>
        public void ImportRow(ImportColumnDefinition[] columns, EntityObject target, bool includeAllinRelations)
        {
            // Columns are applied in definition order, so a later column targeting the same member
            // can overwrite an earlier one.
            foreach (ImportColumnDefinition column in columns)
            {
                try
                {
                    object cellValue = this.GetCellValue(column);
                    this.ImportColumn(column, cellValue, target, includeAllinRelations);
                }
                catch (Exception x)
                {
                    // The message names the source column and target member and wraps the
                    // exception text, e.g. an unknown target member or a failing preprocessing
                    // formula.
                    var message = string.Format(Resources.ImportEngine_ImportColumnError, column.SourceColumnName, column.TargetPropertyName, x.Message);
                    this.AddMessage(ImportMessage.Kind.Error, message);
                }
            }
        }

        /// <summary>
        /// Sets the message and status of an individual source data row in case the underlying data source supports this.
        /// </summary>
        /// <param name="sheetDefinition">Sheet definition to which the message shall be applied.</param>
        /// <param name="text">The message, e.g. an error text.</param>
        /// <param name="isError">Whether this situation contains an error.</param>
        /// <param name="isModification">Whether the row was modified.</param>
        public virtual void SetRowMessage(ImportSheetDefinition sheetDefinition, string text, bool isError, bool isModification)
        {
        }

        /// <summary>
        /// Gets a suggestion for the output report file.
        /// </summary>
        /// <param name="definitionName">Name of the import definition.</param>
        /// <param name="exportTimestamp">Timestamp of the export.</param>
        /// <param name="filename">Report filename.</param>
        /// <param name="mimeType">MIME type of the report.</param>
        public virtual void GetReportMetadata(string definitionName, DateTime exportTimestamp, out string filename, out string mimeType)
        {
            // Fixed defaults; derived engines can override them, e.g. to use the definition name
            // and timestamp.
            filename = "Report.txt";
            mimeType = "text/plain";
        }

        /// <summary>
        /// Loads previously extracted preview data.
        /// Either this method or PrepareImportWorkbook must be used before sheets contained in the source data can be imported using ImportSheet.
        /// </summary>
        /// \param sampleSize How many data rows to extract for the preview workbook.
        /// <param name="sourceData">Source data obtained from the user (or elsewhere).</param>
        /// <param name="headerRowPosition">Header row inidices to be applied immediately.</param>
        /// <param name="defaultHeaderRowNumber">Default header row number during preview loading.</param>
        /// \exception ArgumentException Some property has a value that is not compatible with the ImportEngine type, e.g. specifying an xlsx file for an ExcelImportEngine.
        /// sourceData is null
        /// <returns>An object containing extracted information about the preview of source data.</returns>
        public abstract PreviewWorkbook LoadPreviewData(int sampleSize, byte[] sourceData, Dictionary<string, int> headerRowPosition = null, int defaultHeaderRowNumber = 1);

        /// <summary>
        /// Saves preview data.
        /// This applies any ImportColumn.HeaderRowCellValue values to the source data.
        /// This does not not require any other methods to be called before.
        /// </summary>
        /// <param name="previewWorkbook">The preview to apply.</param>
        /// <returns>The source data with the preview applied.</returns>
        public abstract byte[] SavePreviewData(PreviewWorkbook previewWorkbook);

        /// <summary>
        /// Prepares an existing import workbook definition to perform the import, opening the source and validating the definition.
        /// This method needs to be called first when performing an import unless the preview method (obtaining source headers) is used.
        /// Make sure to verify that MessageCount is 0 before starting the actual import by calling ImportSheet.
        /// </summary>
        /// <param name="book">The definition to use.</param>
        /// <returns>true if there were no error messages.</returns>
        public abstract bool PrepareImportWorkbook(ImportBookDefinition book);

        /// <summary>
        /// Prepares an existing import sheet definition to perform the import.
        /// </summary>
        /// <param name="sheet">Import sheet defintion.</param>
        /// <returns>True in case there is an error.</returns>
        public abstract bool PrepareImportSheet(ImportSheetDefinition sheet);

        /// <summary>
        /// Determines whether or not the current sheet has more rows.
        /// This call can be used to monitor for the end of data condition in a data processing loop.
        /// </summary>
        /// <returns>Determines value indicating whether or not the current sheet has more rows.</returns>
        public abstract bool HasMoreRows();

        /// <summary>
        /// Advances to the next source data row, if any.
        /// </summary>
        public abstract void MoveToNextRow();

        /// <summary>
        /// Gets a source value associated with a given column for the current source data row.
        /// The column definition is identified by its index in the active import sheet's Columns enumeration.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The source value.</returns>
        public abstract object GetCellValue(ImportColumnDefinition column);

        /// <summary>
        /// Gets a key value that can be used for detecting updated rows.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>A string value.</returns>
        public abstract object GetCellKeyValue(ImportColumnDefinition column);

        /// <summary>
        /// Obtains information about the current import source.
        /// </summary>
        /// <param name="filename">Report filename.</param>
        /// <param name="mimeType">Report MIME type.</param>
        public abstract void GetSourceMetadata(out string filename, out string mimeType);

        /// <summary>
        /// Gets the output import report data.
        /// </summary>
        /// <returns>The report data as a byte array.</returns>
        public abstract byte[] GetReportData();

        /// <summary>
        /// Reads the key cells of every data row of the current sheet and returns row number mapped
        /// to composite key string. The strings must match what CreateExpression builds in the
        /// database, column parts joined by "|"; GetKeyValue produces that per-column form. Rows
        /// missing from the result are skipped by ImportSheet.
        /// </summary>
        protected abstract Dictionary<int, string> FetchUpdateKeys(ImportColumnDefinition[] keyColumns, ModelEntityBase targetEntity, int defaultHeaderRowNumber);

        /// <summary>
        /// Determines the import lookup value used internally to track corresponding source data rows and database items.
        /// </summary>
        /// <param name="kc">The key column to evaluate.</param>
        /// <param name="properties">Available properties matching kc by name, once for the root and once for relations.</param>
        /// <param name="keyValue">The current value of kc.</param>
        /// <returns>A lookup key.</returns>
        protected string GetKeyValue(DataContext dataContext, ModelEntityBase targetEntity, Dictionary<ImportColumnDefinition, int> numbers, ImportColumnDefinition kc, Dictionary<ImportColumnDefinition, ModelProperty> properties, object keyValue)
        {
            // properties must contain kc; the key form follows the target property's type, not the
            // cell's type.
            ModelProperty mp = properties[kc];
            object providedValue = null;
            // An empty cell keeps providedValue null, so preprocessing is skipped and the key
            // becomes the null marker "@", which equals CreateExpression's form for a null
            // database value of a nullable property.
            if (!this.IsCellEmpty(keyValue))
            {
                // Conversion failures throw rather than add a message.
                if (mp.IsText())
                {
                    string value;
                    if (!this.GetCellValueString(keyValue, out value))
                    {
                        throw new ArgumentOutOfRangeException(nameof(keyValue), string.Format("Value could not be converted to string: '{0}'", keyValue));
                    }

                    providedValue = value;
                }
                else if (mp.IsDateTime())
                {
                    DateTime value;
                    if (!this.GetCellValueDateTime(keyValue, out value))
                    {
                        throw new ArgumentOutOfRangeException(nameof(keyValue), string.Format("Value could not be converted to DateTime: '{0}'", keyValue));
                    }

                    providedValue = value;
                }
                else if (mp.IsBoolean())
                {
                    bool value;
                    if (!this.GetCellValueBoolean(keyValue, out value))
                    {
                        throw new ArgumentOutOfRangeException(nameof(keyValue), string.Format("Value could not be converted to boolean: '{0}'", keyValue));
                    }

                    providedValue = value;
                }
                else if (mp.IsGuid())
                {
                    Guid value;
                    if (!this.GetCellValueGuid(keyValue, out value))
                    {
                        throw new ArgumentOutOfRangeException(nameof(keyValue), string.Format("Value could not be converted to Guid: '{0}'", keyValue));
                    }

                    providedValue = value;
                }
                else if (mp.IsNumeric())
                {
                    decimal value;
                    if (!this.GetCellValueDecimal(keyValue, out value))
                    {
                        throw new ArgumentOutOfRangeException(nameof(keyValue), string.Format("Value could not be converted to decimal: '{0}'", keyValue));
                    }

                    providedValue = value;
                }
                else
                {
                    throw new NotSupportedException(string.Format("Unsupported property type: {0}.", mp.GetType().Name));
                }
            }

            if (providedValue != null)
            {
#pragma warning disable SA1003 // Symbols must be spaced correctly
                // Key cells pass through the column's preprocessing formula, as ordinary cells do
                // in TrySetProperty, so the key compared with the database is the value that would
                // be stored. The result must still suit the property type because of the casts
                // below.
                providedValue = this.PreprocessValue(dataContext, targetEntity, kc, providedValue);
#pragma warning restore SA1003 // Symbols must be spaced correctly
            }

            // A formula returning null yields the same marker as an empty cell.
            if (providedValue == null)
            {
                return "@"; // invariant null symbol for TCQL set processing
            }

            if (mp.IsText())
            {
                // Doubling both characters keeps separator and null marker apart from data.
                // Example: the text "A|B" becomes "A||B", distinct from the two-column key "A" and
                // "B" joined as "A|B", and the text "@" becomes "@@", distinct from the marker.
                return ((string)providedValue).Replace("|", "||").Replace("@", "@@");
            }
            else if (mp.IsDateTime())
            {
                // Same canonical formatting as the FormatDateCanonical call in CreateExpression,
                // so both sides compare as equal strings.
                return FormatDateCanonical.Format((DateTime)providedValue, true);
            }
            else if (mp.IsBoolean())
            {
                // Matches the Iif expression in CreateExpression, which yields "1" or "0".
                return (bool)providedValue ? "1" : "0";
            }
            else if (mp.IsGuid())
            {
                return ((Guid)providedValue).ToString();
            }
            else if (mp.IsNumeric())
            {
                // Example: 42 becomes "42"; CreateExpression formats the database side with
                // FormatNumber and "d" and accepts only scale-0 properties as keys.
                return ((decimal)providedValue).ToString("G");
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Attempt to find a matching relation target.
        /// </summary>
        /// <param name="column">The column associated with targetRelation</param>
        /// <param name="targetRelation">Target relation to find related items of.</param>
        /// <param name="value">The value targetRelation should match.</param>
        /// <param name="includeAll">Whether or not to include normally filtered items (e.g. weird state codes) when searching for the relation.</param>
        /// <param name="resultingEntityObject">Set to the entity matched by value, or null.</param>
        /// <returns>True if a single item was found.</returns>
        protected virtual bool TryFindRelation(ImportColumnDefinition column, Relation targetRelation, string value, bool includeAll, out EntityObject resultingEntityObject)
        {
            // Find or create this column's cache on first use.
            Dictionary<string, EntityObject> cacheDict = null;
            if (!this.selectCache.TryGetValue(column, out cacheDict))
            {
                cacheDict = new Dictionary<string, EntityObject>();
                this.selectCache.Add(column, cacheDict);
            }

            // A cached hit returns at once without a query.
            if (!cacheDict.TryGetValue(value, out resultingEntityObject))
            {
                // Match path fallback: the column's RelationMatchPath without its prefix,
                // otherwise the target's default display property, its first property, its first
                // relation, and finally ObjectUuid.
                string matchPath = !string.IsNullOrEmpty(column.RelationMatchPath) ? column.NonPrefixedRelationMatchPath :
                    !string.IsNullOrEmpty(targetRelation.Target.DefaultDisplayPropertyName) ? targetRelation.Target.DefaultDisplayPropertyName :
                    targetRelation.Target.Properties.Count > 0 ? targetRelation.Target.Properties.First().Name :
                    targetRelation.Target.Relations.Count > 0 ? targetRelation.Target.Relations.First().Name : "ObjectUuid";

                Expression relationnameProperty = TCQLExpression.Property(matchPath);
                ModelProperty mp = null;
                // Numbers and dates are compared as formatted text because value is always a
                // string; other member types are compared directly.
                if (targetRelation.Target.Properties.TryGetValue(matchPath, out mp))
                {
                    if (mp.IsNumeric())
                    {
                        relationnameProperty = TCQLExpression.FunctionCall("FormatNumber", relationnameProperty, TCQLExpression.Constant("d"));
                    }
                    else if (mp.IsDateTime())
                    {
                        relationnameProperty = TCQLExpression.FunctionCall("FormatDateCanonical", relationnameProperty, TCQLExpression.Constant(true));
                    }
                }

                var nameComparison = TCQLExpression.MakeBinary(BinaryOperator.Equal, relationnameProperty, TCQLExpression.Parameter("Name"));

                var queryExpression = TCQLExpression.Query(TCQLExpression.From(targetRelation.Target.Name), nameComparison, TCQLExpression.SelectAlias(null, -1));
                // The value goes in as the Name parameter; includeAll maps to
                // SelectSettings.IncludeAll so normally filtered items can also match.
                var candidates = this.DataContext.Select(queryExpression.ToTCQL(), new[] { new QueryParameter("Name", value) }, new SelectSettings { IncludeAll = includeAll });
                // Exactly one candidate is a match; zero or several leave resultingEntityObject at
                // null from the failed cache lookup.
                if (candidates != null && candidates.Count == 1)
                {
                    resultingEntityObject = candidates.First();
                    if (resultingEntityObject is EntityObject)
                    {
                        cacheDict.Add(value, resultingEntityObject);
                    }
                }
                else
                {
                    // Optional columns accept a missing match silently; for required ones a
                    // warning is added, which blocks saving the row and makes the run roll back.
                    if (!column.Optional)
                    {
                        string localizedTargetEntityName = null;
                        if (this.DataContext.Localizer == null)
                        {
                            localizedTargetEntityName = targetRelation.Target.InvariantFriendlyName;
                        }
                        else
                        {
                            localizedTargetEntityName = this.DataContext.Localizer.GetLocalizedFriendlyName(targetRelation.Target, CultureInfo.CurrentUICulture);
                        }

                        if (candidates != null && candidates.Count > 1)
                        {
                            string message = string.Format(Resources.ImportEngine_MoreThanOneFound, targetRelation.Target.Name, column.RelationMatchPath, value, localizedTargetEntityName);
                            this.AddMessage(ImportMessage.Kind.Warning, message);
                        }
                        else
                        {
                            string message = string.Format(Resources.ImportEngine_NoneFound, targetRelation.Target.Name, column.RelationMatchPath, value, localizedTargetEntityName);
                            this.AddMessage(ImportMessage.Kind.Warning, message);
                        }
                    }
                }
            }

            // True for a found item, or for an optional column without a match, in which case the
            // caller clears any existing reference; false leaves the relation untouched.
            return resultingEntityObject != null || column.Optional;
        }

        /// <summary>
        /// Converts and applies an individual source value.
        /// </summary>
        /// <param name="column">Column with which cellValue is associated.</param>
        /// <param name="targetProperty">Target property.</param>
        /// <param name="target">Target entity object to which the converted value is to be set.</param>
        /// <param name="cellValue">The source value.</param>
        protected virtual void TrySetProperty(ImportColumnDefinition column, ModelProperty targetProperty, EntityObject target, object cellValue)
        {
            // Empty cells skip parsing and continue as null, so an empty cell can clear an
            // existing value, subject to preprocessing and handle expressions.
            bool isCellEmpty = this.IsCellEmpty(cellValue);

            object value = null;
            bool success = false;

            if (!isCellEmpty)
            {
                ImportColumnType inputColumnType = column.SourceColumnType;
                // Default (automatic) picks the parse type from the target property class; text and binary
                // targets read the cell as text. A property of any other class keeps Default and
                // reaches the unexpected-type error.
                if (inputColumnType == ImportColumnType.Default)
                {
                    if (targetProperty is TextProperty || targetProperty is BinaryProperty)
                    {
                        inputColumnType = ImportColumnType.Text;
                    }
                    else if (targetProperty is DateTimeProperty)
                    {
                        inputColumnType = ImportColumnType.DateTime;
                    }
                    else if (targetProperty is DateProperty)
                    {
                        inputColumnType = ImportColumnType.Date;
                    }
                    else if (targetProperty is GuidProperty)
                    {
                        inputColumnType = ImportColumnType.Guid;
                    }
                    else if (targetProperty is NumericProperty)
                    {
                        inputColumnType = ImportColumnType.Numeric;
                    }
                    else if (targetProperty is BooleanProperty)
                    {
                        inputColumnType = ImportColumnType.Boolean;
                    }
                }

                // Each parse failure adds a warning and assigns nothing; the warning alone is
                // enough to keep the row from being saved.
                if (inputColumnType == ImportColumnType.Text)
                {
                    string s;
                    if (this.GetCellValueString(cellValue, out s))
                    {
                        value = s;
                        success = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, string.Format("Could not parse a string in source column {0}: '{1}'", column.SourceColumnName, cellValue));
                    }
                }
                else if (inputColumnType == ImportColumnType.DateTime)
                {
                    DateTime dateTime;
                    if (this.GetCellValueDateTime(cellValue, out dateTime))
                    {
                        value = dateTime;
                        success = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, string.Format("Could not parse date time in source column {0}: '{1}'", column.SourceColumnName, cellValue));
                    }
                }
                else if (inputColumnType == ImportColumnType.Date)
                {
                    // Date keeps only the date part of the parsed value, dropping the time of day.
                    DateTime dateTime;
                    if (this.GetCellValueDateTime(cellValue, out dateTime))
                    {
                        value = dateTime.Date;
                        success = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, string.Format("Could not parse date in source column {0}: '{1}'", column.SourceColumnName, cellValue));
                    }
                }
                else if (inputColumnType == ImportColumnType.Guid)
                {
                    Guid g;
                    if (this.GetCellValueGuid(cellValue, out g))
                    {
                        value = g;
                        success = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, string.Format("Could not parse guid in source column {0}: '{1}'", column.SourceColumnName, cellValue));
                    }
                }
                else if (inputColumnType == ImportColumnType.Numeric)
                {
                    decimal d;
                    if (this.GetCellValueDecimal(cellValue, out d))
                    {
                        value = d;
                        success = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, string.Format("Could not parse decimal in source column {0}: '{1}'", column.SourceColumnName, cellValue));
                    }
                }
                else if (inputColumnType == ImportColumnType.Boolean)
                {
                    bool b;
                    if (this.GetCellValueBoolean(cellValue, out b))
                    {
                        value = b;
                        success = true;
                    }
                    else
                    {
                        this.AddMessage(ImportMessage.Kind.Warning, string.Format("Could not parse boolean in source column {0}: '{1}'", column.SourceColumnName, cellValue));
                    }
                }
                else
                {
                    this.AddMessage(ImportMessage.Kind.Error, string.Format("Unexpected type {0} of source column {1}", inputColumnType, column.SourceColumnName));
                }
            }
            else
            {
                // Success with a null value still runs preprocessing, so a formula can supply a
                // value for empty cells.
                value = null;
                success = true;
            }

            if (success)
            {
#pragma warning disable SA1003 // Symbols must be spaced correctly
                // The formula sees the typed value, e.g. a decimal for a numeric column, not the
                // raw cell.
                object preprocessedValue = this.PreprocessValue(this.DataContext, target.Entity, column, value);
#pragma warning restore SA1003 // Symbols must be spaced correctly
                NumericProperty np = targetProperty as NumericProperty;
                if (np != null)
                {
                    decimal? d = preprocessedValue as decimal?;
                    if (d.HasValue)
                    {
                        // SqlDecimal.ConvertToPrecScale adjusts the decimal to the property's
                        // precision and scale before assignment; any exception it raises reaches
                        // the column catch in ImportRow or the row catch in ImportSheet.
                        preprocessedValue = SqlDecimal.ConvertToPrecScale(d.Value, np.Precision, np.Scale).Value;
                    }
                }

                if (targetProperty is DateTimeProperty)
                {
                    DateTime? ds = preprocessedValue as DateTime?;
                    if (ds.HasValue)
                    {
                        // Passing through SqlDateTime limits the value to that type's date range
                        // and rounds it to its resolution; a value outside the range throws.
                        preprocessedValue = new SqlDateTime(ds.Value).Value;
                    }
                }

                if (targetProperty is BinaryProperty && preprocessedValue != null && preprocessedValue is string)
                {
                    // Text bound for a binary property is stored as its UTF-8 bytes.
                    preprocessedValue = Encoding.UTF8.GetBytes(preprocessedValue as string);
                }

                // Handle expressions get the typed value before preprocessing as SourceValue and
                // the converted result as PreprocessedValue; false leaves the member unchanged
                // without a message.
                if (HandleExpressionConditionIsMet(this.DataContext, column, target, value, preprocessedValue))
                {
#pragma warning disable SA1003 // Symbols should be spaced correctly
                    target.SetMember(column.TargetPropertyName, preprocessedValue);
#pragma warning restore SA1003 // Symbols should be spaced correctly
                }
            }
        }

        /// <summary>
        /// Determines whether or not a given source value is considered empty.
        /// </summary>
        /// <param name="cellValue">Source value.</param>
        /// <returns>True if cellValue should be regarded as empty.</returns>
        protected virtual bool IsCellEmpty(object cellValue)
        {
            // Only null and values with empty text count; whitespace is not empty, so a cell
            // holding a space is parsed and can fail, e.g. as a number.
            return cellValue == null || string.IsNullOrEmpty(cellValue.ToString());
        }

        /// <summary>
        /// Attempts a string conversion of an individual source value.
        /// </summary>
        /// <param name="cellValue">Source value.</param>
        /// <param name="s">Output string value related to cellValue.</param>
        /// <returns>True if cellValue could be converted.</returns>
        protected virtual bool GetCellValueString(object cellValue, out string s)
        {
            // Always succeeds in the base engine; derived engines can override it to reject or
            // reformat cell types.
            s = cellValue.ToString();
            return true;
        }

        /// <summary>
        /// Attempts a DateTime conversion of an individual source value.
        /// </summary>
        /// <param name="cellValue">Source value.</param>
        /// <param name="dt">Output DateTime value related to cellValue.</param>
        /// <returns>True if cellValue could be converted.</returns>
        protected virtual bool GetCellValueDateTime(object cellValue, out DateTime dt)
        {
            // Parses with invariant culture and tolerates spaces anywhere; text without a time
            // zone is taken as local time.
            return DateTime.TryParse(cellValue.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out dt);
        }

        /// <summary>
        /// Attempts a Guid conversion of an individual source value.
        /// </summary>
        /// <param name="cellValue">Source value.</param>
        /// <param name="g">Output guid related to cellValue.</param>
        /// <returns>True if cellValue could be converted.</returns>
        protected virtual bool GetCellValueGuid(object cellValue, out Guid g)
        {
            // Accepts the standard Guid text formats, with or without hyphens and braces.
            return Guid.TryParse(cellValue.ToString(), out g);
        }

        /// <summary>
        /// Attempts a decimal conversion of an individual source value.
        /// </summary>
        /// <param name="cellValue">Source value.</param>
        /// <param name="d">Output Decimal value related to cellValue.</param>
        /// <returns>True if cellValue could be converted.</returns>
        protected virtual bool GetCellValueDecimal(object cellValue, out decimal d)
        {
            // NumberStyles.Any with invariant culture allows thousands separators, signs,
            // parentheses and exponents, so "1,234.50" gives 1234.50 and "(12)" gives -12.
            return decimal.TryParse(cellValue.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out d);
        }

        /// <summary>
        /// Attempts to convert an individual source value to a boolean.
        /// </summary>
        /// <param name="cellValue">Source value.</param>
        /// <param name="b">Output value related to cellValue.</param>
        /// <returns>True if cellValue could be converted.</returns>
        protected virtual bool GetCellValueBoolean(object cellValue, out bool b)
        {
            // Tries three forms in order: the words true and false in any case, any integer with
            // zero as false, then a fixed word list. Example: "2" gives true, "0" false, "Ja"
            // true, and "maybe" fails.
            if (bool.TryParse(cellValue.ToString(), out b))
            {
                return true;
            }
            else
            {
                int iValue;
                if (int.TryParse(cellValue.ToString(), out iValue))
                {
                    b = iValue != 0;
                    return true;
                }
                else
                {
                    string value = cellValue.ToString();
                    // A whitespace-only cell, which IsCellEmpty does not treat as empty, ends here
                    // as a failed parse.
                    if (string.IsNullOrWhiteSpace(value))
                    {
                        b = false;
                        return false;
                    }

                    // See https://en.wikipedia.org/wiki/Yes_and_no
                    if (value == "Y" || value == "Yes" || value == "J" || value == "Ja")
                    {
                        b = true;
                        return true;
                    }

                    if (value == "N" || value == "No" || value == "N" || value == "Nein")
                    {
                        b = false;
                        return true;
                    }

                    // The word comparisons are case-sensitive, so "yes" or "NO" fail.
                    return false;
                }
            }
        }

        /// <summary>
        /// Raises the OnMessage event and the notification to have been counted in MessageCount.
        /// </summary>
        /// <param name="kind">The message severity, e.g. Error, Warning or Info.</param>
        /// <param name="message">The actual message.</param>
        protected void AddMessage(ImportMessage.Kind kind, string message)
        {
            // The message is always kept for the current row, whether or not listeners exist;
            // handler exceptions are logged so a failing listener cannot abort the import.
            this.importMessages.Add(new ImportMessage(this.currentWorksheetName, this.currentRowNumber, kind, message));

            if (this.OnMessage != null)
            {
                try
                {
                    this.OnMessage(this, this.currentWorksheetName, this.currentRowNumber, kind, message);
                }
                catch (Exception x)
                {
                    Logger.Write(LogLevel.Warning, x, "An exception occurred while notifying OnMessage listeners.");
                }
            }
        }


        /// <summary>
        /// Raises the OnMessage event and the notification to have been counted in MessageCount.        
        /// </summary>
        /// <param name="e">Exception to create a message for.</param>
        protected void AddMessage(Exception e)
        {
            // Logs the full exception but records only its Message text for the row.
            Logger.Write(LogLevel.Error, e);
            this.AddMessage(ImportMessage.Kind.Error, e.Message);
        }

        /// <summary>
        /// Imports an individual row.
        /// </summary>
        /// <param name="column">Definition of the import column.</param>
        /// <param name="cellValue">Source value</param>
        /// <param name="target">Entity object that the value should be set on.</param>
        /// <param name="includeAllinRelations">Whether or not to include also deactivated relations.</param>
        protected virtual void ImportColumn(ImportColumnDefinition column, object cellValue, EntityObject target, bool includeAllinRelations)
        {
            ModelEntityBase targetEntity = target.Entity;

            ModelProperty mp;
            Relation mr;
            // A property of the given name takes precedence over a relation of the same name.
            if (targetEntity.Properties.TryGetValue(column.TargetPropertyName, out mp))
            {
                ModelProperty targetProperty = targetEntity.Properties[column.TargetPropertyName];
                this.TrySetProperty(column, targetProperty, target, cellValue);
            }
            else if (targetEntity.Relations.TryGetValue(column.TargetPropertyName, out mr))
            {
                // For relations the cell is resolved by text; a non-string cell such as a number
                // is turned into text first.
                string cv = cellValue as string;
                string textAfterPreprocessing = cv;
                // A lookup is attempted for any string, any non-empty value, or whenever a
                // preprocessing formula exists, so a formula can derive a target from an empty
                // cell; otherwise the relation is cleared.
                if (cv != null || !this.IsCellEmpty(cellValue) || !string.IsNullOrEmpty(column.PreprocessFormula))
                {
                    string maybeText;
                    if (cv == null)
                    {
                        this.GetCellValueString(cellValue, out maybeText);
                    }
                    else
                    {
                        maybeText = cv;
                    }

                    // The preprocessing result, whatever its type, is used as text via ToString.
                    object textAfterPreprocessingValue = this.PreprocessValue(this.DataContext, target.Entity, column, maybeText);
                    textAfterPreprocessing = textAfterPreprocessingValue != null ? textAfterPreprocessingValue.ToString() : null;
                    // Example: a cell "P-17" that preprocessing leaves unchanged is looked up as
                    // "P-17"; a formula returning null or an empty string clears the relation
                    // instead.
                    if (textAfterPreprocessingValue != null && !string.IsNullOrEmpty(textAfterPreprocessing))
                    {
                        EntityObject r;
                        // When a required match is missing, TryFindRelation returns false and the
                        // relation keeps its old value.
                        if (this.TryFindRelation(column, mr, textAfterPreprocessing, includeAllinRelations, out r))
                        {
                            this.SetRelationMember(column, target, r, cv, textAfterPreprocessing);
                        }
                    }
                    else
                    {
                        this.SetRelationMember(column, target, null, cv, textAfterPreprocessing);
                    }
                }
                else
                {
                    this.SetRelationMember(column, target, null, cv, textAfterPreprocessing);
                }
            }
            else
            {
                // Thrown rather than reported, so ImportRow wraps it with the column names.
                throw new Exception("target property was not found. Please check if the import definition is correct.");
            }
        }

        private static List<EntityObject> LoadObjectsToUpdate(ImportSheetDefinition isd, DataContext dataContext, ImportColumnDefinition[] keyColumns, IEnumerable<KeyValuePair<int, string>> keyValues, ModelEntityBase targetEntity)
        {
            // No keys means no query.
            if (!keyValues.Any())
            {
                return new List<EntityObject>();
            }

            // Builds the database-side key expression per column and joins them with "|", e.g.
            // escaped Code, then "|", then escaped Customer.Name, the same composite form as the
            // source keys.
            Expression[] selectors = keyColumns.Select(kc => CreateExpression(kc, targetEntity)).ToArray();
            Expression selector = selectors[0];
            for (int i = 1; i < selectors.Length; i++)
            {
                selector = TCQLExpression.MakeBinary(BinaryOperator.Add, TCQLExpression.MakeBinary(BinaryOperator.Add, selector, TCQLExpression.Constant("|")), selectors[i]);
            }

            BinaryExpression inClause = null;
            List<QueryParameter> qps = new List<QueryParameter>();
            // With table-valued parameters all keys go into one ImportKeys table parameter;
            // otherwise each key becomes its own parameter KV0, KV1 and so on, which is why
            // FetchItemsToUpdate splits keys into batches of 200 in that case.
            if (dataContext.DbClient.SupportsTableValuedParameters)
            {
                qps.Add(new QueryParameter("ImportKeys", TableValuedParameterHelper.BuildDataTable(keyValues.Select(v => v.Value).ToArray())));
                inClause = TCQLExpression.MakeBinary(BinaryOperator.In, selector, TCQLExpression.Parameter("ImportKeys"));
            }
            else
            {
                List<Parameter> constants = new List<Parameter>();
                int paramcounter = 0;
                foreach (KeyValuePair<int, string> pair in keyValues)
                {
                    string param = "KV" + paramcounter;
                    constants.Add(TCQLExpression.Parameter(param));
                    qps.Add(new QueryParameter(param, pair.Value));

                    paramcounter++;
                }

                inClause = TCQLExpression.MakeBinary(BinaryOperator.In, selector, TCQLExpression.Set(constants.ToArray()));
            }

            var queryExpression = TCQLExpression.Query(TCQLExpression.From(isd.TargetModelEntityName), inClause, TCQLExpression.SelectAlias(null, -1));
            var queryVisitor = new SyntaxASTToTCQL();
            queryExpression.Accept(queryVisitor);

            // Matching objects are selected with update locks inside the import transaction, and
            // binary members are not loaded.
            var settings = new SelectSettings { WithUpdateLock = true, BlobHandling = BlobHandling.Ignore };
            var res = dataContext.Select(queryVisitor.Result, qps, settings).ToList();
            return res;
        }

        private static Expression CreateExpression(ImportColumnDefinition column, ModelEntityBase targetEntity)
        {
            Expression res = null;
            Expression selector = null;
            ModelProperty mp = null;
            // A target that is a property of the entity is used directly; anything else is taken
            // as a relation and keyed by the related object's member named by the column's match
            // path.
            if (targetEntity.Properties.Contains(column.TargetPropertyName))
            {
                selector = TCQLExpression.Property(column.TargetPropertyName);
                mp = targetEntity.Properties[column.TargetPropertyName];
            }
            else
            {
                selector = TCQLExpression.Property(new string[] { column.TargetPropertyName, column.NonPrefixedRelationMatchPath });
                mp = targetEntity.Relations[column.TargetPropertyName].Target.Properties[column.NonPrefixedRelationMatchPath];
            }

            // Each branch yields text in the form GetKeyValue produces on the client side: escaped
            // text, "1" or "0" for booleans, the Guid as text, canonical dates, and integers
            // formatted with "d".
            if (mp.IsText())
            {
                res = TCQLExpression.FunctionCall("Replace", TCQLExpression.FunctionCall("Replace", selector, TCQLExpression.Constant("|"), TCQLExpression.Constant("||")), TCQLExpression.Constant("@"), TCQLExpression.Constant("@@"));
            }
            else if (mp.IsBoolean())
            {
                res = TCQLExpression.FunctionCall("Iif", TCQLExpression.MakeBinary(BinaryOperator.Equal, selector, TCQLExpression.Constant(true)), TCQLExpression.Constant("1"), TCQLExpression.Constant("0"));
            }
            else if (mp.IsGuid())
            {
                res = TCQLExpression.MakeBinary(BinaryOperator.Add, TCQLExpression.Constant(string.Empty), selector);
            }
            else if (mp.IsDateTime())
            {
                res = TCQLExpression.FunctionCall("FormatDateCanonical", selector, TCQLExpression.Constant(true));
            }
            else if (mp.IsNumeric())
            {
                NumericProperty np = mp as NumericProperty;
                // Only integer numerics (scale 0) are accepted as keys; any other numeric key
                // throws NotSupportedException.
                if (np == null || np.Scale != 0)
                {
                    throw new NotSupportedException(string.Format("Only NumericProperties with scale 0 (integers) can be used as a key column: {0}, {1}", mp.Name, mp.GetType().Name));
                }

                res = TCQLExpression.FunctionCall("FormatNumber", selector, TCQLExpression.Constant("d"));
            }
            else
            {
                throw new NotSupportedException(string.Format("Unsupported property type in expression creation: {0}, {1}", mp.Name, mp.GetType().Name));
            }

            // Null database values map to "@", the client's marker for empty key cells.
            if (mp.IsNullable)
            {
                res = TCQLExpression.FunctionCall("Iif", TCQLExpression.MakeBinary(BinaryOperator.Equal, selector, TCQLExpression.Null), TCQLExpression.Constant("@"), res);
            }

            return res;
        }

        /// <summary>
        /// Partitions a given IEnumerable into smaller IEnumerables of at most a given size.
        /// </summary>
        /// <typeparam name="T">Item type of the input IEnumerable.</typeparam>
        /// <param name="sequence">The input IEnumerable to split.</param>
        /// <param name="size">The maximum size of output IEnumerables.</param>
        /// <returns>The split IEnumerables.</returns>
        private static IEnumerable<IEnumerable<T>> Partition<T>(IEnumerable<T> sequence, int size)
        {
            // Example: 450 items with size 200 yield lists of 200, 200 and 50; the final partial
            // list is emitted after the loop.
            List<T> nextList = new List<T>(size);
            foreach (T item in sequence)
            {
                nextList.Add(item);
                if ((nextList.Count % size) == 0)
                {
                    yield return nextList;
                    nextList = new List<T>(size);
                }
            }

            if (nextList.Count > 0)
            {
                yield return nextList;
            }
        }

        /// <summary>
        /// Key columns keep definition order, which fixes the order of the parts in composite keys
        /// on both sides.
        /// </summary>
        private static ImportColumnDefinition[] RetrieveKeyColumns(ImportSheetDefinition sheetDefiniton)
        {
            return sheetDefiniton.Columns.Where(x => x.IsKey).ToArray();
        }

        private static bool HandleExpressionConditionIsMet(DataContext dc, ImportColumnDefinition column, EntityObject target, object sourceValue, object preprocessedValue)
        {
            // The insert expression applies only to new objects and the update expression only to
            // existing ones; a missing expression lets the value through.
            if (target.IsNew && !string.IsNullOrEmpty(column.HandleOnInsertExpression))
            {
                var queryParameters = new[] { new QueryParameter("SourceValue", sourceValue), new QueryParameter("PreprocessedValue", preprocessedValue) };
                return target.Evaluate<bool>(column.HandleOnInsertExpression, dc.Environment, queryParameters);
            }
            else if (!target.IsNew && !string.IsNullOrEmpty(column.HandleOnUpdateExpression))
            {
                var queryParameters = new[] { new QueryParameter("SourceValue", sourceValue), new QueryParameter("PreprocessedValue", preprocessedValue) };
                return target.Evaluate<bool>(column.HandleOnUpdateExpression, dc.Environment, queryParameters);
            }

            return true;
        }

        private void SetRelationMember(ImportColumnDefinition column, EntityObject target, EntityObject r, string text, string textAfterPreprocessing)
        {
            // The current reference is read from the loaded related object or, when that is not
            // loaded, from the stored relation identifier, which is a Guid.
            object existingReference = target.GetMember(column.TargetPropertyName) ?? target.RelationIdentifiers.GetMember(column.TargetPropertyName, false);
            // Nothing to clear and nothing to set, so the object is left untouched.
            if (r == null && existingReference == null)
            {
                return;
            }

            // Setting the same target again is skipped, leaving the object untouched.
            if (r != null && existingReference != null && r.ObjectUuid == (existingReference is Guid ? (Guid)existingReference : ((EntityObject)existingReference).ObjectUuid))
            {
                return;
            }

            // Handle expressions see the raw cell text as SourceValue and the preprocessed text as
            // PreprocessedValue.
            if (HandleExpressionConditionIsMet(this.DataContext, column, target, text, textAfterPreprocessing))
            {
                target.SetMember(column.TargetPropertyName, r);
                // Clearing also removes the stored identifier, since the read above falls back to
                // it.
                if (r == null)
                {
                    target.RelationIdentifiers.SetMember(column.TargetPropertyName, null);
                }
            }
        }

        private Dictionary<string, EntityObject> FetchItemsToUpdate(ImportSheetDefinition isd, ModelEntityBase targetEntity, out Dictionary<int, string> keyValues, int headerRowPosition)
        {
            ImportColumnDefinition[] keyColumns = RetrieveKeyColumns(isd);

            Dictionary<string, EntityObject> cache = new Dictionary<string, EntityObject>();
            // Without key columns there is nothing to match; keyValues stays null and the cache
            // empty.
            if (keyColumns.Length == 0)
            {
                keyValues = null;
            }
            else
            {
                Expression[] selectors = keyColumns.Select(kc => CreateExpression(kc, targetEntity)).ToArray();
                Expression selector = selectors[0];
                for (int i = 1; i < selectors.Length; i++)
                {
                    selector = TCQLExpression.MakeBinary(BinaryOperator.Add, TCQLExpression.MakeBinary(BinaryOperator.Add, selector, TCQLExpression.Constant("|")), selectors[i]);
                }

                // The composite selector as query text, used below to compute each loaded object's
                // key on the client.
                var visitor = new SyntaxASTToTCQL();
                selector.Accept(visitor);
                var currentSelect = visitor.Result;

                // Reads the key of every source row before anything is imported.
                keyValues = this.FetchUpdateKeys(keyColumns, targetEntity, headerRowPosition);

                //// To avoid ambiguity when updating items
                ////     source|1
                ////     source1|
                //// we fetch a list of duplicates and raise an error
                IEnumerable<IGrouping<string, string>> duplicates = keyValues.Values.GroupBy(k => k).Where(g => g.Count() > 1).ToList();
                // Duplicate source keys are reported once per key and the cache is returned empty;
                // the errors make ImportSheet stop before any row.
                if (duplicates.Any())
                {
                    foreach (var kvp in duplicates)
                    {
                        this.AddMessage(ImportMessage.Kind.Error, string.Format("Import key is not unique. The source file contains multiple rows with the key '{0}'.", kvp.Key));
                    }

                    return cache;
                }

                string progressKey = string.Format("{0} - {1}", this.currentWorksheetName, Resources.ImportEngine_FetchExistingItems);
                // 200 keys per query when each key needs its own parameter; with table-valued
                // parameters a single query handles all keys.
                int batchSize = 200;
                IEnumerable<IEnumerable<KeyValuePair<int, string>>> batches;
                if (!this.DataContext.DbClient.SupportsTableValuedParameters)
                {
                    batches = Partition(keyValues, batchSize);
                }
                else
                {
                    batches = new Dictionary<int, string>[] { keyValues };
                }

                int batchCount = 0;
                foreach (IEnumerable<KeyValuePair<int, string>> keyValueBatch in batches)
                {
                    this.cancellationToken.ThrowIfCancellationRequested();

                    var values = keyValueBatch;
                    foreach (EntityObject existingObject in LoadObjectsToUpdate(isd, this.DataContext, keyColumns, values, targetEntity))
                    {
                        // Evaluating the same selector on the loaded object reproduces the key
                        // string the query compared, e.g. "A1|North" for code A1 and customer
                        // North.
                        string key = existingObject.Evaluate<string>(currentSelect);
                        // Objects whose key is null or empty are not cached and so can never be
                        // matched by a row.
                        if (key != null && !string.Empty.Equals(key))
                        {
                            // A second database object with the same key is reported as an error;
                            // the first one stays in the cache.
                            if (cache.ContainsKey(key))
                            {
                                this.AddMessage(ImportMessage.Kind.Error, string.Format("Import key is not unique. The database contains multiple items with the key '{0}'.", key));
                            }
                            else
                            {
                                cache.Add(key, existingObject);
                            }
                        }
                    }

                    batchCount++;
                    // Example without table-valued parameters: 450 keys report 200, 400 and
                    // finally 450 of 450.
                    this.ReportProgress(progressKey, keyValues.Count, Math.Min(batchSize * batchCount, keyValues.Count), 0, 0);
                }
            }

            return cache;
        }

        private EntityObject GetTargetEntityObject(ImportSheetDefinition sheetDefinition, Dictionary<string, EntityObject> updateCache, Dictionary<int, string> rowKeyLookup, ModelEntityBase entity)
        {
            // A row with a key gets the cached object for that key; when the database had none, a
            // new object is created and cached under that key.
            if (rowKeyLookup != null && rowKeyLookup.ContainsKey(this.currentRowNumber))
            {
                if (!updateCache.ContainsKey(rowKeyLookup[this.currentRowNumber]))
                {
                    updateCache[rowKeyLookup[this.currentRowNumber]] = entity.CreateEntityObject<EntityObject>(this.DataContext.Environment);
                }

                return updateCache[rowKeyLookup[this.currentRowNumber]];
            }

            // Rows without a key lookup always get a fresh object.
            return entity.CreateEntityObject<EntityObject>(this.DataContext.Environment);
        }

        /// <summary>
        /// Performs preprocessing actions on source data and makes sure Excel-formats are properly handled.
        /// The source data input must not have been preprocessed already and must be in the original file format.
        /// \returns Preprocessed source data which can be applied with PerformImport.
        /// </summary>
        /// <param name="sourceData">The original source data.</param>
        /// <param name="definitionName">Name of the ImportSheetDefiniton.</param>
        /// <returns>Preprocessed source data.</returns>
        private byte[] PrepareSourceData(byte[] sourceData, string definitionName)
        {
            // Example: definition "Projects" looks for a model action named "ProjectsPreprocess";
            // without such an action the source is returned unchanged.
            var preprocessActionName = definitionName + "Preprocess";
            ModelAction action = null;
            if (this.DataContext.Model.Actions.TryGetValue(preprocessActionName, out action))
            {
                Logger.Write(LogLevel.Info, "PrepareSourceData: Found matching action {0}", preprocessActionName);

                // A transient entity with one binary member carries the source bytes into the
                // action and its possibly changed content back out.
                ModelEntity me = new ModelEntity();
                me.Name = "ImportPreprocessing";
                var propertyName = "ImportData";
                me.Properties.Add(new BinaryProperty() { Name = propertyName, ContentProcessing = ContentProcessing.None });
                var eo = me.NewInstance();

                eo.SetMember(propertyName, sourceData);
                // The action runs with no selected objects and the carrier object as its
                // parameter.
                ActionResult res = this.DataContext.ExecuteAction(action, Enumerable.Empty<EntityObject>(), null, eo);
                if (res.Exception != null)
                {
                    // Raise a macro exception with default message and original message as inner exception
                    throw new ValidationException("Could not execute preprocessing action.", res.Exception);
                }

                // Returns whatever the action left in ImportData; a value that is not a byte array
                // yields null.
                return eo.GetMember(propertyName) as byte[];
            }

            return sourceData;
        }
    }
}
