using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.Administration
{
  /// <summary>
  /// Interaction logic for NewFormPermission.xaml
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public partial class NewFormPermission : Windows.Controls.Dialog
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NewFormPermission"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    [ImportingConstructor]
    public NewFormPermission(NewFormPermissionModel model)
    {
      Model = model;
      DataContext = model;
      // The command can always execute and closes the dialog only when Validator.Error finds no
      // error, so an invalid form stays open. SubmitDialogCommand raises no change notification,
      // so it is assigned before InitializeComponent builds the bindings.
      model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o => 
      {
        var error = Validator.Error(this);
        if (error == null) this.SetDialogResult(true);
      });
      InitializeComponent();
    }
    public NewFormPermissionModel Model { get; private set; }
  }

  /// <summary>
  /// Model for creation of a form permission
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public class NewFormPermissionModel : Common.Modularity.ViewModel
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
      // A null or empty property name validates every field. The first failing check wins, and an
      // empty result means the input is valid.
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
        else if (EntityView.Permissions.Contains(this.PermissionName) || EntityView.Permissions.Contains("USR_" + this.PermissionName))
        {
            result = Properties.Resources.NewModelActionPermission_PermissionAlreadyExists;
        }
      }
      // The friendly name is checked only when the name produced no error, so at most one message
      // is returned.
      if (string.IsNullOrEmpty(result) && (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property)) && string.IsNullOrEmpty(InvariantFriendlyName))
      {
          result = Properties.Resources.NewModelActionPermission_InvariantFriendlyNameRequired;
      }
      return result;
    }
  }
}
