/*
 * Gives a ribbon tab its content and navigation view models and a list of menu items, one for each
 * action in a data context's model. UpdateActions matches that list against the model's actions.
 * It creates any missing item, which runs ExecuteAction with the action name and targets the
 * navigation view model's CommandTarget. Each item's visibility is bound to its own IsEnabled
 * through a converter that also asks the action whether it shows in lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.Navigation
{
    [System.ComponentModel.Composition.Export]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class NavigationRibbonTabViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private NavigationContentViewModel contentViewModel;
        private NavigationViewModel navigationViewModel;
        private ObservableCollection<RadMenuItem> actionItems = new ObservableCollection<RadMenuItem>();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a different instance is assigned.
        /// </summary>
        public NavigationContentViewModel ContentViewModel
        {
            get
            {
                return contentViewModel;
            }
            set
            {
                if (contentViewModel != value)
                {
                    contentViewModel = value;
                    OnPropertyChanged("ContentViewModel");
                }
            }
        }
        public NavigationViewModel NavigationViewModel
        {
            get
            {
                return navigationViewModel;
            }
            set
            {
                if (navigationViewModel != value)
                {
                    navigationViewModel = value;
                    OnPropertyChanged("NavigationViewModel");
                }
            }
        }
        public ObservableCollection<RadMenuItem> Actions { get { return actionItems; } }

        /// <summary>
        /// Hides every item, removes items whose Tag names no action in the model, and then takes
        /// each model action in order of its localized friendly name in the current UI culture.
        /// Each action is matched to an item by Tag or gets a new one. New items are added at the
        /// end, so existing ones keep their position: with items [B] and actions A, B, C, the list
        /// becomes [B, A, C].
        /// </summary>
        public void UpdateActions(IDataContext dataContext)
        {
            foreach (RadMenuItem item in actionItems)
            {
                item.Visibility = Visibility.Collapsed;
            }
            // The items to remove are copied with ToList first, because removing from actionItems
            // while Where is still enumerating it would break the enumeration.
            actionItems.Where(ai => !dataContext.Model.Actions.Any(a => a.Name == ai.Tag as string)).ToList().ForEach(tr => actionItems.Remove(tr));
            var actionVisibilityConverter = new ActionVisibilityConverter(dataContext);
            foreach (var action in dataContext.Model.Actions.OrderBy(a => dataContext.Localizer.GetLocalizedFriendlyName(a, System.Globalization.CultureInfo.CurrentUICulture)))
            {
                // An item is created only when none with this tag exists, so SingleOrDefault finds
                // at most one.
                RadMenuItem item = actionItems.SingleOrDefault(ai => ai.Tag.Equals(action.Name));
                if (item == null)
                {
                    item = new RadMenuItem() { Tag = action.Name, Command = DaldaViaCommands.ExecuteAction, CommandParameter = action.Name, Header = dataContext.Localizer.GetLocalizedFriendlyName(action, System.Globalization.CultureInfo.CurrentUICulture) };
                    // Bound rather than assigned, so the item follows later changes to
                    // NavigationViewModel and its CommandTarget.
                    item.SetBinding(RadMenuItem.CommandTargetProperty, new Binding("NavigationViewModel.CommandTarget") { Source = this });
                    actionItems.Add(item);
                }
                // The binding follows the menu item's IsEnabled property. Rebinding on every call gives each
                // item a converter that holds the current data context.
                item.SetBinding(RadMenuItem.VisibilityProperty, new Binding("IsEnabled") { RelativeSource = new System.Windows.Data.RelativeSource(RelativeSourceMode.Self), Converter = actionVisibilityConverter, ConverterParameter = action.Name });
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        static readonly BooleanToVisibilityConverter booleanToVisibilityConverter = new BooleanToVisibilityConverter();

        /// <summary>
        /// Shows an item only when the action's ShowInLists returns true for the data context and
        /// the bound IsEnabled value is true; anything else collapses it. The action is looked up
        /// by the name passed as the converter parameter.
        /// </summary>
        private class ActionVisibilityConverter : IValueConverter
        {
            private IDataContext dataContext;

            public ActionVisibilityConverter(IDataContext dataContext)
            {
                this.dataContext = dataContext;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (dataContext.Model.Actions[parameter as string].ShowInLists(dataContext) && value is bool && (bool)value)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }

            /// <summary>
            /// One-way only: visibility never flows back into IsEnabled.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
