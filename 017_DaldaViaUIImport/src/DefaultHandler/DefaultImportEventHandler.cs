/*
 * Opens the import dialog in a modal window, runs an import through a local import service client,
 * then polls the task's state record every five seconds until that record has an end time. Each
 * poll passes the current worksheet and row counts to the optional progress callback. When the end
 * time appears, the poll disposes the timer subscription and calls the completion callback. The
 * nested lambdas share the stopped flag and the subscription.
 */
using System;
using System.Reactive.Linq;
using DaldaVia.Data;
using DaldaVia.Data.Import;
using DaldaVia.Data.Import.Events;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.Windows.Controls;


namespace DaldaVia.UI.Import.DefaultHandler
{
	/// <summary>
	/// Implements the default event handler for an import event.
	/// </summary>
	public class DefaultImportEventHandler
	{
		#region Event Handler

		/// <summary>
		/// Handles the import event.
		/// </summary>
		/// <param name="eventArgs">Import event arguments.</param>
		public static void ImportRequest(ImportEventArgs eventArgs)
		{
			ModalWindow modalWindow = new ModalWindow();

			// The dialog comes from the composition catalog, not from a constructor, so its
			// imports get filled in.
			var importDialog = CompositionCatalog.Current.GetExportedValue<ImportDialog>();
			modalWindow.Content = importDialog;
			modalWindow.Show();
		}

		/// <summary>
		/// Performs an import.
		/// </summary>
		/// <param name="eventArgs">Perform import event arguments.</param>
		public static void PerformImport(PerformImportEventArgs eventArgs)
		{
			// The import has to be done completely locally because the file is local as well
			ImportServiceClientLocal importServiceClient = ImportServiceClientFactory.Create(eventArgs.TargetDataContext, eventArgs.TargetDataContextSettings);

			importServiceClient.Import(eventArgs.Definition, eventArgs.SourceData, eventArgs.SourceFileName, eventArgs.SaveOnSucess, eventArgs.ImportTaskId, eventArgs.DefinitionId, eventArgs.DefinitionName);

			ImportTaskStateLoop(eventArgs, importServiceClient);
		}

		/// <summary>
		/// Polls the state of the import task until it has ended.
		/// </summary>
		/// <param name="args">Perform import event arguments.</param>
		/// <param name="importServiceClient">The import service client.</param>
		private static void ImportTaskStateLoop(PerformImportEventArgs args, ImportServiceClientLocal importServiceClient)
		{
			var stopped = false;

			// observable flow to poll the current state of the import task every five seconds.
			var observable = Observable.Timer(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));

			// The subscription is declared as null first so the tick handler can capture it and
			// dispose it from inside its own callback.
			IDisposable subscription = null;

			// process output values from an observable sequence
			subscription = observable.ObserveOnDispatcher().Subscribe((_) =>
			{
				// Each tick starts a new asynchronous lookup, so a lookup issued before the final
				// one may still return; TakeWhile ends that sequence once stopped is set.
				args.TargetDataContext.SelectSingleAsync(new EntityObjectProxy(args.ImportTaskId, "APP_ImportTaskState"))
				.ObserveOnDispatcher()
				.TakeWhile(y => !stopped)
				.Subscribe(
					x =>
					{
						var currentWorksheet = (string)x.GetMember("APP_CurrentWorksheet");
						var maxWorksheetRows = (decimal?)x.GetMember("APP_MaxWorksheetRows");
						var currentRow = (decimal?)x.GetMember("APP_CurrentRow");

						var endTime = (DateTime?)x.GetMember("APP_EndTime");

						if (endTime.HasValue)
						{
							// The flag is set before disposing so that any lookups still in flight
							// are ignored.
							stopped = true;
							subscription.Dispose();
						}

						if (args.Progress != null)
						{
							// Null values become an empty string or zero, and the decimal counts
							// are cast to long.
							args.Progress((currentWorksheet ?? string.Empty), (long)(maxWorksheetRows ?? 0), (long)(currentRow ?? 0));
						}

						// Completion is signalled after the final progress report, so the last
						// state is shown first.
						if (endTime.HasValue )
						{
							args.Completed();
						}
					},
					e =>
					{
						if (stopped)
						{
							return;
						}

						stopped = true;
						subscription.Dispose();
						ErrorDialog.ShowErrorMessage(e);
					});
			});
		}

		#endregion // Event Handler
	}

}
