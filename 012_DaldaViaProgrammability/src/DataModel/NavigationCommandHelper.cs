/*
 * Builds the XML configuration string that makes a hyperlink navigate to a named list.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Programmability.DataModel
{
    /// <summary>
    /// Internal helper class for navigation target configuration creation.
    /// </summary>
    public static class NavigationCommandHelper
    {
        /// <summary>
        /// Creates navigation target configuration for a list.
        /// </summary>
        public static string CreateConfigurationForListHyperlink(string listName)
        {
            // listName is inserted as-is into the ListName attribute under a fixed namespace. For
            // "Projects", the result is <NamedListConfiguration ListName="Projects" ... />.
            return string.Format("<NamedListConfiguration ListName=\"{0}\" xmlns=\"http://www.daldavia.com/2009/ui/controls\" />", listName);
        }
    }
}
