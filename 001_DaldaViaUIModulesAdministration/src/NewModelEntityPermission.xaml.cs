using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common.Commands;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls;
using System.Linq;

namespace DaldaVia.UI.Modules.Administration
{
  /// <summary>
  /// Interaction logic for NewModelEntityPermission.xaml
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public partial class NewModelEntityPermission : Windows.Controls.Dialog
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NewModelEntityPermission"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    [ImportingConstructor]
    public NewModelEntityPermission(NewModelEntityPermissionModel model)
    {
      InitializeComponent();
      DataContext = model;
      Model = model;
      // Always executable. The dialog result is set to true only when Validator.Error(this)
      // returns null, so the dialog stays open while any field is invalid.
      Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
      {
        var error = Validator.Error(this);
        if (error == null) this.SetDialogResult(true);
      });
    }
    public NewModelEntityPermissionModel Model { get; private set; }
  }

  /// <summary>
  /// Model for creation of a model entity permission
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public class NewModelEntityPermissionModel : Common.Modularity.ViewModel
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NewModelEntityPermissionModel"/> class.
    /// </summary>
    public NewModelEntityPermissionModel()
    {
      // Created once with a private setter, so bindings keep the same instance while the
      // ModelEntity setter refills it.
      PossibleParents = new ObservableCollection<Data.DataModel.ModelElement>();
    }

    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    /// <value>The command.</value>
    public ICommand SubmitDialogCommand { get; set; }

    private Data.DataModel.ModelEntityBase modelEntity;
    /// <summary>
    /// Gets or sets the model entity.
    /// </summary>
    /// <value>The model entity.</value>
    public Data.DataModel.ModelEntityBase ModelEntity
    {
      get { return modelEntity; }
      set
      {
        modelEntity = value;
        // The list is rebuilt on every assignment: the entity itself first, then its properties,
        // then its relations. An entity with two properties and one relation yields four entries.
        this.PossibleParents.Clear();
        this.PossibleParents.Add(ModelEntity);
        // The new value is dereferenced here, so ModelEntity must not be null. ToList takes a copy
        // before ForEach adds the items to the collection.
        ModelEntity.Properties.ToList().ForEach(p => this.PossibleParents.Add(p));
        ModelEntity.Relations.ToList().ForEach(r => this.PossibleParents.Add(r));
        OnPropertyChanged("ModelEntity");
      }
    }

    private string permissionName;
    /// <summary>
    /// Gets or sets the name of the permission.
    /// </summary>
    /// <value>The name of the permission.</value>
    public string PermissionName
    {
      get { return permissionName; }
      set
      {
        permissionName = value;
        OnPropertyChanged("PermissionName");
      }
    }

    private string invariantFriendlyName;
    /// <summary>
    /// Gets or sets the invariant friendly name.
    /// </summary>
    /// <value>The invariant friendly name.</value>
    public string InvariantFriendlyName
    {
      get { return invariantFriendlyName; }
      set
      {
        invariantFriendlyName = value;
        OnPropertyChanged("InvariantFriendlyName");
      }
    }

    private Data.DataModel.ModelElement selectedParent;
    /// <summary>
    /// Gets or sets the selected parent.
    /// </summary>
    /// <value>The selected parent.</value>
    public Data.DataModel.ModelElement SelectedParent
    {
      get { return selectedParent; }
      set
      {
        selectedParent = value;
        OnPropertyChanged("SelectedParent");
      }
    }

    /// <summary>
    /// Gets the possible parents.
    /// </summary>
    /// <value>The possible parents.</value>
    public ObservableCollection<Data.DataModel.ModelElement> PossibleParents { get; private set; }

    /// <summary>
    /// Validates the specified property.
    /// </summary>
    /// <param name="property">The property.</param>
    /// <returns></returns>
    protected override string Validate(string property)
    {
      // A null or empty property validates all fields in order: name, friendly name, then parent.
      // Only the first failure is returned, and an empty string means valid.
      string result = string.Empty;
      if (property == "PermissionName" || string.IsNullOrEmpty(property))
      {
        if (string.IsNullOrEmpty(PermissionName))
        {
          result = Properties.Resources.NewModelEntityPermission_NameRequired;
        }
        else if (PermissionName.IsValidIdentifier() == false)
        {
          result = Properties.Resources.NewModelEntityPermission_NameNotValid;
        }
        else if (ModelEntity.Permissions.Contains(this.PermissionName) || ModelEntity.Permissions.Contains("USR_" + this.PermissionName))
        {
          result = Properties.Resources.NewModelEntityPermission_PermissionAlreadyExists;
        }
      }
      if (string.IsNullOrEmpty(result) && (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property)) && string.IsNullOrEmpty(InvariantFriendlyName))
      {
          result = Properties.Resources.NewModelEntityPermission_InvariantFriendlyNameRequired;
      }
      // A parent from PossibleParents must be chosen. This is checked only when the name and
      // friendly name are valid.
      if (string.IsNullOrEmpty(result) && (property == "SelectedParent" || string.IsNullOrEmpty(property)) && (SelectedParent == null))
      {
          result = Properties.Resources.NewModelEntityPermission_ParentRequired;
      }
      return result;
    }
  }
}
