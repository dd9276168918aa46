/*
 * Offers a fixed palette of 32 colours read from application resources, with the chosen colour
 * exposed as a nullable SelectedColor that stays null until set. Nothing in the class links the
 * two; a template or binding has to set SelectedColor from Colors.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaVia.Windows.Controls
{
    public class ColorPicker : Control
    {
        /// <summary>
        /// The constructor replaces this default with a collection of its own for each picker.
        /// </summary>
        public static readonly DependencyProperty ColorsProperty = DependencyProperty.Register("Colors", typeof(ObservableCollection<Color>), typeof(ColorPicker), new PropertyMetadata(new ObservableCollection<Color>()));
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker), new PropertyMetadata(null));

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public ColorPicker()
        {
            Colors = new ObservableCollection<Color>();
            for (int i = 1; i <= 32; i++)
            {
                // Reads the resources Color1 through Color32 in order; each must exist and be a
                // SolidColorBrush, or FindResource or the cast throws and the picker cannot be
                // created.
                Colors.Add(((SolidColorBrush)Application.Current.FindResource("Color" + (i))).Color);
            }
        }

        public ObservableCollection<Color> Colors
        {
            get
            {
                return (ObservableCollection<Color>)GetValue(ColorsProperty);
            }
            set
            {
                SetValue(ColorsProperty, value);
            }
        }

        public Color? SelectedColor
        {
            get
            {
                return (Color?)GetValue(SelectedColorProperty);
            }
            set
            {
                SetValue(SelectedColorProperty, value);
            }
        }
    }
}
