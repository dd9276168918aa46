/*
 * Lookless control with a string Text property that binds two-way by default. Its look comes from
 * a default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    public class MultiLanguageTextBox : Control
    {
        public static readonly DependencyProperty TextProperty;

        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }
            set
            {
                SetValue(TextProperty, value);
            }
        }

        static MultiLanguageTextBox()
        {

            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MultiLanguageTextBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

            // Overriding the style key makes WPF look up a theme style for this type instead of
            // using the one for Control.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiLanguageTextBox),
            new FrameworkPropertyMetadata(typeof(MultiLanguageTextBox), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
                
        }

        public MultiLanguageTextBox()
        {
        }
    }
}
