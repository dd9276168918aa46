/*
 * Lists the 1.16 batches as delegates: first the global settings property batch, then the
 * timesheet index batch. Both are defined in the other part of this partial class.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_16
{
	using DaldaVia.Common;
	using DaldaVia.Data;
	using DaldaVia.Data.Database;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.Localization.Default;
	using DaldaVia.UI.Common.Version;
	using System.Windows;

	/// <summary>
	/// Minor changes for 1.16.
	/// </summary>
	public partial class Feature
	{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
		public static BatchDelegate[] CreateBatches()
		{
			// A new array is built on each call.
			return new BatchDelegate[] {
				GlobalSettingsShowAbsoluteWorkingTimeInCalendar,
				AddClientTimesheetUserDetailIndex,
			};
		}
#pragma warning restore CS1591
	}
}
