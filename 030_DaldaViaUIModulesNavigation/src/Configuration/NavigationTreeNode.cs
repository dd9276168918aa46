/*
 * Base for nodes in the navigation configuration tree. It keeps selection and expansion state for
 * binding and wraps an entity record. The visibility and enabled expressions are read from and
 * written to that record's SYS_IsVisibleExpression and SYS_IsEnabledExpression members. Through
 * IDataErrorInfo they are validated by the expression compiler against the record's entity. The
 * selection, expansion and backing object setters raise PropertyChanged only when the value
 * actually changes.
 */
namespace DaldaVia.UI.Modules.Navigation.Configuration {
  using System.ComponentModel;

  using DaldaVia.UI.Common;
  using DaldaVia.Data;
  using DaldaVia.Data.DataModel;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Base class for preset tree nodes.
  /// </summary>
  public abstract class NavigationTreeNode : INotifyPropertyChanged, IDataErrorInfo {

    /// <summary>
    /// Nodes start expanded.
    /// </summary>
    private bool isExpanded = true;
    
    private bool isSelected = false;

    /// <summary>
    /// The expression properties and the indexer read this record directly, so it must be set
    /// before any of them is used.
    /// </summary>
    private EntityObject backingObject;

    /// <summary>
    /// Occurs when a property changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    public bool IsSelected {
      get {
        return this.isSelected;
      }
      set {
        if (this.isSelected != value) {
          this.isSelected = value;
          this.OnPropertyChanged("IsSelected");
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the node is expanded.
    /// </summary>
    /// <value><c>true</c> if the node is expanded; otherwise, <c>false</c>.</value>
    public bool IsExpanded {
      get {
        return this.isExpanded;
      }
      set {
        if (this.isExpanded != value) {
          this.isExpanded = value;
          this.OnPropertyChanged("IsExpanded");
        }
      }
    }

    /// <summary>
    /// Gets or sets the backing object.
    /// </summary>
    /// <value>The backing object.</value>
    public EntityObject BackingObject {
      get {
        return this.backingObject;
      }

      set {
        if (this.backingObject != value) {
          this.backingObject = value;
          this.OnPropertyChanged("BackingObject");
        }
      }
    }

    #region IsEnabled and IsVisible

    /// <summary>
    /// The object-level error passes null to the indexer, which validates both expressions.
    /// </summary>
    public string Error {
      get {
        return this[null];
      }
    }

    public string IsVisibleExpression {
      get {
        return (string)this.BackingObject.GetMember("SYS_IsVisibleExpression");
      }
      set {
        this.BackingObject.SetMember("SYS_IsVisibleExpression", value);
      }
    }

    public string IsEnabledExpression {
      get {
        return (string)this.BackingObject.GetMember("SYS_IsEnabledExpression");
      }
      set {
        this.BackingObject.SetMember("SYS_IsEnabledExpression", value);
      }
    }

    /// <summary>
    /// Null checks both expressions; when both fail, the enabled expression's message replaces the
    /// visible one's, so a single message is returned. Null or empty expressions give no error, and
    /// any other column name returns null.
    /// </summary>
    public string this[string columnName] {
      get {

        string errorMessage = null;

        if (columnName == null || columnName == "IsVisibleExpression") {
          if (!string.IsNullOrEmpty(this.IsVisibleExpression)) {
            IList<PropertyValidationMessage> validationErrors = new List<PropertyValidationMessage>();
            // Validated against the record's entity with bool as the required result type; only
            // the first message is kept.
            ExpressionCompiler.Validate<DaldaVia.Data.QueryLanguage.CompiledExpression<object>, object>(ref validationErrors, "IsVisibleExpression", this.IsVisibleExpression, this.BackingObject.Entity, typeof(bool), true);
            if (validationErrors.Any()) {
              errorMessage = validationErrors.First().ErrorMessage;
            }
          }
        }
        if (columnName == null || columnName == "IsEnabledExpression") {
          if (!string.IsNullOrEmpty(this.IsEnabledExpression)) {
            IList<PropertyValidationMessage> validationErrors = new List<PropertyValidationMessage>();
            // Same check for the enabled expression, with bool rather than object as the compiled
            // expression's value type.
            ExpressionCompiler.Validate<DaldaVia.Data.QueryLanguage.CompiledExpression<bool>, bool>(ref validationErrors, "IsEnabledExpression", this.IsEnabledExpression, this.BackingObject.Entity, typeof(bool), true);
            if (validationErrors.Any()) {
              errorMessage = validationErrors.First().ErrorMessage;
            }
          }

        }
        return errorMessage;
      }
    }

    #endregion

    /// <summary>
    /// Called when [property changed].
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected virtual void OnPropertyChanged(string propertyName) {
      // Without subscribers, nothing is raised.
      if (this.PropertyChanged != null) {
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
