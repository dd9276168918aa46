/*
 * Passes a DefaultLocalizer to the English and then the German entity writers, which fill it in
 * place.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Common.DataModel.Localization
{
	public static class Entities
	{
		private delegate void SetLocalizationDelegate(EntityLocalizer entityLocalizer);

		public static void SetLocalizations(DefaultLocalizer localizer)
		{
			Entities_en.SetLocalizations(localizer);
			Entities_de.SetLocalizations(localizer);
		}
	}
}
