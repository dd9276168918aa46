/*
 * Attached properties that copy a FrameworkElement's rendered width and height into settable
 * ActualWidth and ActualHeight properties so that bindings can use them. Setting IsEnabled to true
 * hooks SizeChanged and IsVisibleChanged, and setting it to false unhooks them. A collapsed
 * element reports 0 for both values.
 */
using System.Windows;
using System.Windows.Input;

namespace DaldaVia.UI.Common
{
    public class SizeWatcher : DependencyObject
    {
        #region IsEnabled

        /// <summary>
        /// Defaults to false; WPF calls the change callback only when the value actually changes,
        /// so enabling twice does not subscribe twice.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(SizeWatcher),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        #endregion

        /// <summary>
        /// Registered without metadata, so it reads 0 until the first size or visibility event
        /// after enabling.
        /// </summary>
        public static readonly DependencyProperty ActualHeightProperty =
            DependencyProperty.RegisterAttached("ActualHeight", typeof(double), typeof(SizeWatcher));

        public static double GetActualHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(ActualHeightProperty);
        }

        public static void SetActualHeight(DependencyObject obj, double value)
        {
            obj.SetValue(ActualHeightProperty, value);
        }

        public static readonly DependencyProperty ActualWidthProperty =
            DependencyProperty.RegisterAttached("ActualWidth", typeof(double), typeof(SizeWatcher));

        public static double GetActualWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(ActualWidthProperty);
        }

        public static void SetActualWidth(DependencyObject obj, double value)
        {
            obj.SetValue(ActualWidthProperty, value);
        }

        /// <summary>
        /// Targets that are not FrameworkElements are ignored, so the flag has no effect on them.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var element = obj as FrameworkElement;
            if (element == null)
                return;

            // The handlers are static methods, so removing them unhooks exactly the delegates
            // added here.
            if (args.NewValue != null && (bool)args.NewValue)
            {
                element.SizeChanged += SizeChanged;
                element.IsVisibleChanged +=VisibilityChanged;
            }
            else
            {
                element.SizeChanged -= SizeChanged;
                element.IsVisibleChanged -= VisibilityChanged;
            }
        }

        private static void SizeChanged(object sender, SizeChangedEventArgs args)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return;
            // The values come from the event's new size, so they match the layout pass that raised
            // the event.
            SetActualWidth(element, args.NewSize.Width);
            SetActualHeight(element, args.NewSize.Height);
        }

        private static void VisibilityChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return;
            // Only Collapsed forces zero; a Hidden element still takes layout space and keeps its
            // actual size.
            if (element.Visibility == Visibility.Collapsed)
            {
                SetActualWidth(element, 0);
                SetActualHeight(element, 0);
            }
            else
            {
                SetActualWidth(element, element.ActualWidth);
                SetActualHeight(element, element.ActualHeight);
            }
        }
        
        private static void LayoutUpdated(object sender, MouseEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element == null)
                return;
            if(element.Visibility == Visibility.Collapsed)
            {
                SetActualWidth(element, 0);
                SetActualHeight(element, 0);
            }
            else
            {
                SetActualWidth(element, element.ActualWidth);
                SetActualHeight(element, element.ActualHeight);
            }
        }
    }
}
