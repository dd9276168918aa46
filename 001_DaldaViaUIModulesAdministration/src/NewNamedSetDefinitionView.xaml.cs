using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common;

namespace DaldaVia.UI.Modules.Administration
{
  /// <summary>
  /// Interaction logic for NewNamedSetDefinitionView.xaml
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public partial class NewNamedSetDefinitionView : Windows.Controls.Dialog
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NewNamedSetDefinitionView"/> class.
    /// </summary>
    /// <param name="model">The model.</param>
    [ImportingConstructor]
    public NewNamedSetDefinitionView(NewNamedSetDefinitionViewModel model)
    {
      InitializeComponent();
      DataContext = model;
      Model = model;
      // The command is always enabled. It closes the dialog with true only when
      // Validator.Error(this) returns null.
      Model.SubmitDialogCommand = new DelegateCommand<object>(o => true, o => 
      {
        var error = Validator.Error(this);
        if (error == null) this.SetDialogResult(true);
      });
    }
    public NewNamedSetDefinitionViewModel Model { get; private set; }
  }

  /// <summary>
  /// Model for creation of a named set definition
  /// </summary>
  [PartCreationPolicy(CreationPolicy.NonShared), Export]
  public class NewNamedSetDefinitionViewModel : Common.Modularity.ViewModel
  {
    /// <summary>
    /// Gets or sets the command.
    /// </summary>
    /// <value>The command.</value>
    public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets the data context connection.
    /// </summary>
    /// <value>The data context connection.</value>
    public DataContextConnection DataContextConnection { get; set; }

    /// <summary>
    /// Validates the specified property.
    /// </summary>
    /// <param name="property">The property.</param>
    /// <returns></returns>
    protected override string Validate(string property)
    {
      string result = string.Empty;
      // A null or empty property validates everything, and an empty result means valid.
      if (property == "Name" || string.IsNullOrEmpty(property))
      {
        if (string.IsNullOrEmpty(Name))
        {
          result = Properties.Resources.NewNamedSetDefinition_NameRequired;
        }
        else if (Name.IsValidIdentifier() == false)
        {
          result = Properties.Resources.NewNamedSetDefinition_NameNotValid;
        }
        else if (DataContextConnection.DataContext.Model.NamedSetDefinitions.Contains(this.Name))
        {
            result = Properties.Resources.NewNamedSetDefinition_NamedSetDefinitionAlreadyExists;
        }
      }
      return result;
    }
  }
}
