/*
 * Attached property that turns bitmap caching of an element on or off. Setting it to true gives
 * the element a BitmapCache as its CacheMode; setting it to false removes the cache again.
 */
using System.Windows;
using System.Windows.Media;

namespace DaldaVia.Windows.Controls.MarkupExtensions
{
    /// <summary>
    /// RenderOnBitmap: the element is drawn once into a bitmap that is reused while it does not change.
    /// </summary>
    public static class UIElementExtensions
    {
        public static readonly DependencyProperty RenderOnBitmapProperty =
            DependencyProperty.RegisterAttached("RenderOnBitmap", typeof(bool), typeof(UIElementExtensions), new PropertyMetadata(false, OnRenderOnBitmapChanged));

        public static bool GetRenderOnBitmap(DependencyObject element)
        {
            return (bool)element.GetValue(RenderOnBitmapProperty);
        }

        public static void SetRenderOnBitmap(DependencyObject element, bool value)
        {
            element.SetValue(RenderOnBitmapProperty, value);
        }

        /// <summary>
        /// Objects that are not UIElements accept the value but nothing happens.
        /// </summary>
        private static void OnRenderOnBitmapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element != null)
            {
                // False clears CacheMode, which also removes a cache set on the element by other
                // means.
                element.CacheMode = (bool)e.NewValue ? new BitmapCache() : null;
            }
        }
    }
}
