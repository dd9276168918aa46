/*
 * Lists the single 1.17 batch, which adds list-size settings to the global settings entity; the
 * method is in the other part of this partial class.
 */
namespace DaldaVia.Programmability.DataModel.Version_1_17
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
	/// Minor changes for 1.17.
	/// </summary>
	public partial class Feature
	{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
		public static BatchDelegate[] CreateBatches()
		{
			return new BatchDelegate[] {
				GlobalSettingsNumberOfListItems,
			};
		}
#pragma warning restore CS1591
	}
}
