namespace DaldaVia.UI.Modules.Navigation.Configuration {

  using System;

  using DaldaVia.UI.Common.Collections;

  /// <summary>
  /// Represents a <see cref="NavigationTree"/> related to a <see cref="DaldaVia.Data.DataModel.Trees.Tree"/>.
  /// </summary>
  public class NavigationTree : NavigationTreeNode {

    private SortableObservableCollection<NavigationTreeSection> sections;

    /// <summary>
    /// Gets or sets the <see cref="SortableObservableCollection{NavigationTreeSection}"/>.
    /// </summary>
    /// <value>The <see cref="SortableObservableCollection{NavigationTreeSection}"/>.</value>
    public SortableObservableCollection<NavigationTreeSection> Sections {
      get {
        return this.sections;
      }
      set {
        this.sections = value;
        this.OnPropertyChanged("Sections");
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="Action"/>
    /// </summary>
    public Action SortHandler { get; set; }

    /// <summary>
    /// Does nothing until a SortHandler is assigned.
    /// </summary>
    public void RequestSorting() {

      if (this.SortHandler != null) {
        this.SortHandler();
      }
    }

    /// <summary>
    /// Propagates the connection to every section. Sections must be set before this is called.
    /// </summary>
    public void UpdateDataContextConnection(DaldaVia.UI.Common.DataContextConnection dataContextConnection) {
      foreach (NavigationTreeSection section in this.Sections) {
        section.UpdateDataContextConnection(dataContextConnection);
      }
    }

  }
}
