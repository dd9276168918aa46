/*
 * Edits one UI module record (an EntityObject) as a closable document and saves it through the
 * current data context connection. The constructor gathers the module types exported by the
 * composition catalog, builds the Save command binding and subscribes to deletion events.
 * Assigning UIModule rewires change tracking, sets the title and default context, and raises the
 * notifications that make the UIModuleType getter build a matching configuration control. Edits to
 * the module or to that control's configuration set HasChanges and refresh validation. SaveModule
 * writes the configuration back, saves the record and publishes ModulesChangedEvent. OnClosed
 * undoes the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DaldaVia.Common.Modularity;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ModuleEditorViewModel : DocumentViewModel            
    {
        #region Private members

        /// <summary>
        /// Name of the selected data context connection, or an empty string when none matches;
        /// mirrored into the module's SYS_DefaultDataContext member.
        /// </summary>
        private string defaultContext;
        /// <summary>
        /// The record being edited; its PropertyChanged is hooked only while it is assigned here.
        /// </summary>
        private EntityObject module;
        /// <summary>
        /// Configuration control built by the UIModuleType getter, or null when the module type has
        /// none or building it failed.
        /// </summary>
        private ConfigurationControl configurationView;        
              
        #endregion

        #region Construction

        public ModuleEditorViewModel()
        {
            UIModuleTypes = new ObservableCollection<Type>();
            // Lists the Type from the metadata of each ApplicationModule export, in catalog order,
            // as the choices for UIModuleType.
            CompositionCatalog.Current.GetExports<ApplicationModule, ApplicationModuleMetadata>().ToList().ForEach(m => UIModuleTypes.Add(m.Metadata.Type));
            
            // Save is enabled only when there are unsaved changes and either no configuration
            // control exists or its configuration reports IsValid.
            SaveCommandBinding = new CommandBinding(
                    ApplicationCommands.Save,
                    (o, e) => SaveModule(),
                    (o, e) => { e.CanExecute = HasChanges && (ConfigurationView == null || (ConfigurationView != null && ConfigurationView.Configuration != null && ConfigurationView.Configuration.IsValid)); }
                );
            Title = Properties.Resources.ModuleEditor_NewModule;

            // Listen to deleted model elements
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Subscribe(OnDeleted);
        }        

        #endregion

        #region Events
        
        public event ConfigurationViewChangedHandler ConfigurationViewChanged;
        public event EventHandler TriggerClose;

        #endregion

        #region Public properties        
        
        public CommandBinding SaveCommandBinding { get; private set; }

        /// <summary>
        /// The setter unhooks the old record before replacing it and hooks the new one only at the
        /// end.
        /// </summary>
        public EntityObject UIModule
        {
            get { return module; }
            set
            {
                // Unsubscribe from previous module
                if (module != null)
                {
                    module.PropertyChanged -= UIModule_PropertyChanged;                    
                }
           
                module = value;

                // Handle new module
                if (module == null)
                {
                    Title = Properties.Resources.ModuleEditor_NewModule;
                }
                else
                {
                    // The title is the module's invariant friendly name, evaluated as an
                    // expression against the current environment.
                    Title = ExpressionCompiler.EvaluateOptionalExpression(UIModule, "UIModuleInvariantFriendlyName", DataContextConnection.DataContext.Environment).ToString();
                }

                // Get the default data context
                DataContextConnection context = module != null ? DataContextConnections.Current.FirstOrDefault(x => x.Name == (string)module.GetMember("SYS_DefaultDataContext")) : null;
                // DefaultContext's setter writes back into the module. Because the handler is
                // hooked only further down, that write does not set HasChanges. Example: a module
                // naming a connection that no longer exists gives an empty DefaultContext, stored
                // in the module as null.
                this.DefaultContext = context != null ? context.Name : string.Empty;

                OnPropertyChanged("UIModule");
                // Raising UIModuleType makes bound readers call its getter, which is where the
                // configuration control for the new module is built.
                OnPropertyChanged("UIModuleType");
                OnPropertyChanged("IsVisibleExpression");
                OnPropertyChanged("IsEnabledExpression");

                // Subscribe new module
                if (module != null)
                {
                    module.PropertyChanged += UIModule_PropertyChanged;
                }
            }
        }

        public string IsVisibleExpression
        {
            get { if (module != null) return (string)module.GetMember("SYS_IsVisibleExpression"); else return null; }
            // Assumes a module is assigned; with none this throws.
            set { module.SetMember("SYS_IsVisibleExpression", value); }
        }

        public string IsEnabledExpression
        {
            get { if (module != null) return (string)module.GetMember("SYS_IsEnabledExpression"); else return null; }
            set { module.SetMember("SYS_IsEnabledExpression", value); }
        }

        public ObservableCollection<Type> UIModuleTypes { get; set; }

        /// <summary>
        /// Names of all current data context connections, rebuilt on each read, as choices for
        /// DefaultContext.
        /// </summary>
        public string[] AvailableDataContextConnections { get { return DataContextConnections.Current.Select(x => x.Name).ToArray(); } }

        /// <summary>
        /// Reading this has a side effect: each read replaces ConfigurationView, so a read can
        /// discard unsaved edits made in the previous control.
        /// </summary>
        public Type UIModuleType
        {
            get
            {
                Lazy<ApplicationModule, ApplicationModuleMetadata> module = null;

                if (UIModule != null)
                {
                    // Matches the export whose full type name equals UIModuleTypeName.
                    // Convert.ToString turns a missing name into an empty string, so nothing
                    // matches and the result is null.
                    module = CompositionCatalog.Current.GetExports<ApplicationModule, ApplicationModuleMetadata>().FirstOrDefault(m => m.Metadata.Type.FullName == Convert.ToString(UIModule.GetMember("UIModuleTypeName")));

                    // A configuration control is built only when the export declares both a view
                    // type and a configuration type.
                    if (module != null && module.Metadata.ApplicationModuleConfigurationViewType != null && module.Metadata.ApplicationModuleConfigurationType != null)
                    {
                        // Any failure here, such as no exported view or a configuration that does
                        // not deserialize, leaves the editor with no configuration control.
                        try
                        {
                            ConfigurationControl view = CompositionCatalog.Current.GetExports(module.Metadata.ApplicationModuleConfigurationViewType, null, null).FirstOrDefault().Value as ConfigurationControl;
                            view.DataContextConnection = DataContextConnection;
                            // The configuration is read from the module's stored data and linked
                            // to the module as its Parent, so OnSave can write it back.
                            ConfigurationViewModel viewModel = ConfigurationViewModel.DeserializeUIModuleConfiguration(UIModule, module.Metadata.ApplicationModuleConfigurationType);
                            viewModel.Parent = UIModule;
                            view.Configuration = viewModel;
                            ConfigurationView = view;
                        }
                        catch {
                            ConfigurationView = null;
                        }
                    }
                    else
                    {
                        ConfigurationView = null;            
                    }
                }
                else
                {
                    ConfigurationView = null;
                }

                return module != null ? module.Metadata.Type : null;
            }
            set
            {
                // A null type is ignored, so the stored type name is never cleared. Otherwise
                // UIModule must be assigned.
                if (value != null)
                {
                    UIModule.SetMember("UIModuleTypeName", value.FullName);
                }
            }
        }

        /// <summary>
        /// Changing the control raises ConfigurationViewChanged, carrying the old and the new
        /// control, before the property notification.
        /// </summary>
        public ConfigurationControl ConfigurationView
        {
            get
            {
                return configurationView;
            }

            private set
            {
                ConfigurationControl old = configurationView;

                // Unsubscribe from previous configuration view
                if (configurationView != null)
                {
                    // Configuration edits go through the same handler as module edits, so they too
                    // set HasChanges. The old control is unhooked first so it stops doing so.
                    configurationView.Configuration.PropertyChanged -= UIModule_PropertyChanged;
                }

                configurationView = value;

                // Subscribe to new configuration view
                if (configurationView != null)
                {
                    configurationView.Configuration.PropertyChanged += UIModule_PropertyChanged;
                }

                OnConfigurationViewChanged(new ModuleEditorConfigurationViewChangedEventArgs(old, value));
                OnPropertyChanged("ConfigurationView");
            }
        }

        public string DefaultContext
        {
            get { return defaultContext; }
            set
            {
                // Assigning the same value does nothing, which avoids writing an unchanged value
                // into the module.
                if (defaultContext != value)
                {
                    defaultContext = value;
                    if (UIModule != null)
                        UIModule.SetMember("SYS_DefaultDataContext", value != string.Empty ? value : null);
                    OnPropertyChanged("DefaultContext");
                }
            }
        }

        #endregion

        #region IViewModel implementation
                
        /// <summary>
        /// The event carries the deleted object's id and its connection. Both must match, so the
        /// same id in another connection leaves this editor open.
        /// </summary>
        public void OnDeleted(Tuple<Guid, DataContextConnection> element)
        {
            // Close this editor when the object of this module is deleted.
            if (module.ObjectUuid == element.Item1 && this.DataContextConnection == element.Item2)
            {
                TriggerClose(this, new EventArgs());
            }
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Remove event subscriptions
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Unsubscribe(OnDeleted);
            if (module != null)
            {
                module.PropertyChanged -= UIModule_PropertyChanged;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Errors from saving are shown in an error dialog and leave HasChanges as it was.
        /// </summary>
        public void SaveModule()
        {
            try
            {
                bool valid = true;

                // Check if module configuration view is valid
                if (ConfigurationView != null)
                {
                    // The control's own validation gates the save; module validation from
                    // Validate(string) is only enforced by the command binding's state.
                    valid = ConfigurationView.Configuration.IsValid;
                }

                // Only if valid, save the new UI module
                if (valid)
                {
                    // Notify configuration view to save configuration into module
                    if (ConfigurationView != null)                    
                        ConfigurationView.OnSave();
                    
                    DataContextConnection.FullDataContext.SaveObject(UIModule);

                    // Tells listeners that the module list changed.
                    EventAggregator.Instance.GetEvent<ModulesChangedEvent>().Publish(null);
                }

                // This line runs even when the configuration was invalid and nothing was saved.
                HasChanges = false;
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        #endregion

        #region Public events
        public delegate void ConfigurationViewChangedHandler(Object source, ModuleEditorConfigurationViewChangedEventArgs args);
        #endregion

        #region Protected methods

        protected void OnConfigurationViewChanged(ModuleEditorConfigurationViewChangedEventArgs eventArgs)
        {
            if (ConfigurationViewChanged != null)
                ConfigurationViewChanged(this, eventArgs);
        }

        /// <summary>
        /// Returns the first error for the named property, or an empty string when there is none.
        /// </summary>
        protected override string Validate(string property)
        {
            string result = string.Empty;

            // A null or empty property name takes this branch, so only the required-field checks
            // run and the expression checks run only when their property is named. The checks are
            // ordered, and only the first missing field is reported.
            if (property == "UIModule" || string.IsNullOrEmpty(property))
            {
                if (UIModule != null)
                {
                    if (string.IsNullOrEmpty(UIModule["UIModuleName"] as string))
                    {
                        result = Properties.Resources.ModuleEditor_NameRequired;
                    }
                    else if (string.IsNullOrEmpty(UIModule["UIModuleInvariantFriendlyName"] as string))
                    {
                        result = Properties.Resources.ModuleEditor_InvariantFriendlyNameRequired;
                    }
                    else if (UIModule["SortOrder"] == null)
                    {
                        result = Properties.Resources.ModuleEditor_SortOrderRequired;
                    }
                    else if (string.IsNullOrEmpty(UIModule["UIModuleTypeName"] as string))
                    {
                        result = Properties.Resources.ModuleEditor_TypeNameRequired;
                    }
                }
            }
            else if (property == null || property == "IsVisibleExpression")
            {                
                // Compiles the visibility expression against the module's entity, expecting a bool
                // result, and reports the first message.
                if (UIModule != null && !string.IsNullOrEmpty(IsVisibleExpression))
                {                    
                    IList<PropertyValidationMessage> messages = new List<PropertyValidationMessage>();
                    ExpressionCompiler.Validate<CompiledExpression<object>, object>(ref messages, "IsVisibleExpression", IsVisibleExpression, UIModule.Entity, typeof(bool), true);
                    
                    if (messages.Any())
                        result = messages.First().ErrorMessage;
                }
            }
            else if (property == null || property == "IsEnabledExpression")
            {
                if (!string.IsNullOrEmpty(IsEnabledExpression) && UIModule != null)
                {
                    IList<PropertyValidationMessage> messages = new List<PropertyValidationMessage>();
                    // Same check for the enabled expression, compiled with a bool result type.
                    ExpressionCompiler.Validate<CompiledExpression<bool>, bool>(ref messages, "IsEnabledExpression", IsEnabledExpression, UIModule.Entity, typeof(bool), true);

                    if (messages.Any())
                        result = messages.First().ErrorMessage;
                }
            }

            return result;
        }        

        #endregion

        #region Privates methods
        
        /// <summary>
        /// Marks the editor dirty and re-raises Error and IsValid so bound views query
        /// Validate(string) again.
        /// </summary>
        private void Validate()
        {
            HasChanges = true;
            OnPropertyChanged("Error");
            OnPropertyChanged("IsValid");
        }

        private void UIModule_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // SelectedItem changes are ignored, so they neither set HasChanges nor trigger
            // revalidation.
            if (e.PropertyName != "SelectedItem") Validate();
        }        

        #endregion
    }
}
