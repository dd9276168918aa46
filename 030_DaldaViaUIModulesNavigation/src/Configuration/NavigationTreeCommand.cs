/*
 * Wraps an entity record that describes a navigation command and builds a configuration editor for
 * it on demand. Reading ApplicationPartType finds the exported part whose type full name matches
 * the record's SYS_ApplicationPartTypeName. It then creates that part's configuration view through
 * the composition catalog and fills it either with a fresh configuration view model or with one
 * deserialized from SYS_Configuration. Once a view is attached, every property change on its
 * configuration is serialized back into SYS_Configuration. A change to SYS_SortOrder on the record
 * asks the owning section to re-sort, and ViewScript renders the command as script text and
 * publishes it through the event aggregator.
 */
namespace DaldaVia.UI.Modules.Navigation.Configuration {
  using System;

  using DaldaVia.Windows.Controls;
  using DaldaVia.UI.Common;
  using Telerik.Windows;
  using System.Linq;
  using System.ComponentModel;
  using DaldaVia.UI.Common.Modularity;
  using DaldaVia.UI.Common.Composition;
  using DaldaVia.UI.Common.Events;
  using DaldaVia.UI.Modules.Timesheet.Events;
  using System.ComponentModel.Composition.Hosting;
  using DaldaVia.UI.Common.Commands;
  using DaldaVia.Data.Export.Model;
  using DaldaVia.Data.DataModel;

  /// <summary>
  /// Represents a navigation preset command.
  /// </summary>
  public class NavigationTreeCommand : NavigationTreeNode {
    private ConfigurationControl configurationView;
    private NavigationTreeSection section;

    /// <summary>
    /// Main constructor for the class.
    /// </summary>
    public NavigationTreeCommand(DataContextConnection dataContextConnection) {
      // The field is assigned directly, so no change notification is raised here.
      this.dataContextConnection = dataContextConnection;
      // The command receives a node as its parameter, so ViewScript works on whichever node the
      // binding passes in.
      this.ViewScriptCommand = new DelegateCommand<NavigationTreeCommand>(this.ViewScript);
    }

    private DataContextConnection dataContextConnection;
    public DataContextConnection DataContextConnection {
      get { return this.dataContextConnection; }
      set {
        // Assigning the same connection again raises nothing and leaves the view untouched.
        if (this.dataContextConnection != value) {
          this.dataContextConnection = value;
          // An already built configuration view is given the new connection as well, so it stays
          // in step with the node.
          if (ConfigurationView != null) {
            ConfigurationView.DataContextConnection = value;
          }
          this.OnPropertyChanged("DataContextConnection");
        }
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="Section"/>.
    /// </summary>
    /// <value>The <see cref="Section"/>.</value>
    public NavigationTreeSection Section {
      get {
        return this.section;
      }
      set {
        this.section = value;
        this.OnPropertyChanged("Section");
      }
    }

    public DelegateCommand<NavigationTreeCommand> ViewScriptCommand { get; set; }
    /// <summary>
    /// Gets or sets the command object.
    /// </summary>
    public DaldaVia.Data.EntityObject CommandObject {
      get { return this.BackingObject; }
      // The handler moves from the old record to the new one, so only the current record's
      // SYS_SortOrder changes can trigger sorting.
      set {
        if (this.BackingObject != null) {
          this.BackingObject.PropertyChanged -= this.CommandObjectPropertyChanged;
        }
        this.BackingObject = value;
        if (this.BackingObject != null) {
          this.BackingObject.PropertyChanged += this.CommandObjectPropertyChanged;
        }
      }
    }

    /// <summary>
    /// Each read rebuilds or clears ConfigurationView, so two reads create two separate views, and
    /// the change subscription moves to the newer one.
    /// </summary>
    public Type ApplicationPartType {
      get {
        // With no command object or no stored type name, no part can be matched, so the view is
        // cleared and null is returned.
        if (this.CommandObject != null && this.CommandObject.GetMember("SYS_ApplicationPartTypeName") != null) {
          // The match is on the exact full type name: a stored "A.B.Part" selects only the export
          // whose Metadata.Type.FullName is "A.B.Part", and no match yields null.
          Lazy<ApplicationPart, ApplicationPartMetadata> applicationPartLazy = CompositionCatalog.Current.GetExports<ApplicationPart, ApplicationPartMetadata>().FirstOrDefault(m => m.Metadata.Type.FullName == this.CommandObject.GetMember("SYS_ApplicationPartTypeName").ToString());

          // Both a configuration type and a configuration view type must be declared; otherwise
          // the view is cleared, but the part type is still returned below.
          if (applicationPartLazy != null && applicationPartLazy.Metadata.ApplicationPartConfigurationType != null && applicationPartLazy.Metadata.ApplicationPartConfigurationViewType != null) {
            // 1. Create View ViewModel
            try {
              var configurationControlView = CompositionCatalog.Current.GetExports(applicationPartLazy.Metadata.ApplicationPartConfigurationViewType, null, null).FirstOrDefault().Value;

              var control = configurationControlView as ConfigurationControl;

              // In this case the getter returns null instead of the part type, and
              // ConfigurationView keeps its previous value.
              if (control == null && configurationControlView != null) {
                ErrorDialog.ShowErrorMessage("Invalid Configuration View", string.Format("ApplicationPartConfigurationView of type {0} does not derive from ConfigurationControl", configurationControlView.GetType().Name));
                return null;
              }

              // The control receives the data context connection before its configuration is
              // assigned.
              control.DataContextConnection = this.DataContextConnection;

              var serializedViewModel = this.CommandObject.GetMember("SYS_Configuration");
              var typeName = this.CommandObject.GetMember("SYS_ApplicationPartTypeName");

              if (serializedViewModel == null || typeName == null) {
                var configurationViewModel = CompositionCatalog.Current.GetExports(applicationPartLazy.Metadata.ApplicationPartConfigurationType, null, null).FirstOrDefault().Value;
                control.Configuration = configurationViewModel as ConfigurationViewModel;

                if (configurationViewModel != null && control.Configuration == null) {
                  ErrorDialog.ShowErrorMessage("Invalid Configuration View Model", string.Format("ConfigurationViewModel of {0} does not derive from ConfigurationViewModel", configurationViewModel.GetType().Name));
                  return null;
                }

              } else {
                ConfigurationViewModel configurationViewModel = null;
                try {
                  // A deserialized model is kept only if its runtime type is exactly the declared
                  // configuration type; any other type is replaced by a fresh export, and its
                  // stored settings are dropped.
                  configurationViewModel = ConfigurationViewModel.DeserializeConfigurationViewModel(this.CommandObject, applicationPartLazy.Metadata.ApplicationPartConfigurationType);
                  if (configurationViewModel.GetType() != applicationPartLazy.Metadata.ApplicationPartConfigurationType) {
                    configurationViewModel = CompositionCatalog.Current.GetExports(applicationPartLazy.Metadata.ApplicationPartConfigurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
                  }
                } catch (Exception ex) {
                  ErrorDialog.ShowErrorMessage(ex);
                  configurationViewModel = CompositionCatalog.Current.GetExports(applicationPartLazy.Metadata.ApplicationPartConfigurationType, null, null).FirstOrDefault().Value as ConfigurationViewModel;
                }
                control.Configuration = configurationViewModel;
              }
              // Assigning through the setter subscribes to the configuration's changes, which from
              // then on write SYS_Configuration.
              this.ConfigurationView = control;
            } catch {
              this.ConfigurationView = null;
            }
          } else {
            this.ConfigurationView = null;
          }
          if (applicationPartLazy != null) {
            return applicationPartLazy.Metadata.Type;
          } else {
            return null;
          }
        } else {
          this.ConfigurationView = null;
          return null;
        }
      }
      // A null value is ignored, and the view is not rebuilt until the getter is next read.
      set {
        if (value != null) {
          this.CommandObject.SetMember("SYS_ApplicationPartTypeName", value.FullName);
        }
      }
    }

    public ConfigurationControl ConfigurationView {
      get {
        return this.configurationView;
      }
      // The handler is moved from the old view's configuration to the new one, so only the current
      // editor writes back to the record.
      private set {
        if (this.configurationView != null) {
          this.configurationView.Configuration.PropertyChanged -= this.ConfigurationPropertyChanged;
        }
        this.configurationView = value;
        if (this.configurationView != null) {
          this.configurationView.Configuration.PropertyChanged += this.ConfigurationPropertyChanged;
        }
        this.OnPropertyChanged("ConfigurationView");
      }
    }

    /// <summary>
    /// The configuration is stored as XAML text in SYS_Configuration; with no view or no
    /// configuration, nothing is written.
    /// </summary>
    public void SaveConfigurationView() {
      var configurationControl = this.ConfigurationView;
      if (configurationControl != null && configurationControl.Configuration != null) {
        string serializedViewModel = DaldaVia.Data.DataModel.DaldaViaXamlServices.Save(configurationControl.Configuration);
        this.CommandObject.SetMember("SYS_Configuration", serializedViewModel);
      }
    }

    /// <summary>
    /// The generator takes the given node's backing object and its NavigationCommandName member,
    /// and the text from TransformText is published as a DisplayScriptEvent.
    /// </summary>
    public void ViewScript(NavigationTreeCommand command) {
      NavigationCommandPythonGenerator writer = new NavigationCommandPythonGenerator();
      writer.WriteNavigationCommand(command.BackingObject, (string)command.BackingObject.GetMember("NavigationCommandName"));
      String script = writer.TransformText();

      EventAggregator.Instance.GetEvent<DisplayScriptEvent>().Publish(script);
    }

    /// <summary>
    /// Saving on every configuration change keeps SYS_Configuration matching the editor's current
    /// state.
    /// </summary>
    private void ConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e) {
      this.SaveConfigurationView();
    }

    private void CommandObjectPropertyChanged(object sender, PropertyChangedEventArgs e) {
      // Only sort order changes lead to a request, and a command without a section has nowhere to
      // send it.
      if (e.PropertyName == "SYS_SortOrder") {
        if (this.Section != null) {
          this.Section.RequestSorting();
        }
      }
    }

  }
}
