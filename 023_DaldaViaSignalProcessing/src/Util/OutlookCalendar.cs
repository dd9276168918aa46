/*
 * Reads appointments from the default Outlook calendar and from any extra calendars given by
 * folder ID, turning each one that falls within a MultiDuration into a CalendarSignal.
 * GetOutlookData builds one date filter and passes it, together with a shared result list, to
 * HandleFolder for each folder in turn. HandleFolder walks the filtered items, applies the
 * private-item and per-duration checks, and appends to that list. Cancellation makes
 * GetOutlookData return null, while errors are logged and whatever was collected is still
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Outlook;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.SignalProcessing.SignalTypes;
using System.Threading;
using System.Diagnostics;

namespace DaldaVia.SignalProcessing.Util
{
    		public static class OutlookCalendar
	{
		public static CalendarSignal[] GetOutlookData(CancellationToken cancellationToken, MultiDuration duration, bool loadPrivateOutlookCalendarItems, bool expandOutlookRecurrences, string[] additionalCalendarsToLoad)
		{
			List<CalendarSignal> result = new List<CalendarSignal>();
			// Cancellation is reported as null, not as an empty array.
			if (cancellationToken.IsCancellationRequested)
			{
				Logger.Write(LogLevel.Performance, "OutlookCalendar.GetOutlookData: Cancelling.");
				return null;
			}
			Logger.Write(LogLevel.Performance, () => string.Format("OutlookCalendar.GetOutlookData: {0} {1} {2} {3} {4} {5}", new object[]
			{
				loadPrivateOutlookCalendarItems,
				expandOutlookRecurrences,
				duration.EarliestBegin,
				duration.LatestEnd,
				duration.Durations.Count<IDuration>(),
				string.Join(", ", additionalCalendarsToLoad)
			}));
			try
			{
				Application application = new Application();
				Folder folder = application.Session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar) as Folder;
				// Coarse filter over the whole span: an item passes if it starts before LatestEnd
				// and ends after EarliestBegin. The "g" pattern keeps only hours and minutes, and
				// HandleFolder later checks each item against the individual durations.
				string filter = string.Format("[Start] < '{0}' AND [End] > '{1}'", duration.LatestEnd.ToString("g", CultureInfoHelper.OriginalDefaultCulture), duration.EarliestBegin.ToString("g", CultureInfoHelper.OriginalDefaultCulture));
				OutlookCalendar.HandleFolder(folder, cancellationToken, filter, duration, loadPrivateOutlookCalendarItems, expandOutlookRecurrences, result);
				Logger.Write(LogLevel.Performance, "OutlookCalendar.GetOutlookData: Handled primary calendar folder.");
				if (cancellationToken.IsCancellationRequested)
				{
					Logger.Write(LogLevel.Performance, "OutlookCalendar.GetOutlookData: Cancelling.");
					return null;
				}
				foreach (string calendarFolderId in additionalCalendarsToLoad)
				{
					// Each additional calendar has its own try block, so a bad folder ID is logged
					// and the remaining calendars are still read.
					try
					{
						Folder additionalFolder = application.Session.GetFolderFromID(calendarFolderId, Type.Missing) as Folder;
						Logger.Write(LogLevel.Performance, () => string.Format("OutlookCalendar.GetOutlookData: Handling additional calendar {0}", calendarFolderId));
						OutlookCalendar.HandleFolder(additionalFolder, cancellationToken, filter, duration, loadPrivateOutlookCalendarItems, expandOutlookRecurrences, result);
						Logger.Write(LogLevel.Performance, () => string.Format("OutlookCalendar.GetOutlookData: Handled additional calendar {0} {1}", calendarFolderId, additionalFolder.Name));
						if (cancellationToken.IsCancellationRequested)
						{
							Logger.Write(LogLevel.Performance, "OutlookCalendar.GetOutlookData: Cancelling.");
							return null;
						}
					}
					catch (System.Exception ex)
					{
						Logger.Write(LogLevel.Error, "OutlookCalendar.GetOutlookData: Error while handling additional calendar '{1}': {0}", new object[]
						{
							ex.Message,
							calendarFolderId
						});
					}
				}
			}
			catch (System.Exception ex)
			{
				// Any other failure is logged at Performance level, and the items gathered so far
				// are still returned.
				Logger.Write(LogLevel.Performance, ex, "OutlookCalendar.GetOutlookData");
			}
			Logger.Write(LogLevel.Performance, "OutlookCalendar.GetOutlookData: Done.");
			return result.ToArray();
		}

		private static void HandleFolder(Folder folder, CancellationToken cancellationToken, string filter, MultiDuration duration, bool loadPrivateOutlookCalendarItems, bool expandOutlookRecurrences, List<CalendarSignal> result)
		{
			Stopwatch stopwatch = null;
			int countBefore = 0;
			// Timing and counting run only at the Performance log level.
			if (Logger.LogLevel == LogLevel.Performance)
			{
				countBefore = result.Count;
				stopwatch = Stopwatch.StartNew();
			}
			Items items = folder.Items.Restrict(filter);
			if (expandOutlookRecurrences)
			{
				// Outlook expands recurring series only when the items are sorted by [Start]
				// before IncludeRecurrences is set. The second Restrict then limits the expanded
				// occurrences to the filter range.
				items.Sort("[Start]", Type.Missing);
				items.IncludeRecurrences = true;
				items = items.Restrict(filter);
			}
			else
			{
				items.IncludeRecurrences = false;
			}
			AppointmentItem appointmentItem = items.GetFirst();
			while (appointmentItem != null)
			{
				if (loadPrivateOutlookCalendarItems || appointmentItem.Sensitivity != OlSensitivity.olPrivate)
				{
					// This is the fine check: the filter covers the whole span from EarliestBegin
					// to LatestEnd, which can include gaps between the durations.
					if (duration.Intersects(appointmentItem.Start, appointmentItem.End))
					{
						// All-day items ending exactly at EarliestBegin are skipped. For example,
						// an all-day event on the previous day ends at the midnight where the span
						// begins, and it passed the Intersects check above.
						if (!appointmentItem.AllDayEvent || !(appointmentItem.End == duration.EarliestBegin))
						{
							result.Add(new CalendarSignal(appointmentItem.Start, appointmentItem.End, appointmentItem.Subject, appointmentItem.Location, appointmentItem.AllDayEvent));
						}
					}
				}
				appointmentItem = items.GetNext();
				// Checked after fetching the next item, so cancellation ends the walk without
				// throwing, and GetOutlookData then returns null.
				if (cancellationToken.IsCancellationRequested)
				{
					Logger.Write(LogLevel.Performance, "OutlookCalendar.HandleFolder: Cancelling.");
					return;
				}
			}
			if (Logger.LogLevel == LogLevel.Performance)
			{
				stopwatch.Stop();
				// Logs the elapsed time, the number of items this folder added and the running
				// total.
				Logger.Write(LogLevel.Performance, "OutlookCalendar.HandleFolder: {0} ms, {1} ({2})", new object[]
				{
					stopwatch.ElapsedMilliseconds,
					result.Count - countBefore,
					result.Count
				});
			}
		}
	}
}
