/*
 * Finds a style's key by scanning a resource dictionary.
 */
namespace DaldaVia.UI.Common
{
    using System.Windows;

    public static class StyleExtensions
    {
        public static string GetKey(this System.Windows.Style style, ResourceDictionary resources)
        {
            foreach (var key in resources.Keys)
            {
                // Matches the same instance by reference, returning the first such key.
                if (resources[key] == style)
                {
                    return key.ToString();
                }
            }

            return null;
        }
    }
}
