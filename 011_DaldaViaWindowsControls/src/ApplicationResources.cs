using System.Windows;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Application-wide resources the controls' templates refer to by key ({StaticResource ExpressionConverter}, ...).
    /// </summary>
    public static class ApplicationResources
    {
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
