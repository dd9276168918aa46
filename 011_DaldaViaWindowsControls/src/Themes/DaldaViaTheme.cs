/*
 * Resource dictionary type with no content or logic of its own.
 */
using System.Windows;

namespace DaldaVia.Windows.Controls.Themes
{
    public class DaldaViaTheme : ResourceDictionary
    {
        public DaldaViaTheme()
        {
        }
    }
}
