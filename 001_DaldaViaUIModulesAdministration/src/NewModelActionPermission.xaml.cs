using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.Administration
{
  /// <summary>
  /// Interaction logic for NewModelActionPermission.xaml
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public partial class NewModelActionPermission : Windows.Controls.Dialog
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NewModelActionPermission"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    [ImportingConstructor]
    public NewModelActionPermission(NewModelActionPermissionModel model)
    {
      InitializeComponent();
      this.Model = model;
      this.DataContext = Model;
      // The submit command is always enabled. It closes the dialog with a true result only when
      // Validator.Error(this) returns null, so any validation error leaves the dialog open for
      // correction.
      Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o => 
      {
        var error = Validator.Error(this);
        if (error == null) this.SetDialogResult(true);
      });
    }
    public NewModelActionPermissionModel Model { get; private set; }
  }


  /// <summary>
  /// Model for creation of a model action permission
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public class NewModelActionPermissionModel : Common.Modularity.ViewModel
  {
    private Data.DataModel.Actions.ModelAction modelAction;
    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    /// <value>The command.</value>
    public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

    /// <summary>
    /// Gets or sets the model action.
    /// </summary>
    /// <value>
    /// The model action.
    /// </value>
    public Data.DataModel.Actions.ModelAction ModelAction
    {
      get { return modelAction; }
      set
      {
        modelAction = value;
        OnPropertyChanged("ModelAction");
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
      // An empty or null property requests validation of all fields. The checks are ordered and
      // the first failure is returned, with an empty string meaning valid.
      string result = string.Empty;
      if (property == "PermissionName" || string.IsNullOrEmpty(property))
      {
        if (string.IsNullOrEmpty(PermissionName))
        {
          result = Properties.Resources.NewModelActionPermission_NameRequired;
        }
        else if (PermissionName.IsValidIdentifier() == false)
        {
          result = Properties.Resources.NewModelActionPermission_NameNotValid;
        }
        else if (ModelAction.Permissions.Contains(this.PermissionName) || ModelAction.Permissions.Contains("USR_" + this.PermissionName))
        {
            result = Properties.Resources.NewModelActionPermission_PermissionAlreadyExists;
        }
      }

      // The friendly name is reported only when the permission name is fine, keeping one message
      // at a time.
      if (string.IsNullOrEmpty(result))
      {
        if ((property == "InvariantFriendlyName" || string.IsNullOrEmpty(property)) && string.IsNullOrEmpty(InvariantFriendlyName))
        {
            result = Properties.Resources.NewModelActionPermission_InvariantFriendlyNameRequired;
        }
      }
      return result;
    }
  }
}
