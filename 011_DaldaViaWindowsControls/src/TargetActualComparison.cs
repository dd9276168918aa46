/*
 * Turns three numbers, Target, Actual and Milestone, into widths across the control's rendered
 * width, each in proportion to the largest of the three, and also derives a width for the text
 * area. UpdateWidth does all of this work. It runs whenever any of the three values changes and
 * whenever the control's size changes, so the widths follow both the data and the layout. The
 * other properties are plain stored values with no logic in this class.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;



namespace DaldaVia.Windows.Controls
{
    public class TargetActualComparison : System.Windows.Controls.Control
    {
        #region Properties

        /// <summary>
        /// Target, Actual and Milestone share one scale, so changing any of them can change all
        /// three display widths.
        /// </summary>
        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register(
            "Target",
            typeof(double),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                0.0,
                new PropertyChangedCallback(OnTargetChanged)));

        public double Target
        {
            get { return (double)GetValue(TargetProperty); }
            set { SetValue(TargetProperty, value); }
        }

        /// <summary>
        /// An output of UpdateWidth in device-independent units. Like the other display widths, it
        /// is overwritten on every recomputation, so values set from outside do not last.
        /// </summary>
        public static readonly DependencyProperty TargetDisplayWidthProperty =
            DependencyProperty.Register(
            "TargetDisplayWidth",
            typeof(double),
            typeof(TargetActualComparison),
            new PropertyMetadata(0.0));

        public double TargetDisplayWidth
        {
            get { return (double)GetValue(TargetDisplayWidthProperty); }
            set { SetValue(TargetDisplayWidthProperty, value); }
        }

        public static readonly DependencyProperty TextDisplayWidthProperty =
            DependencyProperty.Register(
            "TextDisplayWidth",
            typeof(double),
            typeof(TargetActualComparison),
            new PropertyMetadata(0.0));

        public double TextDisplayWidth
        {
            get { return (double)GetValue(TextDisplayWidthProperty); }
            set { SetValue(TextDisplayWidthProperty, value); }
        }

        public static readonly DependencyProperty ActualProperty =
            DependencyProperty.Register(
            "Actual",
            typeof(double),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                0.0,
                new PropertyChangedCallback(OnActualChanged)));

        /// <summary>
        /// Actual has no cap. An actual above the target becomes the maximum, so its width fills
        /// the control and the target's width shrinks to its share.
        /// </summary>
        public double Actual
        {
            get { return (double)GetValue(ActualProperty); }
            set { SetValue(ActualProperty, value); }
        }

        public static readonly DependencyProperty ActualDisplayWidthProperty =
            DependencyProperty.Register(
            "ActualDisplayWidth",
            typeof(double),
            typeof(TargetActualComparison),
            new PropertyMetadata(0.0));

        public double ActualDisplayWidth
        {
            get { return (double)GetValue(ActualDisplayWidthProperty); }
            set { SetValue(ActualDisplayWidthProperty, value); }
        }

        public static readonly DependencyProperty MilestoneProperty =
            DependencyProperty.Register(
            "Milestone",
            typeof(double),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                0.0,
                new PropertyChangedCallback(OnMilestoneChanged)));

        /// <summary>
        /// Milestone counts toward the maximum like the other two, so a milestone beyond both
        /// target and actual takes the full width.
        /// </summary>
        public double Milestone
        {
            get { return (double)GetValue(MilestoneProperty); }
            set { SetValue(MilestoneProperty, value); }
        }

        public static readonly DependencyProperty MilestoneDisplayWidthProperty =
            DependencyProperty.Register(
            "MilestoneDisplayWidth",
            typeof(double),
            typeof(TargetActualComparison),
            new PropertyMetadata(0.0));

        public double MilestoneDisplayWidth
        {
            get { return (double)GetValue(MilestoneDisplayWidthProperty); }
            set { SetValue(MilestoneDisplayWidthProperty, value); }
        }

        public static readonly DependencyProperty LeftTextProperty =
            DependencyProperty.Register(
            "LeftText",
            typeof(string),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                string.Empty));

        public string LeftText
        {
            get { return (string)GetValue(LeftTextProperty); }
            set { SetValue(LeftTextProperty, value); }
        }

        public static readonly DependencyProperty RightTextProperty =
            DependencyProperty.Register(
            "RightText",
            typeof(string),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                string.Empty));

        public string RightText
        {
            get { return (string)GetValue(RightTextProperty); }
            set { SetValue(RightTextProperty, value); }
        }

        public static readonly DependencyProperty ActualBrushProperty =
            DependencyProperty.Register(
            "ActualBrush",
            typeof(Brush),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                null));

        public Brush ActualBrush
        {
            get { return (Brush)GetValue(ActualBrushProperty); }
            set { SetValue(ActualBrushProperty, value); }
        }

        public static readonly DependencyProperty ActualOverTargetBrushProperty =
            DependencyProperty.Register(
            "ActualOverTargetBrush",
            typeof(Brush),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                null));

        public Brush ActualOverTargetBrush
        {
            get { return (Brush)GetValue(ActualOverTargetBrushProperty); }
            set { SetValue(ActualOverTargetBrushProperty, value); }
        }

        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register(
            "TextStyle",
            typeof(Style),
            typeof(TargetActualComparison),
            new PropertyMetadata(
                null));

        public Style TextStyle
        {
            get { return (Style)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        public static readonly DependencyProperty HideBarsProperty =
            DependencyProperty.Register(
            "HideBars",
            typeof(bool),
            typeof(TargetActualComparison),
            new PropertyMetadata(false));

        public bool HideBars
        {
            get { return (bool)GetValue(HideBarsProperty); }
            set { SetValue(HideBarsProperty, value); }
        }

        #endregion Properties

        #region Construction

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up the default style keyed by this type, and
        /// that style supplies the control's template.
        /// </summary>
        static TargetActualComparison()
        {
            // Override the metadata of the DefaultStyleKey property.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TargetActualComparison), new FrameworkPropertyMetadata(typeof(TargetActualComparison)));
        }

        public TargetActualComparison()
        {
            // ActualWidth is 0 until the first layout pass, so widths computed from value changes
            // before then come out zero, or 1.0 for zero values. They only become proportional
            // once this handler sees a real size.
            this.SizeChanged += new SizeChangedEventHandler(TargetActualComparison_SizeChanged);
        }

        #endregion Construction

        #region Events

        /// <summary>
        /// Each value callback simply re-runs the shared computation and does not look at the old
        /// or new value.
        /// </summary>
        private static void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TargetActualComparison)d).UpdateWidth();
        }

        private static void OnActualChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TargetActualComparison)d).UpdateWidth();
        }

        private static void OnMilestoneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TargetActualComparison)d).UpdateWidth();
        }

        private void TargetActualComparison_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs on every size change, including the first layout, so the widths scale with the
            // control.
            UpdateWidth();
        }

        private void UpdateWidth()
        {
            // The largest value sets the full width. For example, ActualWidth 200 with Target 50,
            // Actual 80 and Milestone 40 gives max 80, a scale of 2.5, and widths of 125, 200 and
            // 100.
            double max = Math.Max(Math.Max(this.Actual, this.Target), this.Milestone);

            // If all three are zero, the divisions below would divide by zero, so max becomes
            // 0.001 instead.
            if (max == 0.0)
            {
                max = 0.001;
            }

            if (max != 0.0)
            {
                // A zero milestone gets a fixed width of 1.0 instead of a scaled width of zero.
                if (this.Milestone != 0.0)
                {
                    this.MilestoneDisplayWidth = this.ActualWidth / max * Milestone;
                }
                else
                {
                    this.MilestoneDisplayWidth = 1.0;
                }

                // Actual follows the same rule: zero gives width 1.0, and any other value gets its
                // share of ActualWidth.
                if (this.Actual != 0.0)
                {
                    this.ActualDisplayWidth = this.ActualWidth / max * this.Actual;
                }
                else
                {
                    this.ActualDisplayWidth = 1.0;
                }

                // A zero target is scaled as if it were 0.001. With max 80 and a width of 200,
                // that is 0.0025. When everything is zero, max is also 0.001, so the target spans
                // the whole ActualWidth.
                if (this.Target != 0.0)
                {
                    this.TargetDisplayWidth = this.ActualWidth / max * this.Target;
                }
                else
                {
                    this.TargetDisplayWidth = this.ActualWidth / max * 0.001;
                }
                
                // The text area matches the target's width when there is a target and otherwise
                // takes the full width. That gives 125 in the example above, or 200 with no
                // target.
                if (this.Target != 0.0)
                {
                    this.TextDisplayWidth = this.ActualWidth / max * this.Target;
                }
                else
                {
                    this.TextDisplayWidth = this.ActualWidth;
                }
            }
        }

        #endregion Events
    }
}
