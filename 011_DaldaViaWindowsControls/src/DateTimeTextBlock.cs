/*
 * Shows a nullable date and time as text by keeping FormattedDateTime, a string for display, in
 * step with DateTime and DateTimeFormatPattern. Each of the two change callbacks rebuilds the
 * string from both inputs, so it stays current whichever one changes, and a null DateTime always
 * yields an empty string.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Represents a DateTimeTextBlock that adds DateTime formatting to the common TextBlock control functionality.
    /// </summary>
    public class DateTimeTextBlock : Control
    {
        /// <summary>
        /// Identifies the DateTime dependency property.
        /// </summary>
        public static readonly DependencyProperty DateTimeProperty =
            DependencyProperty.Register("DateTime", typeof(DateTime?), typeof(DateTimeTextBlock),
            new PropertyMetadata(null, new PropertyChangedCallback(OnDateTimeChanged)));
        
        /// <summary>
        /// Identifies the DateTimeFormatPattern dependency property.
        /// </summary>
        public static readonly DependencyProperty DateTimeFormatPatternProperty =
            DependencyProperty.Register("DateTimeFormatPattern", typeof(string), typeof(DateTimeTextBlock), 
            new PropertyMetadata("g", new PropertyChangedCallback(OnDateTimeFormatPatternChanged)));

        /// <summary>
        /// Identifies the FormattedDateTime dependency property.
        /// </summary>
        public static readonly DependencyProperty FormattedDateTimeProperty =
            DependencyProperty.Register("FormattedDateTime", typeof(string), typeof(DateTimeTextBlock),
            new PropertyMetadata(string.Empty));
  
        /// <summary>
        /// Initializes the <see cref="DateTimeTextBlock"/> class.
        /// </summary>
        static DateTimeTextBlock()
        {
            // Points WPF at the default style keyed by this type, which supplies the visual
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(DateTimeTextBlock),
                new FrameworkPropertyMetadata(typeof(DateTimeTextBlock)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeTextBlock"/> class.
        /// </summary>
        public DateTimeTextBlock()
        {
        }

        /// <summary>
        /// Gets or sets the date time.
        /// </summary>
        /// <value>The date time.</value>
        public DateTime? DateTime
        {
            get { return (DateTime?)this.GetValue(DateTimeProperty); }
            set { this.SetValue(DateTimeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the date time format pattern.
        /// </summary>
        /// <value>The date time format pattern.</value>
        public string DateTimeFormatPattern
        {
            get { return (string)this.GetValue(DateTimeFormatPatternProperty); }
            set { this.SetValue(DateTimeFormatPatternProperty, value); }
        }

        /// <summary>
        /// Gets or sets the formatted date time.
        /// </summary>
        /// <value>The formatted date time.</value>
        public string FormattedDateTime
        {
            get { return (string)this.GetValue(FormattedDateTimeProperty); }
            set { this.SetValue(FormattedDateTimeProperty, value); }
        }

        /// <summary>
        /// Called when [date time changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeTextBlock dtr = (DateTimeTextBlock)d;
            // Null becomes an empty string rather than null, so anything bound to
            // FormattedDateTime never receives null from this callback.
            if (e.NewValue == null)
            {
                dtr.FormattedDateTime = string.Empty;
            }
            else
            {
                // Formats with the current culture. With the default pattern "g", the result is
                // the culture's short date followed by its short time, and a null pattern falls
                // back to the general "G" format. A pattern that .NET cannot parse makes ToString
                // throw a FormatException here.
                dtr.FormattedDateTime = ((DateTime)e.NewValue).ToString(dtr.DateTimeFormatPattern);
            }
        }

        /// <summary>
        /// Called when [date time format pattern changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void OnDateTimeFormatPatternChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeTextBlock dtr = (DateTimeTextBlock)d;
            if (dtr.DateTime.HasValue)
                dtr.FormattedDateTime = dtr.DateTime.Value.ToString((string)e.NewValue);
            else
                dtr.FormattedDateTime = string.Empty;

        }
    }
}
