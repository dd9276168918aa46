/*
 * Defines a control that holds a list of colors and an optional selected color; each new instance
 * fills its own list with the brush colors of the application resources Color1 through Color32,
 * and its default style is keyed to its own type.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DaldaVia.Windows.Controls
{
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty ColorsProperty;
        public static readonly DependencyProperty SelectedColorProperty;
        static ColorPicker()
        {
            ColorsProperty = DependencyProperty.Register(
                "Colors",
                typeof(ObservableCollection<Color>),
                typeof(ColorPicker),
                new PropertyMetadata(new ObservableCollection<Color>()));

            SelectedColorProperty = DependencyProperty.Register(
                "SelectedColor",
                typeof(Color?),
                typeof(ColorPicker),
                new PropertyMetadata());

            DefaultStyleKeyProperty
                .OverrideMetadata(
                    typeof(ColorPicker),
                    new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public ColorPicker()
        {
            // The registered default value is one collection shared by every instance, so each
            // instance assigns its own collection before adding to it.
            this.Colors = new ObservableCollection<Color>();
            for (int i = 1; i <= 32; i++)
            {
                // This needs Application.Current to be set; FindResource throws when a key is
                // missing, and the cast requires every resource to be a SolidColorBrush.
                this.Colors.Add(((SolidColorBrush)Application.Current.FindResource("Color" + i)).Color);
            }
        }

        public ObservableCollection<Color> Colors
        {
            get { return (ObservableCollection<Color>)this.GetValue(ColorsProperty); }
            set { this.SetValue(ColorsProperty, value); }
        }

        public Color? SelectedColor
        {
            get { return (Color?)this.GetValue(SelectedColorProperty); }
            set { this.SetValue(SelectedColorProperty, value); }
        }
    }
}
