/*
 * Shows the import dialog in a modal window, and runs an import and then follows its progress.
 * PerformImport builds an import service client from the target data context, starts the import
 * and then polls the import task's state record every five seconds on the dispatcher. Each poll
 * reports sheet and row progress. Polling stops when an end time appears, which raises Completed,
 * or when a query fails, which shows an error. The finished flag and the timer subscription are
 * shared by the poll and error callbacks.
 */
using System;
using System.Linq;
using System.Threading;
using DaldaVia.Data;
using DaldaVia.Data.Import;
using DaldaVia.Data.Import.Events;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Import.DefaultHandler
{
    /// <summary>
    /// Default event handler for import events.
    /// </summary>
    public class DefaultImportEventHandler
    {
        /// <summary>
        /// Handles import request.
        /// </summary>
        /// <param name="eventArgs">Parameter for importing.</param>
        public static void ImportRequest(ImportEventArgs eventArgs)
        {
            ModalWindow window = new ModalWindow();
            var contentControl = CompositionCatalog.Current.GetExportedValue<ImportDialog>();
            window.Content = contentControl;
            window.Show();
        }

        /// <summary>
        /// Handles perform import.
        /// </summary>
        /// <param name="eventArgs">Parameter for importing.</param>
        public static void PerformImport(PerformImportEventArgs eventArgs)
        {
            var importServiceClient = ImportServiceClientFactory.Create(eventArgs.TargetDataContext, eventArgs.TargetDataContextSettings);

            importServiceClient.Import(eventArgs.Definition, eventArgs.SourceData, eventArgs.SourceFileName, eventArgs.SaveOnSucess, eventArgs.ImportTaskId, eventArgs.DefinitionId, eventArgs.DefinitionName);

            ImportTaskStateLoop(eventArgs, importServiceClient);
        }

        private static void ImportTaskStateLoop(PerformImportEventArgs args, ImportServiceClientLocal importServiceClient)
        {
            bool finished = false;
            // The first tick comes after five seconds, then one every five seconds.
            var timerObservable = Observable.Timer(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
            // Set to null first so the callbacks can capture it; they run only on a timer tick,
            // after Subscribe has assigned it.
            IDisposable sub = null;

            sub = timerObservable.ObserveOnDispatcher().Subscribe(_ =>
            {
                // Each tick starts a new query for the task's state record; TakeWhile drops any
                // result that arrives after finished is set.
                args.TargetDataContext.SelectSingleAsync(new EntityObjectProxy(args.ImportTaskId, "APP_ImportTaskState")).ObserveOnDispatcher().TakeWhile(y => !finished).Subscribe(x =>
                    {
                        string currentSheet = (string)x.GetMember("APP_CurrentWorksheet");
                        decimal? maxSheetRows = (decimal?)x.GetMember("APP_MaxWorksheetRows");
                        decimal? currentRow = (decimal?)x.GetMember("APP_CurrentRow");
                        DateTime? endTime = (DateTime?)x.GetMember("APP_EndTime");
                        // An end time means the task is done, so the timer is disposed before
                        // progress is reported and no further queries start.
                        if (endTime.HasValue)
                        {
                            finished = true;
                            sub.Dispose();
                        }

                        if (args.Progress != null)
                        {
                            // A null sheet becomes empty and null counts become 0; the casts to
                            // long drop any fraction, so 12.7 becomes 12.
                            args.Progress(currentSheet ?? string.Empty, maxSheetRows.HasValue ? (long)maxSheetRows : 0, currentRow.HasValue ? (long)currentRow : 0);
                        }

                        if (endTime.HasValue)
                        {
                            // Runs after the last progress report, so listeners see the final
                            // counts before completion.
                            args.Completed();
                        }
                    }, e =>
                    {
                        // Errors after completion are ignored; otherwise polling stops and the
                        // error is shown.
                        if (finished)
                        {
                            return;
                        }

                        finished = true;
                        sub.Dispose();
                        ErrorDialog.ShowErrorMessage(e);
                    });
            });
        }
    }
}
