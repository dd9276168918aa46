namespace DaldaVia.UI.Modules.Administration
{
  #region Imports
  using System.Collections.ObjectModel;
  using System.ComponentModel.Composition;
  using System.Linq;
  using DaldaVia.Data;
  using DaldaVia.Data.DataModel.Actions;
  using DaldaVia.UI.Common.Modularity;
  using Telerik.Windows.Controls;
  using System.Windows.Data;
  using System.Windows;
  using System.Globalization;
  using DaldaVia.UI.Common.Commands;

  #endregion


  #region AdministrationRibbonTabViewModel

  /// <summary>
  /// Administration Ribbon Tab
  /// </summary>
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public class AdministrationRibbonTabViewModel : RibbonViewModel
  {
    #region Fields

    /// <summary>
    /// administration view
    /// </summary>
    private AdministrationView administrationView;

    /// <summary>
    /// action items
    /// </summary>
    private ObservableCollection<RadMenuItem> actionItems = new ObservableCollection<RadMenuItem>();

    #endregion


    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="AdministrationRibbonTabViewModel"/> class.
    /// </summary>
    public AdministrationRibbonTabViewModel()
    {
      administrationView = DaldaVia.UI.Common.Composition.CompositionCatalog.Current.GetExportedValue<AdministrationView>();
    }

    #endregion


    #region Properties

    /// <summary>
    /// Gets or sets the administration module.
    /// </summary>
    /// <value>
    /// The administration module.
    /// </value>
    private AdministrationModule administrationModule;

    /// <summary>
    /// Set after the tab is built; the tab's buttons bind their command targets through it.
    /// </summary>
    public AdministrationModule AdministrationModule
    {
      get { return administrationModule; }
      set { administrationModule = value; OnPropertyChanged("AdministrationModule"); }
    }

    /// <summary>
    /// Gets the action items.
    /// </summary>
    public ObservableCollection<RadMenuItem> Actions
    {
      get { return actionItems; }
    }
    #endregion


    #region Public Methods

    /// <summary>
    /// Updates the action items.
    /// </summary>
    /// <param name="dataContext">The data context.</param>
    public void UpdateActionItems(DataContext dataContext)
    {
      //disable and remove actions not available anymore ..
      foreach (var ai in actionItems)
      {
        // Hide every item first; the visibility binding set below shows items again, so an item
        // stays collapsed if no action in this pass rebinds it, or if the view is null.
        ai.Visibility = Visibility.Collapsed;
      }

      // When the view could not be resolved, no items are added or removed, and all existing items
      // stay hidden.
      if (administrationView != null)
      {
        actionItems.Where(ai => !dataContext.Model.Actions.Any(a => ai.Tag.Equals(a.Name))).ToList().ForEach(tr => actionItems.Remove(tr));

        //add actions ..
        foreach (ModelAction a in dataContext.Model.Actions.OrderBy(a => dataContext.Localizer.GetLocalizedFriendlyName(a, CultureInfo.CurrentUICulture)))
        {
          // SingleOrDefault throws if two items share a tag; items created here always carry the
          // action name as tag, so each name yields one item.
          var ai = actionItems.SingleOrDefault((RadMenuItem r) => r.Tag.Equals(a.Name));
          if (ai == null)
          {
            // Only new items get header and command, so a culture change does not relabel existing
            // items.
            ai = new RadMenuItem() { Tag = a.Name, Command = DaldaViaCommands.ExecuteAction, CommandParameter = a.Name, Header = dataContext.Localizer.GetLocalizedFriendlyName(a, CultureInfo.CurrentUICulture) };
            // The path is resolved against this view model, so the command target follows later
            // changes to AdministrationModule; while any link is null the binding has no value.
            ai.SetBinding(RadMenuItem.CommandTargetProperty, new Binding("AdministrationModule.ObjectExplorer.ViewModel.CommandTarget") { Source = this });
            // New items are appended, so sorting by localized name orders only items added in this
            // pass.
            actionItems.Add(ai);
          }
          // Rebinding replaces the Collapsed value set above; the item is visible exactly while
          // its command can execute.
          ai.SetBinding(FrameworkElement.VisibilityProperty, new Binding("IsEnabled") { RelativeSource = new RelativeSource(RelativeSourceMode.Self), Converter = booleanToVisibilityConverter });
        }
      }
    }

    #endregion


    /// <summary>
    /// The boolean to visibility converter
    /// </summary>
    private static BooleanToVisibilityConverter booleanToVisibilityConverter = new BooleanToVisibilityConverter();
  }
  #endregion
}
