/*
 * Shows a nullable decimal as formatted text. Value and FormatPattern are the inputs, and a change
 * to either one recomputes the Text dependency property through PrintValue. A null Value always
 * gives empty text, and a null or empty pattern falls back to the decimal's default formatting.
 * TextAlignment is only stored; this code does not read it. The static constructor registers the
 * properties and points the default style key at this type.
 */
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.Windows.Controls
{
    public class NumericTextBlock : Control
    {
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty TextProperty;
        public static readonly DependencyProperty FormatPatternProperty;
        public static readonly DependencyProperty TextAlignmentProperty;

        static NumericTextBlock()
        {
            // No default value is given, so Value starts as null and Text keeps its empty default.
            ValueProperty = DependencyProperty.Register("Value", typeof(decimal?), typeof(NumericTextBlock), new PropertyMetadata(OnValueChanged));
            // Text is derived: a value set directly is overwritten on the next change to Value or
            // FormatPattern.
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(NumericTextBlock), new PropertyMetadata(string.Empty));
            FormatPatternProperty = DependencyProperty.Register("FormatPattern", typeof(string), typeof(NumericTextBlock), new PropertyMetadata(null, new PropertyChangedCallback(OnFormatPatternChanged)));
            TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(NumericTextBlock), new PropertyMetadata(TextAlignment.Left));

            // The theme style keyed by this type becomes the control's default look.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericTextBlock), new FrameworkPropertyMetadata(typeof(NumericTextBlock)));
        }

        public decimal? Value
        {
            get
            {
                return ((decimal?)GetValue(ValueProperty));
            }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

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

        public string FormatPattern
        {
            get
            {
                return (string)GetValue(FormatPatternProperty);
            }
            set
            {
                SetValue(FormatPatternProperty, value);
            }
        }

        public TextAlignment TextAlignment
        {
            get
            {
                return (TextAlignment)GetValue(TextAlignmentProperty);
            }
            set
            {
                SetValue(TextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Uses the current culture: with pattern "0.00", 3.14159 prints as 3.14 with that
        /// culture's decimal separator; a null value gives an empty string.
        /// </summary>
        public static string PrintValue(string formatPattern, decimal? value)
        {
            if (value.HasValue)
            {
                if (!string.IsNullOrEmpty(formatPattern))
                {
                    return value.Value.ToString(formatPattern);
                }
                else
                {
                    return value.Value.ToString();
                }
            }

            return string.Empty;
        }

        protected static void OnValueChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var textBlock = source as NumericTextBlock;
            if (textBlock != null)
            {
                var value = (decimal?)eventArgs.NewValue;
                if (value.HasValue)
                {
                    // Reads the pattern currently set, so the pattern and value can be assigned in
                    // either order.
                    textBlock.Text = PrintValue(textBlock.FormatPattern, value.Value);
                }
                else
                {
                    textBlock.Text = string.Empty;
                }
            }
        }

        protected static void OnFormatPatternChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var textBlock = source as NumericTextBlock;
            if (textBlock != null)
            {
                // Reformats the number already held, so changing only the pattern updates the
                // text.
                if (textBlock.Value.HasValue)
                {
                    textBlock.Text = PrintValue(textBlock.FormatPattern, textBlock.Value.Value);
                }
                else
                {
                    textBlock.Text = string.Empty;
                }
            }
        }
    }
}
