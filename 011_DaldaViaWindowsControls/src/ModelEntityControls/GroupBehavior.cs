using System.Linq;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// Group rows of a list show the same totals as its footer.
    /// </summary>
    public static class GroupBehavior
    {
        /// <summary>
        /// Gives the group descriptor of a new grouping (the grid's own one, else the one of the event)
        /// the aggregate functions of the grid's columns it does not have yet.
        /// </summary>
        public static void UpdateGroupFooters(GridViewDataControl grid, IGroupDescriptor gridGroupDescriptor, IGroupDescriptor groupedDescriptor)
        {
            var descriptor = (gridGroupDescriptor ?? groupedDescriptor) as NamedListGroupDescriptor;
            if (descriptor == null)
            {
                return;
            }

            foreach (var function in grid.Columns.SelectMany(c => c.AggregateFunctions).Where(f => !descriptor.AggregateFunctions.Contains(f)).ToList())
            {
                descriptor.AggregateFunctions.Add(function);
            }
        }
    }
}
