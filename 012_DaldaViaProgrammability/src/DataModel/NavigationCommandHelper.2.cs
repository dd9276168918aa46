/*
 * Builds a one-element XAML string that configures a list hyperlink with the given list name.
 */
namespace DaldaVia.Programmability.DataModel
{
    public static class NavigationCommandHelper
    {
        public static string CreateConfigurationForListHyperlink(string listName)
        {
            return $"<NamedListConfiguration ListName=\"{listName}\" xmlns=\"http://www.daldavia.com/2009/ui/controls\" />";
        }
    }
}
