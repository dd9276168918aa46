/*
 * Lists the single 1.20 batch, which adds report settings to the global settings entity; the
 * method is in the other part of this partial class.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_20
{
	using DaldaVia.Common;
	using DaldaVia.Data;
	using DaldaVia.Data.Database;
	using DaldaVia.Data.DataModel;
	using DaldaVia.Data.Install;
	using DaldaVia.Data.Localization.Default;
	using DaldaVia.UI.Common.Version;

	/// <summary>
	/// Minor changes for 1.20.
	/// </summary>
	public partial class Feature
	{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
		public static BatchDelegate[] CreateBatches()
		{
			return new BatchDelegate[] {
				AddReportingSettingsToGlobalSettings,
			};
		}
#pragma warning restore CS1591
	}
}
