using System.Windows;

namespace DaldaVia.UI.Common
{
    /// <summary>
    /// WrappedDataContext: the object an element of an item template stands for (the timesheet of a calendar
    /// item), beside the item it is bound to.
    /// </summary>
    public static class WrapPanelDataContext
    {
        public static readonly DependencyProperty WrappedDataContextProperty =
            DependencyProperty.RegisterAttached("WrappedDataContext", typeof(object), typeof(WrapPanelDataContext), new PropertyMetadata(null));

        public static object GetWrappedDataContext(DependencyObject element)
        {
            return element.GetValue(WrappedDataContextProperty);
        }

        public static void SetWrappedDataContext(DependencyObject element, object value)
        {
            element.SetValue(WrappedDataContextProperty, value);
        }
    }
}
