/*
 * Telerik tile view item with an extra Menu dependency property that holds a RadMenu, null by
 * default. Nothing in this class reads it.
 */
using System.Windows;
using Telerik.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public class TileViewItem : RadTileViewItem
    {
        public static readonly DependencyProperty MenuProperty =
            DependencyProperty.Register("Menu", typeof(RadMenu), typeof(TileViewItem), new PropertyMetadata(null));

        public TileViewItem()
        {
        }

        public RadMenu Menu
        {
            get { return (RadMenu)GetValue(MenuProperty); }
            set { SetValue(MenuProperty, value); }
        }
    }
}
