/*
 * Animates a GridLength linearly from From toward To, or by the amount By, using the animation
 * clock's progress. The result is always in pixel units. The base class checks the value types and
 * then calls the core method here. The default origin and destination values are ignored, so the
 * start always comes from From.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DaldaVia.Windows.Controls.Animation
{
    public class GridLengthAnimation : GridLengthAnimationBase
    {
        /// <summary>
        /// These are nullable so that an unset value can be told apart from zero.
        /// </summary>
        public static readonly DependencyProperty ByProperty =
            DependencyProperty.Register("By", typeof(double?),
                typeof(GridLengthAnimation));

        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(double?),
                typeof(GridLengthAnimation));

        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(double?),
                typeof(GridLengthAnimation));

        public double? By
        {
            get { return (double?)GetValue(ByProperty); }
            set { SetValue(ByProperty, value); }
        }

        public double? From
        {
            get { return (double?)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public double? To
        {
            get { return (double?)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        protected override GridLength GetCurrentValueCore(
            GridLength defaultOriginValue, 
            GridLength defaultDestinationValue, 
            AnimationClock animationClock)
        {
            // From is required because defaultOriginValue is never used as a fallback start.
            if (!From.HasValue)
            {
                throw new Exception("From must be specified.");
            }

            double difference;
            // To takes precedence when both To and By are set. A negative By shrinks the length.
            if (To.HasValue)
            {
                difference = To.Value - From.Value;
            }
            else if (By.HasValue)
            {
                difference = By.Value;
            }
            else
            {
                throw new Exception("Either To or By must be specified.");
            }

            // From 100, To 250 and progress 0.4 give 100 + 150 × 0.4 = 160 pixels. If the clock
            // reports no progress, CurrentProgress.Value throws InvalidOperationException.
            return new GridLength(
                From.Value + (difference * animationClock.CurrentProgress.Value));
        }

        /// <summary>
        /// Freezable copies, such as clones, are built from this new instance.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new GridLengthAnimation();
        }
    }
}
