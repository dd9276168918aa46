/*
 * Lets the user pick a module icon from a list built once in the constructor: a default entry
 * first, then one entry for each key of each exported IModuleIconProvider. The two dependency
 * properties are kept in step with each other. Setting SelectedIconKey selects the entry with that
 * key, falling back to the first entry, and setting SelectedIcon writes its key back, or null for
 * the default entry or an empty key. Each entry asks its own provider for images only when they
 * are read.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Shell.IconProvider;

namespace DaldaVia.UI.Modules.Administration.ModuleEditor
{
	/// <summary>
	/// A module icon chooser that allows binding to a SelectedIconKey where the key specifies an icon that may be provided by other modules.
	/// </summary>
	public partial class ModuleIconChooser : UserControl
	{
		private readonly ObservableCollection<ModuleIconViewModel> icons = new ObservableCollection<ModuleIconViewModel>();

		public ModuleIconChooser()
		{
			// The list is filled before InitializeComponent, so XAML bindings see it already
			// loaded; setting the default entry here leaves SelectedIconKey null.
			LoadAvailableIcons();

			InitializeComponent();
		}

		public static readonly DependencyProperty SelectedIconKeyProperty = 
			DependencyProperty.Register("SelectedIconKey", typeof(string), typeof(ModuleIconChooser), new System.Windows.PropertyMetadata(null, SelectedIconKeyChanged));

		public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register(
			"SelectedIcon", typeof(ModuleIconViewModel), typeof(ModuleIconChooser), new PropertyMetadata(default(ModuleIconViewModel), (d, e) => SelectedIconChanged(d, e)));

		public string SelectedIconKey
		{
			get { return (string)GetValue(SelectedIconKeyProperty); }
			set { SetValue(SelectedIconKeyProperty, value); }
		}

		public ModuleIconViewModel SelectedIcon
		{
			get
			{
                return (ModuleIconViewModel)GetValue(SelectedIconProperty);
			}
			set
            {
                SetValue(SelectedIconProperty, value);
			}
		}

		public ObservableCollection<ModuleIconViewModel> Icons
		{
			get { return icons; }
		}

		private static void SelectedIconChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chooser = (ModuleIconChooser)d;

			// The default entry stands for no key, so choosing it stores null rather than the
			// default entry's display name.
			if (chooser.SelectedIcon != null && !string.IsNullOrEmpty(chooser.SelectedIcon.Key) && chooser.SelectedIcon.Key != Properties.Resources.ModuleIconChooser_DefaultIcon)
			{
				chooser.SelectedIconKey = chooser.SelectedIcon.Key;
			}
			else
			{
				chooser.SelectedIconKey = null;
			}
		}

		private static void SelectedIconKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var chooser = (ModuleIconChooser)d;
			// An unknown key, such as "Y", first selects nothing, which resets SelectedIconKey to
			// null through SelectedIconChanged and ends with the default entry selected.
			chooser.SelectedIcon = chooser.Icons.Where(x => x.Key == chooser.SelectedIconKey).FirstOrDefault();

			if (chooser.SelectedIcon == null)
			{
				chooser.SelectedIcon = chooser.Icons.FirstOrDefault();
			}
		}

		private void LoadAvailableIcons()
		{
			icons.Clear();

			var defaultIcon = new ModuleIconViewModel(Properties.Resources.ModuleIconChooser_DefaultIcon, null);
			icons.Add(defaultIcon);

			if (SelectedIcon == null)
				SelectedIcon = defaultIcon;

			// Keys are appended in provider order; if two providers offer the same key, both
			// entries appear but key lookup picks the first.
			foreach (var provider in CompositionCatalog.Current.GetExportedValues<IModuleIconProvider>())
			{
				foreach (var key in provider.AvailableIconKeys)
				{
					icons.Add(new ModuleIconViewModel(key, provider));
				}
			}
		}
	}

    public class ModuleIconViewModel
    {
        private IModuleIconProvider provider;

        public ModuleIconViewModel(string key, IModuleIconProvider provider)
        {
            Key = key;
            this.provider = provider;
        }

        public string Key { get; set; }

        public System.Windows.Media.ImageSource LargeIcon
        {
            get
            {
                // Only the default entry is built with a null provider, so it shows no image.
                return (provider != null) ? provider.GetLargeIcon(Key) : null;
            }
        }

        public System.Windows.Media.ImageSource SmallIcon
        {
            get
            {
                return (provider != null) ? provider.GetSmallIcon(Key) : null;
            }
        }
    }
}
