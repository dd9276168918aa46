using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.Administration
{
  /// <summary>
  /// Interaction logic for NewListPermission.xaml
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public partial class NewListPermission : Windows.Controls.Dialog
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NewListPermission"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    [ImportingConstructor]
    public NewListPermission(NewListPermissionModel model)
    {
      Model = model;
      DataContext = model;
      // Always executable. Submission sets the dialog result to true only when
      // Validator.Error(this) returns null, so errors keep the dialog open. It is assigned before
      // InitializeComponent because the property raises no change notification.
      model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o =>
      {
        var error = Validator.Error(this);
        if (error == null) this.SetDialogResult(true);
      });
      InitializeComponent();
    }
    public NewListPermissionModel Model { get; private set; }
  }

  /// <summary>
  /// Model for creation of a list permission
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public class NewListPermissionModel : Common.Modularity.ViewModel
  {
    private Data.DataModel.EntityView entityView;
    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    /// <value>The command.</value>
    public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

    /// <summary>
    /// Gets or sets the entity view.
    /// </summary>
    /// <value>
    /// The entity view.
    /// </value>
    public Data.DataModel.EntityView EntityView
    {
      get { return entityView; }
      set
      {
        entityView = value;
        OnPropertyChanged("EntityView");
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

    /// <summary>
    /// Validates the specified property.
    /// </summary>
    /// <param name="property">The property.</param>
    /// <returns></returns>
    protected override string Validate(string property)
    {
      // A null or empty property means the whole object is validated. Checks run in order and stop
      // at the first message, and an empty string signals success.
      string result = string.Empty;
      if (property == "PermissionName" || string.IsNullOrEmpty(property))
      {
        if (string.IsNullOrEmpty(PermissionName))
        {
          result = Properties.Resources.NewListPermission_NameRequired;
        }
        else if (PermissionName.IsValidIdentifier() == false)
        {
          result = Properties.Resources.NewListPermission_NameNotValid;
        }
        else if (EntityView.Permissions.Contains(this.PermissionName) || EntityView.Permissions.Contains("USR_" + this.PermissionName))
        {
            result = Properties.Resources.NewListPermission_PermissionAlreadyExists;
        }
      }
      // Skipped when the name already failed, so only one error is returned.
      if (string.IsNullOrEmpty(result) && (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property)) && string.IsNullOrEmpty(InvariantFriendlyName))
      {
          result = Properties.Resources.NewListPermission_InvariantFriendlyNameRequired;
      }
      return result;
    }
  }
}
