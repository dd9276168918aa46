/*
 * Lets a plain double value set the size of a grid column or row: a double attached property whose
 * change callback writes the new value to a ColumnDefinition's Width or a RowDefinition's Height
 * as a pixel GridLength. The callback ignores objects of any other type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls.Animation
{
    public static class AnimatableGridLength
    {
        /// <summary>
        /// The callback fires only when the stored value actually changes. Setting 0 on an object
        /// that never had the property set therefore leaves its width or height untouched.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached("Value", typeof(double), typeof(AnimatableGridLength),
                new PropertyMetadata(OnValueChanged));

        public static void SetValue(DependencyObject o, double value)
        {
            o.SetValue(ValueProperty, value);
        }

        public static double GetValue(DependencyObject o)
        {
            return (double)o.GetValue(ValueProperty);
        }

        private static void OnValueChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            ColumnDefinition column = d as ColumnDefinition;
            if (column != null)
            {
                // A new value of 120 becomes Width = 120 pixels, replacing any star or auto sizing
                // the column had.
                column.Width = new GridLength((double)e.NewValue, GridUnitType.Pixel);
            }
            else
            {
                RowDefinition row = d as RowDefinition;
                if (row != null)
                {
                    row.Height = new GridLength((double)e.NewValue, GridUnitType.Pixel);
                }
            }
        }
    }
}
