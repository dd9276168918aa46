/*
 * Registers named-set texts by calling the German setup and then the English setup on the same
 * localizer.
 */
namespace DaldaVia.Programmability.DataModel.Localization {
  using DaldaVia.Data.Localization.Default;

  public static class NamedSetDefinitions {
    public static void SetLocalizations(DefaultLocalizer localizer) {
      NamedSetDefinitions_de.SetLocalizations(localizer);
      NamedSetDefinitions_en.SetLocalizations(localizer);
    }
  }
}
