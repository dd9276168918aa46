/*
 * Writes the German and English friendly names of the APP_CancelImportAction action into a
 * DefaultLocalizer, changing it in place. Actions.SetLocalizations runs the German writer and then
 * the English one. Each writer sets only its own language key, so the two do not overwrite each
 * other.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel.Localization
{
	public static class Actions
	{
		public static void SetLocalizations(DefaultLocalizer localizer)
		{
			Actions_de.SetActionLocalizations(localizer);
			Actions_en.SetActionLocalizations(localizer);
		}
	}
}
namespace DaldaVia.UI.Common.DataModel.Localization
{
	public static class Actions_de
	{
		/// <summary>
		/// Language key used to index FriendlyName; the English class uses "en".
		/// </summary>
		private static readonly String Lang = "de";

		public static void SetActionLocalizations(DefaultLocalizer target)
		{
			target.Actions[@"APP_CancelImportAction"].FriendlyName[Lang] = "Import Abbrechen";
		}
	}
}
namespace DaldaVia.UI.Common.DataModel.Localization
{
	public static class Actions_en
	{
		private static readonly String Lang = "en";

		public static void SetActionLocalizations(DefaultLocalizer target)
		{
			target.Actions[@"APP_CancelImportAction"].FriendlyName[Lang] = "Cancel Import";
		}
	}
}
