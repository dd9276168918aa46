/*
 * Lays children out in equal-width columns picked by each child's Grid.Column. Children of one
 * column either stack from top to bottom or all overlap at the full height. Measure and arrange
 * both take the column count from the highest Grid.Column among the children plus one, and an
 * empty panel counts as one column.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Lays its items out in the columns their Grid.Column names, at equal widths. With AllowOverlapping the items
    /// of a column take its whole height over each other; without, they are stacked one below the other.
    /// </summary>
    public class CombineLockingItemsPanel : Panel
    {
        public static readonly DependencyProperty AllowOverlappingProperty =
            DependencyProperty.Register("AllowOverlapping", typeof(bool), typeof(CombineLockingItemsPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure));

        public bool AllowOverlapping
        {
            get { return (bool)this.GetValue(AllowOverlappingProperty); }
            set { this.SetValue(AllowOverlappingProperty, value); }
        }

        /// <summary>
        /// Recomputed on every read. Children in columns 0 and 2 give 3 columns, and column 1 stays
        /// empty. It must exceed every child's column, or the heights and tops arrays would be
        /// indexed out of range.
        /// </summary>
        private int ColumnCount
        {
            get { return this.InternalChildren.Count == 0 ? 1 : this.InternalChildren.Cast<UIElement>().Max(c => Grid.GetColumn(c)) + 1; }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // With unbounded width, each child is measured without a width limit.
            var columnWidth = double.IsInfinity(availableSize.Width) ? availableSize.Width : availableSize.Width / this.ColumnCount;
            var heights = new double[this.ColumnCount];
            double width = 0;
            foreach (UIElement child in this.InternalChildren)
            {
                child.Measure(new Size(columnWidth, availableSize.Height));
                var column = Grid.GetColumn(child);
                // For two children 20 and 30 high in the same column, overlapping gives 30 and
                // stacking gives 50.
                heights[column] = this.AllowOverlapping ? Math.Max(heights[column], child.DesiredSize.Height) : heights[column] + child.DesiredSize.Height;
                width = Math.Max(width, child.DesiredSize.Width);
            }

            // The desired width gives every column the widest child's width: a widest child of 80
            // in 3 columns asks for 240.
            return new Size(width * this.ColumnCount, heights.Max());
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            var columnWidth = finalSize.Width / this.ColumnCount;
            var tops = new double[this.ColumnCount];
            foreach (UIElement child in this.InternalChildren)
            {
                var column = Grid.GetColumn(child);
                // Overlapping children all start at top 0 with the full height. Stacked children
                // get their desired height, placed below the ones before them in the same column.
                var height = this.AllowOverlapping ? finalSize.Height : child.DesiredSize.Height;
                child.Arrange(new Rect(column * columnWidth, tops[column], columnWidth, height));
                if (!this.AllowOverlapping)
                {
                    tops[column] += height;
                }
            }

            return finalSize;
        }
    }
}
