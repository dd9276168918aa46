/*
 * Supplies large and small icon images by key and lists the keys it offers.
 */
using System.Windows.Media;

namespace DaldaVia.UI.Shell.IconProvider
{
    public interface IModuleIconProvider
    {
        string[] AvailableIconKeys { get; }
        ImageSource GetLargeIcon(string name);
        ImageSource GetSmallIcon(string name);
    }
}
