using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DaldaVia.UI.Shell.IconProvider;

namespace DaldaVia.UI
{
    /// <summary>
    /// Icon provider for ribbon controls and other elements that represent a module.
    /// </summary>
    [Export(typeof(IModuleIconProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ModuleIconProvider : IModuleIconProvider
    {
        /// <summary>
        /// Gets the available icon keys.
        /// </summary>
        /// <value>
        /// The available icon keys.
        /// </value>
        public string[] AvailableIconKeys { get { return Available; } }

        /// <summary>
        /// Gets the large icon.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ImageSource GetLargeIcon(string name)
        {
            // Found no other way to access the images declared in the App.Xaml resource dictionary other than loading it the hard which is not 
            // desireable because it makes the resources files declared in the ResourceDictionaries folder obsolete
            return GetImageResource(name);
        }

        /// <summary>
        /// Gets the small icon.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public ImageSource GetSmallIcon(string name)
        {
            // Small icons use the same key with "Small" appended, for example "Billing" becomes
            // "BillingSmall".
            return GetImageResource(name + @"Small");
        }

        /// <summary>
        /// Gets the image resource.
        /// </summary>
        /// <param name="resourceKey">The resource key.</param>
        /// <returns>The Image</returns>
        private static ImageSource GetImageResource(string resourceKey)
        {
            // FindResource throws when the key is missing. A resource that is present but not an
            // Image yields null.
            Image img = Application.Current.FindResource(resourceKey) as Image;

            if (img != null)
            {
                return img.Source;
            }

            return null;
        }

        #region Private Values

        /// <summary>
        /// The available values
        /// </summary>
        private static readonly string[] Available = new[]
        {
            @"Administration", @"Billing", @"Browser", @"Chart", @"Contact", @"Generic", @"Navigation", @"Stopwatch", @"Timesheet",
            @"User"
        };

        #endregion
    }

}
