// Stand-in for Telerik's theming: the application theme is only remembered (the stand-in controls use WPF's own look).
using System.Windows;

namespace Telerik.Windows.Controls
{
    public class Theme { }

    public class Windows8Theme : Theme { }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class Windows8Palette : Freezable
    {
        public static Windows8Palette Palette { get; } = new Windows8Palette();

        protected override Freezable CreateInstanceCore() => new Windows8Palette();
    }
}
