/*
 * Keeps FormattedDateTime equal to the nullable DateTime rendered with DateTimeFormatPattern, or
 * empty when there is no value. A change to either input runs a callback that recomputes the text
 * from both, so the order in which they are set does not matter. The defaults agree without any
 * callback running: a null value starts with empty text.
 */
using System;

using System.Windows;
using System.Windows.Controls;


namespace DaldaVia.Windows.Controls
{
    public class DateTimeTextBlock : System.Windows.Controls.Control
    {
        #region Properties

        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register(
            "DateTime",
            typeof(DateTime?),
            typeof(DateTimeTextBlock),
            new PropertyMetadata(
                null,
                new PropertyChangedCallback(OnDateTimeChanged)));

        public DateTime? DateTime
        {
            get { return (DateTime?)GetValue(DateTimeProperty); }
            set { SetValue(DateTimeProperty, value); }
        }

        /// <summary>
        /// The default "g" is the standard general short date and short time pattern.
        /// DateTime.ToString applies it in the current culture, and a null pattern falls back to
        /// "G".
        /// </summary>
        public static readonly DependencyProperty DateTimeFormatPatternProperty =
            DependencyProperty.Register(
             "DateTimeFormatPattern",
             typeof(string),
             typeof(DateTimeTextBlock),
             new PropertyMetadata(
             "g",
                new PropertyChangedCallback(OnDateTimeFormatPatternChanged)));

        public string DateTimeFormatPattern
        {
            get { return (string)GetValue(DateTimeFormatPatternProperty); }
            set { SetValue(DateTimeFormatPatternProperty, value); }
        }

        /// <summary>
        /// No callback is registered here, so a value set directly only lasts until DateTime or the
        /// pattern next changes.
        /// </summary>
        public static readonly DependencyProperty FormattedDateTimeProperty =
            DependencyProperty.Register(
            "FormattedDateTime",
            typeof(string),
            typeof(DateTimeTextBlock),
            new PropertyMetadata(
            string.Empty));

        public string FormattedDateTime
        {
            get { return (string)GetValue(FormattedDateTimeProperty); }
            set { SetValue(FormattedDateTimeProperty, value); }
        }
        
        #endregion Properties

        #region Construction

        static DateTimeTextBlock()
        {
            // Override the metadata of the DefaultStyleKey property.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimeTextBlock), new FrameworkPropertyMetadata(typeof(DateTimeTextBlock)));
        }

        public DateTimeTextBlock()
        {
        }

        #endregion Construction

        #region Events

        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeTextBlock durationSelector = (DateTimeTextBlock)d;
            if (e.NewValue == null)
            {
                durationSelector.FormattedDateTime = string.Empty;
            }
            else
            {
                // If DateTime.ToString cannot parse the pattern, it throws FormatException, which
                // surfaces from the DateTime setter that triggered this callback.
                durationSelector.FormattedDateTime = ((DateTime)e.NewValue).ToString(durationSelector.DateTimeFormatPattern);
            }
        }

        private static void OnDateTimeFormatPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeTextBlock durationSelector = (DateTimeTextBlock)d;
            if (durationSelector.DateTime.HasValue)
            {
                // Reads the pattern from e.NewValue, the value just set. For example, "yyyy" with
                // a set DateTime gives its four-digit year.
                durationSelector.FormattedDateTime = durationSelector.DateTime.Value.ToString((string)e.NewValue);
            }
            else
            {
                durationSelector.FormattedDateTime = string.Empty;
            }
        }

        #endregion Events
    }
}
