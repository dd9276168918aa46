/*
 * Grid that keeps at most one column and one row expanded while the others shrink to a fixed
 * collapsed size, and animates the change once the grid has been laid out. Initialize sets the
 * column and row counts and applies the current layout at once. Resize stores the new expanded
 * indices, then either animates from the current actual sizes or, before layout, applies the sizes
 * directly. When the storyboard completes, ResizeCells turns the pixel-pinned expanded definitions
 * back into star-sized ones. ExpandedColumn and ExpandedRow are the state that all three methods
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using DaldaVia.Windows.Controls.Animation;

namespace DaldaVia.Windows.Controls
{
    public class AnimationGrid : Grid
    {
        /// <summary>
        /// Null means no column is expanded, so every column becomes star-sized and they share the
        /// width.
        /// </summary>
        private int? expandedColumn;
        private int? expandedRow;

        public int? ExpandedColumn
        {
            get { return expandedColumn; }
            private set { expandedColumn = value; }
        }

        public int? ExpandedRow
        {
            get { return expandedRow; }
            private set { expandedRow = value; }
        }

        /// <summary>
        /// Pixel size for every non-expanded column and the minimum width of the star-sized ones.
        /// It is read on each resize.
        /// </summary>
        public double CollapsedWidth
        {
            get;
            set;
        }

        public double CollapsedHeight
        {
            get;
            set;
        }
        
        /// <summary>
        /// Children are cleared, surplus definitions are removed from the end and missing ones are
        /// appended, so definitions at lower indices are kept. If ExpandedColumn is at or beyond
        /// the new count, no column matches it and every column gets the collapsed pixel width;
        /// rows behave the same way.
        /// </summary>
        public void Initialize(int columns, int rows)
        {
            this.Children.Clear();
            while (ColumnDefinitions.Count > columns)
            {
                ColumnDefinitions.Remove(ColumnDefinitions.Last());
            }
            while (ColumnDefinitions.Count < columns)
            {
                ColumnDefinitions.Add(new ColumnDefinition());
            }

            while (RowDefinitions.Count > rows)
            {
                RowDefinitions.Remove(RowDefinitions.Last());
            }
            while (RowDefinitions.Count < rows)
            {
                RowDefinitions.Add(new RowDefinition());
            }

            ResizeCells(false);
        }

        /// <summary>
        /// Resizes the specified expanded column.
        /// </summary>
        /// <param name="expandedColumn">The expanded column.</param>
        /// <param name="expandedRow">The expanded row.</param>
        public void Resize(int? expandedColumn, int? expandedRow)
        {
            // The 100 ms span is used for the storyboard and for each column animation.
            TimeSpan span = new TimeSpan(0, 0, 0, 0, 100);

            Storyboard storyboard = new Storyboard();
            storyboard.Duration = new Duration(span);

            // Actual sizes are zero before the first layout pass, so there is nothing to animate
            // from; in that case the new state is applied immediately.
            if (this.ActualWidth > 0 && this.ActualHeight > 0)
            {
                // column ResizeCells
                if (ExpandedColumn != expandedColumn)
                {
                    // Only an axis whose expanded index changed is animated; null and a value
                    // compare as different.
                    int index = 0;

                    foreach (ColumnDefinition column in ColumnDefinitions)
                    {
                        // The current star or pixel width is pinned to its on-screen pixel value,
                        // so the animation starts from what is shown.
                        column.SetValue(AnimatableGridLength.ValueProperty, column.ActualWidth);
                        column.Width = new GridLength(column.ActualWidth, GridUnitType.Pixel);

                        DoubleAnimation animation = new DoubleAnimation();
                        Storyboard.SetTarget(animation, column);
                        Storyboard.SetTargetProperty(animation, new PropertyPath(AnimatableGridLength.ValueProperty));
                        animation.From = column.ActualWidth;
                        // Example: ActualWidth 600, 3 columns, CollapsedWidth 50. With nothing
                        // expanded each column gets max(200, 50) = 200. Expanding column 1 gives
                        // it max(600 - 2 * 50, 50) = 500 and the other two 50 each. If the
                        // collapsed columns alone exceed the width, the expanded column is held at
                        // CollapsedWidth.
                        if (!expandedColumn.HasValue)
                        {
                            animation.To = Math.Max(this.ActualWidth / ColumnDefinitions.Count, CollapsedWidth);
                        }
                        else if (index == expandedColumn.Value)
                        {
                            animation.To = Math.Max(this.ActualWidth - (ColumnDefinitions.Count - 1) * CollapsedWidth, CollapsedWidth);
                        }
                        else
                        {
                            animation.To = CollapsedWidth;
                        }
                        animation.AutoReverse = false;
                        animation.Duration = new Duration(span);
                        storyboard.Children.Add(animation);
                        index++;
                    }
                }

                // row ResizeCells
                if (ExpandedRow != expandedRow)
                {
                    int index = 0;

                    foreach (RowDefinition row in RowDefinitions)
                    {
                        row.Height = new GridLength(row.ActualHeight, GridUnitType.Pixel);

                        DoubleAnimation animation = new DoubleAnimation();
                        Storyboard.SetTarget(animation, row);
                        Storyboard.SetTargetProperty(animation, new PropertyPath(AnimatableGridLength.ValueProperty));
                        animation.From = row.ActualHeight;
                        if (!expandedRow.HasValue)
                        {
                            animation.To = Math.Max(this.ActualHeight / RowDefinitions.Count, CollapsedHeight);
                        }
                        else if (index == expandedRow.Value)
                        {
                            animation.To = Math.Max(this.ActualHeight - (RowDefinitions.Count - 1) * CollapsedHeight, CollapsedHeight);
                        }
                        else
                        {
                            animation.To = CollapsedHeight;
                        }
                        animation.AutoReverse = false;
                        // A zero duration makes each row jump straight to its target when the
                        // storyboard begins.
                        animation.Duration = new Duration(new TimeSpan(0));
                        storyboard.Children.Add(animation);
                        index++;
                    }
                }

                // Stored before Begin so that ResizeCells, called from Storyboard_Completed, sees
                // the new indices.
                ExpandedColumn = expandedColumn;
                ExpandedRow = expandedRow;

                storyboard.Completed += Storyboard_Completed;

                // start the storyboard
                storyboard.Begin();
            }
            else
            {
                ExpandedColumn = expandedColumn;
                ExpandedRow = expandedRow;
                ResizeCells(false);
            }
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            ResizeCells(true);
        }

        /// <summary>
        /// With replaceCells false, the expanded definition (or every definition when none is
        /// expanded) becomes star-sized in place, with the collapsed size as its minimum. With
        /// true, those definitions are replaced by new star-sized objects that the finished
        /// storyboard does not target. Non-expanded definitions always get the collapsed pixel size
        /// in place.
        /// </summary>
        private void ResizeCells(bool replaceCells)
        {
            // columns
            int index = 0;
            List<int> collapsedColumnIndices = new List<int>();

            foreach (ColumnDefinition column in ColumnDefinitions)
            {
                if (!ExpandedColumn.HasValue || ExpandedColumn.Value == index)
                {
                    if (replaceCells)
                    {
                        collapsedColumnIndices.Add(index);
                    }
                    else
                    {
                        column.Width = new GridLength(1, GridUnitType.Star);
                        column.MinWidth = CollapsedWidth;
                    }
                }
                else
                {
                    column.Width = new GridLength(CollapsedWidth, GridUnitType.Pixel);
                }
                index++;
            }

            // Indices are collected first so the collection is not changed during the loop above;
            // removing and inserting at the same index keeps the count and the order.
            foreach (int columnIndex in collapsedColumnIndices)
            {
                ColumnDefinitions.RemoveAt(columnIndex);
                ColumnDefinitions.Insert(columnIndex, new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star), MinWidth = CollapsedWidth });
            }

            // rows
            index = 0;
            List<int> collapsedRowIndices = new List<int>();

            foreach (RowDefinition row in RowDefinitions)
            {
                if (!ExpandedRow.HasValue || ExpandedRow.Value == index)
                {
                    if (replaceCells)
                    {
                        collapsedRowIndices.Add(index);
                    }
                    else
                    {
                        row.Height = new GridLength(1, GridUnitType.Star);
                        row.MinHeight = CollapsedHeight;
                    }
                }
                else
                {
                    row.Height = new GridLength(CollapsedHeight, GridUnitType.Pixel);
                }
                index++;
            }

            foreach (int rowIndex in collapsedRowIndices)
            {
                RowDefinitions.RemoveAt(rowIndex);
                RowDefinitions.Insert(rowIndex, new RowDefinition() { Height = new GridLength(1, GridUnitType.Star), MinHeight = CollapsedHeight });
            }
        }
    }
}
