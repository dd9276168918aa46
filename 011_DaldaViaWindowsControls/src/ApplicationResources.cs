using System.Windows;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Application-wide resources the controls' templates refer to by key ({StaticResource ExpressionConverter}, ...).
    /// </summary>
    public static class ApplicationResources
    {
        /// <summary>
        /// The application resource of the key, or null when there is none.
        /// </summary>
        public static object FindResource(object key)
        {
            return Application.Current == null ? null : Application.Current.TryFindResource(key);
        }

        /// <summary>
        /// Adds the resource to the application resources under its type name, unless one is already there.
        /// </summary>
        public static void EnsureResource(object resource)
        {
            var application = Application.Current;
            var key = resource.GetType().Name;
            if (application != null && !application.Resources.Contains(key))
            {
                application.Resources.Add(key, resource);
            }
        }
    }
}
