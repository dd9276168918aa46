using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class GridViewHelper
    {
        /// <summary>
        /// Toggles the detail area of a row. Opening one row collapses the details of every other
        /// row in the same grid, so at most one is open at a time.
        /// </summary>
        public static void ExpandRow(GridViewRow row)
        {
            if (row != null)
            {
                if (row.DetailsVisibility != Visibility.Visible)
                {
                    // Close other rows
                    row.GridViewDataControl.ChildrenOfType<GridViewRow>().ToList().ForEach(r => r.DetailsVisibility = Visibility.Collapsed);
                    row.DetailsVisibility = Visibility.Visible;
                    // Focus goes to the first tab-stop control in the row once its details are
                    // visible. If the row has none, focus is left where it was.
                    var editor = row.ChildrenOfType<System.Windows.Controls.Control>().Where(c => c.IsTabStop).FirstOrDefault();
                    if (editor != null)
                    {
                        editor.Focus();
                    }
                }
                else
                {
                    row.DetailsVisibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// True when the element is inside the data cells, or is the selection background rectangle
        /// found by its rendered name. Renaming that template part breaks the second check.
        /// </summary>
        public static bool IsElementOfGridViewRowHeader(UIElement element)
        {
            var background = element as Rectangle;
            return
                element.FindAncestor(typeof(DataCellsPresenter)) != null ||
                // we need to check the item in this way since it's almost impossible to get the background item for all cases, e.g. if the item is the first row of the data(very ugly since we check the name of the rendered item)
                (background != null && background.Name == "Background_Selected");
        }
    }
}
