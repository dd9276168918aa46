/*
 * Sizes a bar's filled part as a fraction of the control's own width. HistogramBarWidth is
 * recomputed both when Percentage changes and when the control is resized, so the two stay in
 * step.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Composition;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    public class HistogramBar : SignalDetailItem
    {
        public static readonly DependencyProperty PercentageProperty;
        public static readonly DependencyProperty HistogramBarWidthProperty;

        static HistogramBar()
        {
            // Percentage is a fraction, not a percent: 0.25 on a 200-pixel-wide bar gives a width
            // of 50.
            PercentageProperty = DependencyProperty.Register("Percentage", typeof(double), typeof(HistogramBar), new PropertyMetadata(OnPercentageChanged));
            HistogramBarWidthProperty = DependencyProperty.Register("HistogramBarWidth", typeof(double), typeof(HistogramBar), new PropertyMetadata(0d));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HistogramBar), new FrameworkPropertyMetadata(typeof(HistogramBar)));
        }

        public HistogramBar()
        {
            SizeChanged += ControlSizeChanged;
        }

        public double Percentage
        {
            get { return (double)GetValue(PercentageProperty); }
            set { SetValue(PercentageProperty, value); }
        }

        public double HistogramBarWidth
        {
            get { return (double)GetValue(HistogramBarWidthProperty); }
            set { SetValue(HistogramBarWidthProperty, value); }
        }

        private static void OnPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HistogramBar control = (HistogramBar)d;
            // Math.Max keeps the bar at least one pixel wide, even for a zero Percentage or before
            // layout while ActualWidth is still 0.
            control.HistogramBarWidth = Math.Max(control.ActualWidth * control.Percentage, 1);
        }

        private void ControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This uses the width from the event args, which is the size being applied.
            HistogramBarWidth = Math.Max(e.NewSize.Width * Percentage, 1);
        }
    }
}
