/*
 * WPF GridSplitter subclass that adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public class GridSplitter : System.Windows.Controls.GridSplitter
    {
        public GridSplitter()
        {
        }
    }
}
