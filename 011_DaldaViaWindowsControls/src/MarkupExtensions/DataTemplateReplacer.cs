using System.Windows;

namespace DaldaVia.Windows.Controls.MarkupExtensions
{
    /// <summary>
    /// TargetStyles: a style given to an element of a data template that has none of its own, so a theme can
    /// change such elements (tool tips, colours) without replacing the template. Priority orders the elements
    /// of one template for a theme.
    /// </summary>
    public static class DataTemplateReplacer
    {
        public static readonly DependencyProperty PriorityProperty =
            DependencyProperty.RegisterAttached("Priority", typeof(int), typeof(DataTemplateReplacer), new PropertyMetadata(0));

        public static readonly DependencyProperty TargetStylesProperty =
            DependencyProperty.RegisterAttached("TargetStyles", typeof(Style), typeof(DataTemplateReplacer), new PropertyMetadata(null, OnTargetStylesChanged));

        public static int GetPriority(DependencyObject element)
        {
            return (int)element.GetValue(PriorityProperty);
        }

        public static void SetPriority(DependencyObject element, int value)
        {
            element.SetValue(PriorityProperty, value);
        }

        public static Style GetTargetStyles(DependencyObject element)
        {
            return (Style)element.GetValue(TargetStylesProperty);
        }

        public static void SetTargetStyles(DependencyObject element, Style value)
        {
            element.SetValue(TargetStylesProperty, value);
        }

        private static void OnTargetStylesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;
            var style = e.NewValue as Style;
            if (element != null && element.Style == null && style != null && (style.TargetType == null || style.TargetType.IsInstanceOfType(element)))
            {
                element.Style = style;
            }
        }
    }
}
