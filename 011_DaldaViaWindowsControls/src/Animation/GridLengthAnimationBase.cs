/*
 * Adapts AnimationTimeline's object-typed GetCurrentValue to a strongly typed GridLength hook. It
 * checks and unboxes both default values, then hands them and the clock to the abstract core
 * method that derived animations implement.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace DaldaVia.Windows.Controls.Animation
{
    public abstract class GridLengthAnimationBase : AnimationTimeline
    {
        /// <summary>
        /// Declares that this timeline animates GridLength properties.
        /// </summary>
        public override Type TargetPropertyType
        {
            get { return typeof(GridLength); }
        }

        public override object GetCurrentValue(
            object defaultOriginValue, 
            object defaultDestinationValue, 
            AnimationClock animationClock)
        {
            // Both arguments are checked before casting. A null or non-GridLength value therefore
            // raises an ArgumentException naming the parameter instead of failing inside the cast.
            if (!(defaultOriginValue is GridLength))
            {
                throw new ArgumentException(
                    "Parameter must be of type GridLength.",
                    "defaultOriginValue");
            }

            if (!(defaultDestinationValue is GridLength))
            {
                throw new ArgumentException(
                    "Parameter must be of type GridLength.",
                    "defaultDestinationValue");
            }

            return this.GetCurrentValueCore(
                (GridLength)defaultOriginValue,
                (GridLength)defaultDestinationValue,
                animationClock);
        }

        protected abstract GridLength GetCurrentValueCore(
            GridLength defaultOriginValue, 
            GridLength defaultDestinationValue, 
            AnimationClock animationClock);
    }
}
