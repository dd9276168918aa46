/*
 * Control that builds a list of LocalizationCulture entries, one for each culture of the connected
 * data model. The list is rebuilt whenever DataContextConnection, ApplicationLocalizations or
 * UserLocalizations changes, but only once all three are set, so they may be assigned in any
 * order. The two localizers are only checked for null here. InvariantCultureText is stored for the
 * template and plays no part in loading.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common;

namespace DaldaVia.Windows.Controls
{
    public class StringLocalizationEditor : Control
    {
        public static readonly DependencyProperty DataContextConnectionProperty;
        public static readonly DependencyProperty ApplicationLocalizationsProperty;
        public static readonly DependencyProperty UserLocalizationsProperty;
        public static readonly DependencyProperty InvariantCultureTextProperty;
        public static readonly DependencyProperty LocalizationCulturesProperty;

        /// <summary>
        /// The setter is private, and LoadCultures clears and refills the same collection. Bindings
        /// therefore see changes to the items rather than a replaced collection.
        /// </summary>
        public ObservableCollection<LocalizationCulture> LocalizationCultures
        {
            get
            {
                return (ObservableCollection<LocalizationCulture>)GetValue(LocalizationCulturesProperty);
            }
            private set
            {
                SetValue(LocalizationCulturesProperty, value);
            }
        }


        public DataContextConnection DataContextConnection
        {
            get
            {
                return (DataContextConnection)GetValue(DataContextConnectionProperty);
            }
            set
            {
                SetValue(DataContextConnectionProperty, value);
            }
        }

        public StringLocalizer ApplicationLocalizations
        {
            get
            {
                return (StringLocalizer)GetValue(ApplicationLocalizationsProperty);
            }
            set
            {
                SetValue(ApplicationLocalizationsProperty, value);
            }
        }

        public StringLocalizer UserLocalizations
        {
            get
            {
                return (StringLocalizer)GetValue(UserLocalizationsProperty);
            }
            set
            {
                SetValue(UserLocalizationsProperty, value);
            }
        }

        public string InvariantCultureText
        {
            get
            {
                return (string)GetValue(InvariantCultureTextProperty);
            }
            set
            {
                SetValue(InvariantCultureTextProperty, value);
            }
        }

        static StringLocalizationEditor()
        {
            DataContextConnectionProperty = DependencyProperty.Register("DataContextConnection", typeof(DataContextConnection), typeof(StringLocalizationEditor), new PropertyMetadata(null, OnDataContextConnectionDPChanged));

            ApplicationLocalizationsProperty = DependencyProperty.Register("ApplicationLocalizations", typeof(StringLocalizer), typeof(StringLocalizationEditor), new PropertyMetadata(null, OnApplicationLocalizationsChanged));

            UserLocalizationsProperty = DependencyProperty.Register("UserLocalizations", typeof(StringLocalizer), typeof(StringLocalizationEditor), new PropertyMetadata(null, OnUserLocalizationsChanged));

            InvariantCultureTextProperty = DependencyProperty.Register("InvariantCultureText", typeof(string), typeof(StringLocalizationEditor), new PropertyMetadata(null));

            LocalizationCulturesProperty = DependencyProperty.Register("LocalizationCultures", typeof(ObservableCollection<LocalizationCulture>), typeof(StringLocalizationEditor), new PropertyMetadata(new ObservableCollection<LocalizationCulture>()));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(StringLocalizationEditor),
            new FrameworkPropertyMetadata(typeof(StringLocalizationEditor)));

          }

        public StringLocalizationEditor()
        {
            // Each instance gets its own collection. Without this, every editor would share the
            // single default collection created in the property metadata.
            LocalizationCultures = new ObservableCollection<LocalizationCulture>();
        }

        /// <summary>
        /// Each of the three change callbacks just reruns LoadCultures. The cast assumes the
        /// properties are set only on this control type.
        /// </summary>
        private static void OnDataContextConnectionDPChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StringLocalizationEditor).LoadCultures();
        }

        private static void OnApplicationLocalizationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StringLocalizationEditor).LoadCultures();
        }

        private static void OnUserLocalizationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as StringLocalizationEditor).LoadCultures();
        }

        private void LoadCultures()
        {
            if (DataContextConnection != null)
            {
                // While either localizer is null, any earlier list is left as it is rather than
                // cleared.
                if (ApplicationLocalizations != null && UserLocalizations != null)
                {
                    LocalizationCultures.Clear();
                    // Example: cultures named "German" and "English" are listed as English, then
                    // German. Each entry gets a null parent.
                    DataContextConnection.DataContext.Model.Cultures.OrderBy(c => c.InvariantFriendlyName).ToList().ForEach(c =>
                    {
                        LocalizationCultures.Add(new LocalizationCulture() { Culture = c, Parent = null });
                    });
                }
            }
        }
     
    }
}
