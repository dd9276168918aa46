/*
 * ResultViewBase is the common base for result views. Its Name, IsSelected and Content are
 * dependency properties, so UI bindings see changes. The defaults are null, false and null. Public
 * getters with internal setters mean that only this assembly fills in or selects a view.
 */
using System.Windows;

namespace DaldaVia.Windows.Controls.ModelEntityControls.ResultViews
{
    public abstract class ResultViewBase : DependencyObject
    {
        /// <summary>
        /// The CLR wrappers below only call GetValue and SetValue, so bindings that set the
        /// dependency property directly skip them.
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof (string), typeof (ResultViewBase), new PropertyMetadata(null));

        public string Name
        {
            get { return (string) GetValue(NameProperty); }
            // Setting a value equal to the current one raises no change notification under
            // dependency-property rules.
            internal set { SetValue(NameProperty, value); }
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof (bool), typeof (ResultViewBase), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            internal set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof (UIElement), typeof (ResultViewBase), new PropertyMetadata(null));

        public UIElement Content
        {
            get { return (UIElement) GetValue(ContentProperty); }
            internal set { SetValue(ContentProperty, value); }
        }
    }
}
