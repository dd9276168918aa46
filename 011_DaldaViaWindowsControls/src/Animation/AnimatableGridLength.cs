/*
 * Animates the size of grid rows and columns in two ways. AnimatableGridLength is an attached
 * double property whose change handler writes each new value as a pixel Width on a
 * ColumnDefinition or a pixel Height on a RowDefinition, so an ordinary DoubleAnimation can drive
 * it. GridLengthAnimation produces GridLength values itself: the base class checks the types of
 * the origin and destination values, then the subclass interpolates from From.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DaldaVia.Windows.Controls.Animation
{
	public static class AnimatableGridLength
	{
		/// <summary>
		/// No default is given, so the value starts at 0.0. Only a change runs OnValueChanged, so
		/// setting 0 on a fresh object leaves the grid untouched.
		/// </summary>
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.RegisterAttached(
				"Value",                          // property name
				typeof(double),                   // property type
				typeof(AnimatableGridLength),     // owner type
				new PropertyMetadata(OnValueChanged));

		public static void SetValue(DependencyObject o, double value)
		{
			o.SetValue(ValueProperty, value);
		}

		public static double GetValue(DependencyObject o)
		{
			return (double)o.GetValue(ValueProperty);
		}

		/// <summary>
		/// Objects other than a ColumnDefinition or RowDefinition are ignored. An Auto or star size
		/// is replaced by fixed pixels on the first change.
		/// </summary>
		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ColumnDefinition column)
				column.Width = new GridLength((double)e.NewValue, GridUnitType.Pixel);
			else if (d is RowDefinition row) 
				row.Height = new GridLength((double)e.NewValue, GridUnitType.Pixel);
		}
	}

	/// <summary>
	/// An animation class that can animate the GridLength property of a ColumnDefinition
	/// or RowDefinition.
	/// </summary>
	public class GridLengthAnimation : GridLengthAnimationBase
	{
		public static readonly DependencyProperty ByProperty =
			DependencyProperty.Register(
				"By",
				typeof(double?),
				typeof(GridLengthAnimation));

		public static readonly DependencyProperty FromProperty =
			DependencyProperty.Register(
				"From",
				typeof(double?),
				typeof(GridLengthAnimation));

		public static readonly DependencyProperty ToProperty =
			DependencyProperty.Register(
				"To",
				typeof(double?),
				typeof(GridLengthAnimation));

		/// <summary>
		/// BY Value of Animation
		/// </summary>
		public double? By
		{
			get { return (double?)GetValue(ByProperty); }
			set { SetValue(ByProperty, value); }
		}

		/// <summary>
		/// From Value of Animation
		/// </summary>
		public double? From
		{
			get { return (double?)GetValue(FromProperty); }
			set { SetValue(FromProperty, value); }
		}

		/// <summary>
		/// To Value of Animation
		/// </summary>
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
			// From has no fallback because the origin value passed in is never used, so a missing
			// From throws on every tick.
			if (!From.HasValue)
			{
				throw new Exception("From must be specified.");
			}

			double delta;

			// To takes precedence, and By is read only when To is absent.
			if (To.HasValue)
			{
				delta = To.Value - From.Value;
			}
			else if (By.HasValue)
			{
				delta = By.Value;
			}
			else
			{
				throw new Exception("Either To or By must be specified.");
			}

			// Linear interpolation in pixels: From 100 and To 300 at progress 0.25 gives 100 + 200
			// × 0.25 = 150, while From 100 and By 50 at progress 0.5 gives 125.
			return new GridLength(From.Value + (delta * animationClock.CurrentProgress.Value));
		}

		/// <summary>
		/// Freezable cloning calls this to obtain a fresh instance of the same type before copying
		/// property values onto it.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new GridLengthAnimation();
		}
	}

	public abstract class GridLengthAnimationBase : AnimationTimeline
	{
		public override Type TargetPropertyType
		{
			get
			{
				return typeof(GridLength);
			}
		}

		protected abstract GridLength GetCurrentValueCore(GridLength defaultOriginValue, GridLength defaultDestinationValue, AnimationClock animationClock);

		/// <summary>
		/// Boxed values that are not GridLength, including null, are rejected before the typed
		/// overload runs.
		/// </summary>
		public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
		{
			if (!(defaultOriginValue is GridLength))
			{
				throw new ArgumentException("Parameter must be of type GridLength.", "defaultOriginValue");
			}
			if (!(defaultDestinationValue is GridLength))
			{
				throw new ArgumentException("Parameter must be of type GridLength.", "defaultDestinationValue");
			}
			return this.GetCurrentValueCore((GridLength)defaultOriginValue, (GridLength)defaultDestinationValue, animationClock);
		}
	}
}
