/*
 * Edits one entity of a data model: its properties, relations, validation rules, permissions and
 * triggers, plus their localized texts in a localization grid. Prepare must run first. It sets the
 * connection and, for database or server connections, loads a writable model on a background task;
 * other connections get the data context's own model as read-only. Setting Entity and
 * WriteableModel in either order resolves WriteableEntity, the copy actually edited. Every child
 * element's change events feed the HasChanges flag. The Add and Prompt/Remove methods change
 * WriteableEntity and keep the localization grid rows in step through the Added events. Save
 * validates, writes the model and user localizations, refreshes both and publishes update events.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Trigger = DaldaVia.Data.DataModel.Triggers.Trigger;
using System.Xml.Serialization;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Localization.Default;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.UI.Modules.Administration.LocalizationGrid;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.UI.Modules.Timesheet.Events;
using Telerik.Windows.Controls;
using DaldaVia.Windows.Controls;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// The view model for the model entity editor.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ModelEntityEditorViewModel : DocumentViewModel
    {
        // Backing variables.
        private Model writeableModel;
        /// <summary>
        /// The entity as handed in by the caller; the edits go to writeableEntity, which may be the
        /// same object or the same-named entity of the writable model.
        /// </summary>
        private ModelEntityBase entity;
        /// <summary>
        /// The entity whose collections are changed and saved. Its PropertyChanged handlers, and
        /// those of its children, are attached and detached only in the WriteableEntity setter.
        /// </summary>
        private ModelEntityBase writeableEntity;
        private KeyValuePair<string, string> selectedMenuItem;
        private bool isWriteable;
        private bool modelHasChanged;
        private ObservableCollection<Permission> permissions = new ObservableCollection<Permission>();
        private ModelElement selectedModelElement;
        private LocalizationGridViewModel localizationGridViewModel;
        /// <summary>
        /// Last form expression seen, including its leading "=". It lets a switch from form name
        /// back to expression mode restore the earlier text instead of a bare "=".
        /// </summary>
        private string previousFormExpression;
        /// <summary>
        /// Key of the model's default culture. New rows in the localization grid get their first
        /// text under this key, and Save validates localizations for this culture only.
        /// </summary>
        private string defaultCulture;

        public event EventHandler<DataEventArgs<ModelProperty>> PropertyAdded;

        public event EventHandler<DataEventArgs<Relation>> RelationAdded;

        public event EventHandler<DataEventArgs<Permission>> PermissionAdded;

        public event EventHandler<DataEventArgs<ValidationRule>> ValidationAdded;

        public event EventHandler<DataEventArgs<Trigger>> TriggerAdded;

        /// <summary>
        /// Raised by OnDeleted when the edited entity is deleted on this editor's connection, so
        /// listeners can close the document.
        /// </summary>
        public event EventHandler TriggerClose;

        public ModelEntityEditorViewModel()
        {
            // The keys are what NewCommandBinding matches on. The "Localizations" key has no add
            // branch there, so New does nothing while that page is selected.
            this.MenuItems = new ObservableCollection<KeyValuePair<string, string>>();
            this.MenuItems.Add(new KeyValuePair<string, string>("Properties", Resources.ModelEntityEditor_Properties));
            this.MenuItems.Add(new KeyValuePair<string, string>("Relations", Resources.ModelEntityEditor_Relations));
            this.MenuItems.Add(new KeyValuePair<string, string>("Validations", Resources.ModelEntityEditor_ValidationRules));
            this.MenuItems.Add(new KeyValuePair<string, string>("Permissions", Resources.ModelEntityEditor_Permissions));
            this.MenuItems.Add(new KeyValuePair<string, string>("Triggers", Resources.ModelEntityEditor_Triggers));
            this.MenuItems.Add(new KeyValuePair<string, string>("Localizations", Resources.ModelEntityEditor_Localizations));
            // Starts on the Properties page.
            this.SelectedMenuItem = this.MenuItems.First();

            // Each pair holds an enum value and the text shown for it.
            this.AggregationFunctions = new ObservableCollection<KeyValuePair<DefaultAggregateFunction, string>>();
            this.AggregationFunctions.Add(new KeyValuePair<DefaultAggregateFunction, string>(DefaultAggregateFunction.None, DefaultAggregateFunction.None.ToString()));
            this.AggregationFunctions.Add(new KeyValuePair<DefaultAggregateFunction, string>(DefaultAggregateFunction.Sum, DefaultAggregateFunction.Sum.ToString()));
            this.AggregationFunctions.Add(new KeyValuePair<DefaultAggregateFunction, string>(DefaultAggregateFunction.Average, DefaultAggregateFunction.Average.ToString()));
            this.AggregationFunctions.Add(new KeyValuePair<DefaultAggregateFunction, string>(DefaultAggregateFunction.Min, DefaultAggregateFunction.Min.ToString()));
            this.AggregationFunctions.Add(new KeyValuePair<DefaultAggregateFunction, string>(DefaultAggregateFunction.Max, DefaultAggregateFunction.Max.ToString()));

            this.TriggerExecutionModes = new ObservableCollection<KeyValuePair<TriggerExecutionMode, string>>();
            this.TriggerExecutionModes.Add(new KeyValuePair<TriggerExecutionMode, string>(TriggerExecutionMode.Once, TriggerExecutionMode.Once.ToString()));
            this.TriggerExecutionModes.Add(new KeyValuePair<TriggerExecutionMode, string>(TriggerExecutionMode.OnEverySave, "On every save"));

            this.TriggerExecutionTimes = new ObservableCollection<KeyValuePair<TriggerExecutionTime, string>>();
            this.TriggerExecutionTimes.Add(new KeyValuePair<TriggerExecutionTime, string>(TriggerExecutionTime.OnInsert, "On insert"));
            this.TriggerExecutionTimes.Add(new KeyValuePair<TriggerExecutionTime, string>(TriggerExecutionTime.OnUpdate, "On update"));
            this.TriggerExecutionTimes.Add(new KeyValuePair<TriggerExecutionTime, string>(TriggerExecutionTime.OnDelete, "On delete"));

            this.TriggerTypes = new ObservableCollection<KeyValuePair<TriggerType, string>>();
            this.TriggerTypes.Add(new KeyValuePair<TriggerType, string>(TriggerType.BeforeSave, "Before save"));
            this.TriggerTypes.Add(new KeyValuePair<TriggerType, string>(TriggerType.AfterSave, "After save"));

            // A placeholder title until Entity is set and replaces it with the entity name.
            this.Title = Resources.ModelEntityEditor_NewEntity;

            // isWriteable still has its default of false here, so a new editor starts with no
            // pending changes.
            this.HasChanges = this.IsWriteable;

            this.Lists = new ObservableCollection<string>();
            this.Forms = new ObservableCollection<string>();

            // New adds an element of the kind shown by the selected menu page. Each Add method
            // opens its own modal dialog and adds nothing if the dialog is cancelled.
            this.NewCommandBinding = new CommandBinding(ApplicationCommands.New, (o, e) =>
            {
                // Add a new element to the selected menu item.
                if (this.SelectedMenuItem.Key == "Properties")
                {
                    this.AddProperty();
                }
                else if (this.SelectedMenuItem.Key == "Relations")
                {
                    this.AddRelation();
                }
                else if (this.SelectedMenuItem.Key == "Validations")
                {
                    this.AddValidation();
                }
                else if (this.SelectedMenuItem.Key == "Permissions")
                {
                    this.AddPermission();
                }
                else if (this.SelectedMenuItem.Key == "Triggers")
                {
                    this.AddTrigger();
                }
            },
            (o, e) =>
            {
                // A read-only editor, one whose connection is neither database nor server, cannot
                // add anything.
                e.CanExecute = this.IsWriteable;
            });

            // Delete works on the currently selected element, and CanDeleteElement enables it only
            // for user-owned elements in a writable editor.
            this.DeleteCommandBinding = new CommandBinding(
                DaldaViaCommands.DeleteItem,
                (o, e) =>
                {
                    if (this.SelectedModelElement != null)
                    {
                        this.DeleteElement(this.SelectedModelElement);
                    }
                },
                (o, e) =>
                {
                    e.CanExecute = this.CanDeleteElement();
                });

            // Lets the editor close itself when its entity is deleted elsewhere. OnClosed removes
            // this subscription again.
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Subscribe(OnDeleted);

            // These handlers dereference LocalizationGridViewModel, so it must be assigned before
            // any Add method runs. The Add methods then find the rows these handlers created and
            // seed their default-culture text.
            this.PropertyAdded += (o, e) => { this.LocalizationGridViewModel.AddLocalizer(e.Value.Parent as ModelEntityBase, e.Value); };
            this.RelationAdded += (o, e) => { this.LocalizationGridViewModel.AddLocalizer(e.Value.Parent as ModelEntityBase, e.Value); };
            this.ValidationAdded += (o, e) => { this.LocalizationGridViewModel.AddLocalizer(e.Value.Parent as ModelEntityBase, e.Value); };
            // A permission's localizer row hangs under its owner, which can be the entity, a
            // property or a relation. The visitor picks the AddLocalizer overload that matches the
            // parent's type.
            this.PermissionAdded += (o, e) =>
            {
                e.Value.Parent.Accept(new ModelElementDelegateVisitor()
                {
                    OnModelEntityBase = (modelEntityBase) =>
                    {
                        this.LocalizationGridViewModel.AddLocalizer(modelEntityBase, e.Value);
                    },
                    OnModelProperty = (modelProperty) =>
                    {
                        this.LocalizationGridViewModel.AddLocalizer(modelProperty.Parent as ModelEntityBase, modelProperty, e.Value);
                    },
                    OnRelation = (relation) =>
                    {
                        this.LocalizationGridViewModel.AddLocalizer(relation.Parent as ModelEntityBase, relation, e.Value);
                    }
                });
            };
        }

        public CommandBinding SaveCommandBinding { get; set; }

        public LocalizationGridViewModel LocalizationGridViewModel
        {
            get
            {
                return this.localizationGridViewModel;
            }
            set
            {
                if (this.localizationGridViewModel != value)
                {
                    this.localizationGridViewModel = value;
                    this.OnPropertyChanged("LocalizationGridViewModel");
                }
            }
        }

        /// <summary>
        /// Row of the localization grid for the edited entity, looked up by name. It is null while
        /// the grid or WriteableEntity is missing. PrepareLocalizer raises its change notification.
        /// </summary>
        public RowViewModel EntityLocalizer
        {
            get
            {
                if (this.localizationGridViewModel != null)
                {
                    if (this.WriteableEntity != null)
                    {
                        return this.localizationGridViewModel.Entities
                            .FindItem(this.WriteableEntity.Name);
                    }
                }
                return null;
            }
        }

        public bool DefaultFormNameIsExpression
        {
            get
            {
                // A leading "=" marks the default form name as an expression. For example, "=Code"
                // is an expression, while "Orders" is a plain form name.
                return WriteableEntity != null && WriteableEntity.DefaultFormName != null && WriteableEntity.DefaultFormName.StartsWith("=");
            }
            set
            {
                if (WriteableEntity != null)
                {
                    // An empty or null name counts as true here. Switching an empty name to
                    // expression mode therefore raises no DefaultFormNameIsExpression
                    // notification.
                    var oldPropertyValue = this.DefaultFormNameIsExpression || string.IsNullOrEmpty(WriteableEntity.DefaultFormName);
                    if (value)
                    {
                        // Restores the expression from before the last switch to a form name, or
                        // starts with a bare "=" that the getter of DefaultFormExpression shows as
                        // empty.
                        if (!string.IsNullOrEmpty(previousFormExpression))
                        {
                            WriteableEntity.DefaultFormName = previousFormExpression;
                        }
                        else
                        {
                            WriteableEntity.DefaultFormName = "=";
                        }
                        this.OnPropertyChanged("DefaultFormExpression");
                    }
                    else
                    {
                        if (WriteableEntity != null)
                        {
                            this.previousFormExpression = WriteableEntity.DefaultFormName;
                            // The expression is kept before it is replaced by the first available
                            // form name. That name is null when the entity has no forms.
                            this.WriteableEntity.DefaultFormName = Forms.FirstOrDefault();
                            this.OnPropertyChanged("DefaultFormExpression");
                        }
                    }

                    // Prevent changed events if nothing has changed.
                    if (oldPropertyValue != value)
                    {
                        // Raised only when the flag actually changed. DefaultFormExpression was
                        // already notified above in both branches.
                        this.OnPropertyChanged("DefaultFormNameIsExpression");
                    }
                }
            }
        }

        public string DefaultFormExpression
        {
            get
            {
                if (this.DefaultFormNameIsExpression)
                {
                    // The leading "=" is stripped for display. For example, "=Code" is shown as
                    // "Code".
                    return WriteableEntity.DefaultFormName.Substring(1);
                }
                return string.Empty;
            }
            set
            {
                // Before storing, the value gets the "=" prefix unless it is empty or already has
                // one. For example, "Code" is stored as "=Code", and "" is stored unchanged. The
                // comparison uses the raw value, so "Code" against a stored "=Code" still rewrites
                // it.
                if (WriteableEntity.DefaultFormName != value)
                {
                    if (!string.IsNullOrEmpty(value) && !value.StartsWith("="))
                    {
                        value = "=" + value;
                    }

                    // Storing the value here too means a later switch to a form name and back
                    // restores this expression.
                    previousFormExpression = value;
                    WriteableEntity.DefaultFormName = value;
                    this.OnPropertyChanged("DefaultFormExpression");
                }
            }
        }

        /// <summary>
        /// Set only from the WriteableModel setter, which reads it from the model's default
        /// culture.
        /// </summary>
        public string DefaultCulture
        {
            get { return this.defaultCulture; }
            private set
            {
                this.defaultCulture = value;
                this.OnPropertyChanged("DefaultCulture");
            }
        }

        /// <summary>
        /// Get or set the writeable model.
        /// </summary>
        public Model WriteableModel
        {
            get
            {
                return this.writeableModel;
            }
            set
            {
                // The default culture comes from the model itself, so it is current before any
                // localizer row is seeded.
                this.writeableModel = value;
                if (this.writeableModel != null)
                {
                    this.DefaultCulture = this.writeableModel.GetDefaultCulture().NonPrefixedName;
                }
                this.OnPropertyChanged("WriteableModel");

                // This setter and the Entity setter each resolve WriteableEntity once both values
                // are present, so they may be assigned in either order.
                if (this.WriteableModel == null || this.Entity == null)
                {
                    this.WriteableEntity = null;
                }
                else
                {
                    // Make sure localizers are prepared for the selected entity
                    this.PrepareLocalizer();

                    // Find the editable entity based on the entity in the local model.
                    if (this.WriteableModel.Entities.Contains(this.Entity.Name))
                    {
                        // The writable model has its own instance of the entity, looked up by
                        // name, and that instance becomes the one edited.
                        this.WriteableEntity = this.WriteableModel.Entities[this.Entity.Name];
                    }
                    else
                    {
                        // The entity may have been added here (in case file creation). In that case it is not yet added in the model.
                        // Therefore, we have to add the entity to the model here.
                        this.WriteableModel.Entities.Add(this.Entity);
                        // The added entity is the caller's own object, so from here Entity and
                        // WriteableEntity are the same instance.
                        this.WriteableEntity = this.Entity;
                    }
                }
            }
        }

        /// <summary>
        /// Get or set the entity.
        /// </summary>
        public ModelEntityBase Entity
        {
            get
            {
                return this.entity;
            }
            set
            {
                // The steps below need LocalizationGridViewModel to be non-null, because ResetRows
                // is called on it without a check.
                this.entity = value;
                this.OnPropertyChanged("Entity");

                // Refreshes the culture columns and merged localizers first. It does nothing until
                // both WriteableModel and DataContextConnection are set.
                this.PrepareLocalizer();

                // Rows of a previously shown entity are dropped before the new entity's rows are
                // added.
                this.LocalizationGridViewModel.ResetRows();

                if (this.Entity == null)
                {
                    this.Title = "Entity";
                }
                else
                {
                    // The entity's rows are added and then marked clean, so loading them does not
                    // count as a user edit.
                    this.LocalizationGridViewModel.AddLocalizer(this.Entity);
                    this.LocalizationGridViewModel.ClearDirty();

                    // The entity's row is placed first among the displayed rows, and only when it
                    // is missing, so setting the same entity twice does not add a duplicate row.
                    var entityRowViewModel = this.localizationGridViewModel.Entities.FindItem(this.Entity.Name);
                    if (entityRowViewModel != null && !this.localizationGridViewModel.DisplayRoot.Contains(entityRowViewModel))
                    {
                        this.LocalizationGridViewModel.DisplayRoot.Insert(0, entityRowViewModel);
                    }

                    // The title becomes the entity name. The dirty flag set next is true only for
                    // an entity never saved that is edited in a writable editor. For example,
                    // LastUpdateVersion 0 with IsWriteable true gives true, while version 3 gives
                    // false.
                    this.Title = this.Entity.Name;

                    // Update the dirty state.
                    this.HasChanges = this.Entity.LastUpdateVersion <= 0 && this.IsWriteable;

                    // Names of the List and Form views that target this entity, matched by element
                    // GUID and sorted by name. They are read from the data context's model, not
                    // from the writable model.
                    var lists = base.DataContextConnection.DataContext.Model.EntityViews
                        .Where(view =>
                            view.TypeName == typeof(DaldaVia.Data.DataModel.View.List).ToString() &&
                            view.TargetEntity.ElementGuid == this.Entity.ElementGuid)
                        .OrderBy(l => l.Name).Select(l => l.Name).ToList();
                    var forms = base.DataContextConnection.DataContext.Model.EntityViews
                        .Where(view =>
                            view.TypeName == typeof(DaldaVia.Data.DataModel.View.Form).ToString() &&
                            view.TargetEntity.ElementGuid == this.Entity.ElementGuid)
                        .OrderBy(f => f.Name).Select(f => f.Name).ToList();

                    // Lists and Forms are synced in place rather than replaced, so bindings keep
                    // the same collections. For example, current ["A","B"] and new ["B","C"] add
                    // C, giving ["A","B","C"], and then remove A, giving ["B","C"]. New names are
                    // appended at the end, so the sorted order is not kept.
                    lists.ForEach(v =>
                    {
                        if (!this.Lists.Contains(v)) { this.Lists.Add(v); }
                    });
                    this.Lists.Where(l => !lists.Contains(l)).ToList().ForEach(l => { this.Lists.Remove(l); });
                    forms.ForEach(v =>
                    {
                        if (!this.Forms.Contains(v)) { this.Forms.Add(v); }
                    });
                    this.Forms.Where(f => !forms.Contains(f)).ToList().ForEach(f => { this.Forms.Remove(f); });
                }

                // Unlike the WriteableModel setter, this path does not add a missing entity to the
                // model.
                if (this.WriteableModel != null && this.Entity != null)
                {
                    // Find the editable entity based on the entity in the local model.
                    if (this.WriteableModel.Entities.Contains(this.Entity.Name))
                    {
                        this.WriteableEntity = this.WriteableModel.Entities[this.Entity.Name];
                    }
                    else
                    {
                        // A non-system entity that is not part of the writeable model
                        // is edited directly.
                        if (!this.Entity.IsSystemElement)
                        {
                            // This edits the caller's object itself, outside the writable model.
                            this.WriteableEntity = this.Entity;
                        }
                        else
                        {
                            // A system entity absent from the writable model gets no writable
                            // copy, so the Add methods and Save have nothing to work on.
                            this.WriteableEntity = null;
                        }
                    }
                }
                else
                {
                    // WriteableModel or Entity is null, so empty the writeable entity.
                    this.WriteableEntity = null;
                    // Returns before UpdatePermissions, so the permission list is not rebuilt on
                    // this path.
                    return;
                }

                // Rebuilds the flat permission list from the resolved entity.
                this.UpdatePermissions();
            }
        }

        public ModelEntityBase WriteableEntity
        {
            get
            {
               return this.writeableEntity;
            }
            set
            {
                // Handlers are detached from every element of the outgoing entity: the entity, its
                // properties, relations, validation rules, permissions and triggers, and the
                // permissions of its properties and relations. Elements that are no longer in
                // those collections keep their handlers.
                if (writeableEntity != null)
                {
                    this.WriteableEntity.PropertyChanged -= this.WriteableEntity_PropertyChanged;

                    this.WriteableEntity.Properties.ToList().ForEach(p => { p.PropertyChanged -= this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Relations.ToList().ForEach(r => { r.PropertyChanged -= this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.ValidationRules.ToList().ForEach(v => { v.PropertyChanged -= this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Permissions.ToList().ForEach(i => { i.PropertyChanged -= this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Triggers.ToList().ForEach(p => { p.PropertyChanged -= this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Properties.SelectMany(ep => ep.Permissions).ToList().ForEach(i => { i.PropertyChanged -= this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Relations.SelectMany(ep => ep.Permissions).ToList().ForEach(i => { i.PropertyChanged -= this.WriteableEntity_PropertyChanged; });
                }

                // The field is assigned before notifying, because handlers of that notification
                // read the property.
                writeableEntity = value;
                this.OnPropertyChanged("WriteableEntity");

                // Validate runs whenever any of these elements changes, except on DataType
                // changes. Elements added later are hooked by the Add method that creates them.
                if (this.WriteableEntity != null)
                {
                    this.WriteableEntity.PropertyChanged += this.WriteableEntity_PropertyChanged;
                    
                    this.WriteableEntity.Properties.ToList().ForEach(p => { p.PropertyChanged += this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Relations.ToList().ForEach(r => { r.PropertyChanged += this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.ValidationRules.ToList().ForEach(v => { v.PropertyChanged += this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Permissions.ToList().ForEach(i => { i.PropertyChanged += this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Triggers.ToList().ForEach(p => { p.PropertyChanged += this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Properties.SelectMany(ep => ep.Permissions).ToList().ForEach(i => { i.PropertyChanged += this.WriteableEntity_PropertyChanged; });
                    this.WriteableEntity.Relations.SelectMany(ep => ep.Permissions).ToList().ForEach(i => { i.PropertyChanged += this.WriteableEntity_PropertyChanged; });

                    // The flat permission list, the default form bindings and the localizer all
                    // depend on the entity, so each is refreshed for the new one.
                    this.UpdatePermissions();

                    this.OnPropertyChanged("DefaultFormNameIsExpression");
                    this.OnPropertyChanged("DefaultFormExpression");

                    // The entity may have changed, so update the localizer
                    this.PrepareLocalizer();
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<string, string>> MenuItems { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<KeyValuePair<DefaultAggregateFunction, string>> AggregationFunctions { get; private set; }

        /// <summary>
        /// Gets the list of lists.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> Lists { get; private set; }

        /// <summary>
        /// Gets the list of forms.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<string> Forms { get; private set; }

        /// <summary>
        /// Get or set the selected menu item.
        /// </summary>
        public KeyValuePair<string, string> SelectedMenuItem
        {
            get
            {
                return this.selectedMenuItem;
            }
            set
            {
                this.selectedMenuItem = value;
                this.OnPropertyChanged("SelectedMenuItem");
            }
        }

        public ModelElement SelectedModelElement
        {
            get { return this.selectedModelElement; }
            set
            {
                this.selectedModelElement = value;
                this.OnPropertyChanged("SelectedModelElement");
            }
        }

        /// <summary>
        /// True only for database or server connections, which have a writable model loaded. It
        /// also decides whether edits mark the document as changed.
        /// </summary>
        public bool IsWriteable
        {
            get
            {
                return this.isWriteable;
            }
            private set
            {
                this.isWriteable = value;
                this.OnPropertyChanged("IsWriteable");
            }
        }

        /// <summary>
        /// Set to true by OnModelHasChanged and back to false after a successful Save.
        /// </summary>
        public bool ModelHasChanged
        {
            get
            {
                return this.modelHasChanged;
            }
            set
            {
                this.modelHasChanged = value;
                this.OnPropertyChanged("ModelHasChanged");
            }
        }

        public ObservableCollection<KeyValuePair<TriggerExecutionMode, string>> TriggerExecutionModes { get; private set; }

        public ObservableCollection<KeyValuePair<TriggerExecutionTime, string>> TriggerExecutionTimes { get; private set; }

        public ObservableCollection<KeyValuePair<TriggerType, string>> TriggerTypes { get; private set; }

        /// <summary>
        /// Gets the command binding for deleting an element.
        /// </summary>
        public CommandBinding DeleteCommandBinding { get; private set; }

        /// <summary>
        /// Gets the command binding for creating a new property.
        /// </summary>
        public CommandBinding NewCommandBinding { get; private set; }

        /// <summary>
        /// Gets the permission list.
        /// </summary>
        public ObservableCollection<Permission> Permissions
        {
            get
            {
                return this.permissions;
            }
        }

        /// <summary>
        /// Prepares the ViewModel.
        /// </summary>
        /// <param name="dcc">The data context connection to use.</param>
        public void Prepare(DataContextConnection dcc)
        {
            // The connection must be set first, because PrepareLocalizer and the model loading
            // below read it.
            this.DataContextConnection = dcc;

            // Only server contexts (database and server connections, as in the object explorer) load a
            // separate writable model. Every other connection shows the data context's own model read-only.
            if (this.DataContextConnection.ConnectionType == ConnectionType.Database || this.DataContextConnection.ConnectionType == ConnectionType.Server)
            {
                // Shows a loading job until the model arrives. RemoveJob is called both on success
                // and in the fault continuation.
                this.AddJob(Resources.LoadingModel);

                // The writable model is fetched off the UI thread. Assigning it goes through
                // Dispatcher.Invoke, because its setter raises bindings and touches the
                // localization grid.
                Task.Factory.StartNew(() =>
                    {
                        var model = this.DataContextConnection.FullDataContext.GetWritableModel();

                        this.Dispatcher.Invoke(new Action(() =>
                            {
                                this.WriteableModel = model;

                                // Prepare localizations for the model
                                var manager = new DefaultLocalizationManager();
                                DefaultLocalizationManager.GetApplicationLocalizations(this.DataContextConnection.DataContext);
                                DefaultLocalizationManager.GetUserLocalizations(this.DataContextConnection.DataContext);

                                this.RemoveJob(Resources.LoadingModel);
                            }));
                    }).ContinueWith(t =>
                    {
                        // Runs only when the task faults, for example when GetWritableModel or the
                        // dispatched assignment throws. It runs on the synchronization context
                        // captured when Prepare is called, so Prepare is expected on the UI
                        // thread.
                        this.RemoveJob(Resources.LoadingModel);
                        Exception exception = t.Exception.InnerException;
                        Logger.Write(LogLevel.Error, exception);
                        ErrorDialog.ShowErrorMessage(exception);
                    }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());

                // Set right away, before the background load finishes, so the editor counts as
                // writable while WriteableModel is still null.
                this.IsWriteable = true;
            }
            else
            {
                // Other connection types edit nothing. They show the data context's model with
                // IsWriteable false, so every HasChanges assignment tied to IsWriteable stays
                // false.
                this.WriteableModel = this.DataContextConnection.DataContext.Model;
                this.IsWriteable = false;
            }

            // On the asynchronous path the model is usually still null here, so this returns
            // without work. The WriteableModel and WriteableEntity setters call it again once the
            // model exists.
            this.PrepareLocalizer();
        }

        public override void OnClosed()
        {
            base.OnClosed();

            // Removing the subscription stops the aggregator from holding and calling this closed
            // editor.
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Unsubscribe(OnDeleted);

            if (this.LocalizationGridViewModel != null)
            {
                this.LocalizationGridViewModel.PropertyChanged -= this.LocalizationGridViewModel_PropertyChanged;
            }
        }

        public bool CanDeleteElement()
        {
            // Only elements with User ownership can be deleted, and only while something is
            // selected in a writable editor.
            return this.IsWriteable && this.SelectedModelElement != null && this.SelectedModelElement.Ownership == Ownership.User;
        }

        /// <summary>
        /// Deletes the given element.
        /// </summary>
        /// <param name="element">The element.</param>
        public void DeleteElement(ModelElement element)
        {
            if (element == null)
                throw new ArgumentNullException("element");

            if (element != null)
            {
                // The visitor sends the element to the prompt for its kind. Properties and
                // relations ask ModelDeleteElementDialog first, then all kinds ask for
                // confirmation, and only then is the element removed.
                element.Accept(new ModelElementDelegateVisitor()
                {
                    OnModelProperty = this.PromptDeleteProperty,
                    OnRelation = this.PromptDeleteRelation,
                    OnValidationRule = this.PromptDeleteValidationRule,
                    OnPermission = this.PromptDeletePermission,
                    OnTrigger = this.PromptDeleteTrigger
                });

                // This runs as soon as the prompt has started, independent of the user's later
                // answer in the dialogs.
                this.HasChanges = this.IsWriteable;
            }
        }

        public void ConfirmDelete(Action confirmedAction)
        {
            RadWindow.Confirm(new DialogParameters
            {
                Header = Resources.ModelEntityEditor_ConfirmDeleteTitle,
                Content = Resources.ModelEntityEditor_ConfirmDeleteDescription,
                Closed = (s, e) =>
                {
                    // The action runs only when the dialog result is true. Closing the dialog
                    // without an answer gives null and does nothing.
                    if (e.DialogResult.HasValue)
                        if (e.DialogResult.Value)
                            confirmedAction();
                }
            });
        }

        public void OnDeleted(Tuple<Guid, DataContextConnection> element)
        {
            // Both the GUID and the connection must match, so the same entity deleted through
            // another connection leaves this editor open.
            if (element.Item1 == this.Entity.ElementGuid && this.DataContextConnection == element.Item2)
            {
                // Here we perform the same action as if the document should close
                // because the entity the document depends on has been deleted
                // All listeners should then fix this themselves
                TriggerClose.Invoke(this, new EventArgs());
            }
        }

        public void PromptDeleteProperty(ModelProperty property)
        {
            // When the first dialog returns false, nothing is asked or removed.
            if (!ModelDeleteElementDialog.Show()) return;

            ConfirmDelete(() =>
            {
                this.RemoveProperty(property);
            });
        }

        public void RemoveProperty(ModelProperty property)
        {
            this.WriteableEntity.Properties.Remove(property);
            // The localizer row is removed under Entity, while the property itself is removed from
            // WriteableEntity. Relations and validation rules below follow the same pattern.
            LocalizationGridViewModel.RemoveLocalizer(this.Entity, property);
        }

        public void PromptDeleteRelation(Relation relation)
        {
            if (!ModelDeleteElementDialog.Show()) return;

            ConfirmDelete(() =>
            {
                this.RemoveRelation(relation);
            });
        }

        public void RemoveRelation(Relation relation)
        {
            this.WriteableEntity.Relations.Remove(relation);
            LocalizationGridViewModel.RemoveLocalizer(this.Entity, relation);
        }

        public void PromptDeleteValidationRule(ValidationRule validationRule)
        {
            ConfirmDelete(() =>
            {
                this.RemoveValidationRule(validationRule);
            });
        }

        public void RemoveValidationRule(ValidationRule validationRule)
        {
            this.WriteableEntity.ValidationRules.Remove(validationRule);
            LocalizationGridViewModel.RemoveLocalizer(this.Entity, validationRule);
        }

        public void PromptDeletePermission(Permission permission)
        {
            ConfirmDelete(() =>
            {
                this.RemovePermission(permission);
            });
        }

        public void RemovePermission(Permission permission)
        {
            // The permission is removed from whichever element owns it. Entity-level rows are
            // keyed by that entity, while property and relation rows are keyed by WriteableEntity.
            permission.Parent.Accept(new ModelElementDelegateVisitor()
            {
                OnModelEntityBase = (modelEntity) =>
                    {
                        modelEntity.Permissions.Remove(permission);
                        LocalizationGridViewModel.RemoveLocalizer(modelEntity, permission);
                    },
                OnModelProperty = (modelProperty) =>
                    {
                        modelProperty.Permissions.Remove(permission);
                        LocalizationGridViewModel.RemoveLocalizer(this.WriteableEntity, modelProperty, permission);
                    },
                OnRelation = (relation) =>
                    {
                        relation.Permissions.Remove(permission);
                        LocalizationGridViewModel.RemoveLocalizer(this.WriteableEntity, relation, permission);
                    }
            });

            // Also drops it from the flat list bound to the permissions page, which
            // UpdatePermissions built.
            this.Permissions.Remove(permission);
        }

        public void PromptDeleteTrigger(Trigger trigger)
        {
            this.ConfirmDelete(() => 
                {
                    this.RemoveTrigger(trigger);
                });
        }

        public void RemoveTrigger(Trigger trigger)
        {
            // Triggers have no localizer rows, since TriggerAdded has no grid handler, so only the
            // collection is changed.
            this.WriteableEntity.Triggers.Remove(trigger);
        }

        /// <summary>
        /// Adds a new property.
        /// </summary>
        public void AddProperty()
        {
            try
            {
                // The dialog content comes from the composition catalog and is told which entity
                // the new property belongs to, before the dialog is shown modally.
                var newProperty = CompositionCatalog.Current.GetExportedValue<CreateDialogs.NewModelEntityProperty>();
                newProperty.Model.ModelEntity = this.WriteableEntity;

                var dialogWindow = new ModalWindow()
                {
                    Width = 500,
                    Height = 350,
                    Content = newProperty
                };

                dialogWindow.ShowDialog();

                if (dialogWindow.DialogResult.HasValue && dialogWindow.DialogResult.Value)
                {
                    try
                    {
                        // An InvalidCastException anywhere in this block is swallowed. HasChanges
                        // is still set below, even when no property was added.
                        var modelProperty = newProperty.Model.CreateSelectedInstance();
                        modelProperty.PropertyChanged += this.WriteableEntity_PropertyChanged;
                        this.WriteableEntity.Properties.Add(modelProperty);
                        this.SelectedModelElement = modelProperty;
                        // The PropertyAdded handler creates the property's localizer row, so it
                        // must be raised before the row lookup that follows.
                        this.OnPropertyAdded(modelProperty);

                        var entityRow = this.LocalizationGridViewModel.FindRow(RowType.Entity, this.Entity.Name);
                        if (entityRow != null)
                        {
                            var propertyRow = this.LocalizationGridViewModel.FindRow(entityRow, RowType.EntityProperty, modelProperty.Name);
                            if (propertyRow != null)
                            {
                                // Seeds the default-culture text with the friendly name entered in
                                // the dialog, so the new property has a localized label right
                                // away.
                                propertyRow.UserLocalizer[this.DefaultCulture] = modelProperty.InvariantFriendlyName;
                            }
                        }
                    }
                    catch (InvalidCastException)
                    {
                    }

                    this.HasChanges = this.IsWriteable;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Adds a new relation.
        /// </summary>
        public void AddRelation()
        {
            try
            {
                // The relation dialog gets the whole writable model rather than only this entity.
                var relationPage = CompositionCatalog.Current.GetExportedValue<CreateDialogs.NewModelEntityRelation>();
                relationPage.Model.WriteableModel = this.WriteableModel;

                var dialogWindow = new ModalWindow()
                {
                    Width = 600,
                    Height = 380,
                    Content = relationPage
                };

                dialogWindow.ShowDialog();

                if (dialogWindow.DialogResult.HasValue && dialogWindow.DialogResult.Value)
                {
                    // The relation is hooked, added and announced before its localizer rows are
                    // filled, because the RelationAdded handler is what creates those rows.
                    var relation = relationPage.Model.CreateRelationInstance();
                    relation.PropertyChanged += this.WriteableEntity_PropertyChanged;
                    this.WriteableEntity.Relations.Add(relation);
                    this.SelectedModelElement = relation;
                    this.OnRelationAdded(relation);

                    this.HasChanges = this.IsWriteable;

                    var entityRow = this.LocalizationGridViewModel.FindRow(RowType.Entity, this.Entity.Name);
                    if (entityRow != null)
                    {
                        var relationRow = this.LocalizationGridViewModel.FindRow(entityRow, RowType.EntityRelation, relation.Name);
                        if (relationRow != null)
                        {
                            relationRow.UserLocalizer[this.DefaultCulture] = relationPage.Model.InvariantFriendlyName;

                            // First throws when no child row has this key. The outer catch then
                            // logs and shows the error, after the relation has already been added.
                            var backreferenceRow = relationRow.Items.First(i => i.Key == "BackReferenceName");
                            if (backreferenceRow != null)
                            {
                                backreferenceRow.UserLocalizer[this.DefaultCulture] = relationPage.Model.InvariantFriendlyBackReferenceName;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        public void AddValidation()
        {
            try
            {
                // Same flow as AddRelation: a modal dialog, then on OK create, hook, add, select,
                // announce, and seed the localizer.
                var validationPage = CompositionCatalog.Current.GetExportedValue<CreateDialogs.NewModelEntityValidation>();
                validationPage.Model.WriteableEntity = this.WriteableEntity;

                var dialogWindow = new ModalWindow()
                {
                    Width = 600,
                    Height = 450,
                    Content = validationPage
                };

                dialogWindow.ShowDialog();

                if (dialogWindow.DialogResult.HasValue && dialogWindow.DialogResult.Value)
                {
                    var validation = validationPage.Model.CreateValidationRuleInstance();
                    validation.PropertyChanged += this.WriteableEntity_PropertyChanged;
                    this.WriteableEntity.ValidationRules.Add(validation);
                    this.SelectedModelElement = validation;
                    OnValidationRuleAdded(validation);

                    this.HasChanges = this.IsWriteable;

                    var entityRow = this.LocalizationGridViewModel.FindRow(RowType.Entity, this.Entity.Name);
                    if (entityRow != null)
                    {
                        var validationRow = this.LocalizationGridViewModel.FindRow(entityRow, RowType.EntityValidationRule, validation.Name);
                        if (validationRow != null)
                        {
                            // Only the error message of the rule is localized, and it is seeded
                            // with the message entered in the dialog.
                            var messageRow = validationRow.Items.FirstOrDefault(i => i.Key == "ErrorMessage");
                            if (messageRow != null)
                            {
                                messageRow.UserLocalizer[this.DefaultCulture] = validationPage.Model.Message;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        public void AddPermission()
        {
            try
            {
                // Every new permission starts with AccessType None and this condition expression.
                // The entered name is used as its name, friendly name and message.
                const string defaultCondition = "'Admin' In Set('CurrentUserRoles', 'Code')";
                var page = CompositionCatalog.Current.GetExportedValue<CreateDialogs.NewModelEntityPermission>();
                page.Model.ModelEntity = this.WriteableEntity;

                var scenarioDialog = new ModalWindow()
                {
                    Width = 500,
                    Height = 300,
                    Content = page
                };

                scenarioDialog.ShowDialog();

                if (scenarioDialog.DialogResult.HasValue && scenarioDialog.DialogResult.Value)
                {
                    Permission newPermission = new Data.Security.Permission
                        {
                            Name = page.Model.PermissionName,
                            InvariantFriendlyName = page.Model.PermissionName,
                            AccessType = PermissionType.None,
                            Condition = defaultCondition,
                            Message = page.Model.PermissionName
                        };

                    // Without a selected parent, the permission is attached to no element in the
                    // model, so nothing is added.
                    if (page.Model.SelectedParent != null)
                    {
                        // The dialog's selected parent decides where the permission lives: on the
                        // entity, on one of its properties or on one of its relations.
                        page.Model.SelectedParent.Accept(new ModelElementDelegateVisitor()
                            {
                                OnModelEntityBase = (modelEntityBase) =>
                                {
                                    modelEntityBase.Permissions.Add(newPermission);
                                },
                                OnModelProperty = (modelProperty) =>
                                {
                                    modelProperty.Permissions.Add(newPermission);
                                },
                                OnRelation = (relation) =>
                                {
                                    relation.Permissions.Add(newPermission);
                                }
                            });
                    }
                    else
                    {
                        // Without a parent the method leaves before hooking or announcing, so the
                        // permission list and HasChanges stay as they were.
                        return;
                    }

                    // The permission is hooked and added to the flat list here. The
                    // PermissionAdded handler then adds its localizer row under the right parent.
                    newPermission.PropertyChanged += this.WriteableEntity_PropertyChanged;
                    this.Permissions.Add(newPermission);

                    this.SelectedModelElement = newPermission;
                    this.OnPermissionAdded(newPermission);

                    this.HasChanges = this.IsWriteable;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        public void AddTrigger()
        {
            try
            {
                var newTrigger = CompositionCatalog.Current.GetExportedValue<CreateDialogs.NewModelEntityTrigger>();
                newTrigger.Model.ModelEntity = this.WriteableEntity;

                var dialogWindow = new ModalWindow()
                {
                    Width = 500,
                    Height = 350,
                    Content = newTrigger
                };

                dialogWindow.ShowDialog();

                if (dialogWindow.DialogResult.HasValue && dialogWindow.DialogResult.Value)
                {
                    try
                    {
                        var trigger = newTrigger.Model.CreateSelectedInstance();
                        trigger.PropertyChanged += this.WriteableEntity_PropertyChanged;
                        // Like AddProperty, an InvalidCastException while creating the trigger is
                        // swallowed, and HasChanges is still set.
                        this.WriteableEntity.Triggers.Add(trigger);
                        this.SelectedModelElement = trigger;
                        this.OnTriggerAdded(trigger);
                    }
                    catch (InvalidCastException)
                    {
                    }

                    this.HasChanges = this.IsWriteable;
                }
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Save changes to the data context.
        /// </summary>
        public override void Save()
        {
            // Nothing is saved for a read-only editor, during a running save, or when no writable
            // entity has been resolved.
            if (this.IsWriteable && !this.IsSaving && this.WriteableEntity != null)
            {
                // Entity-level errors stop the save before IsSaving is set, so no reset is needed
                // on this path.
                if (!string.IsNullOrEmpty(this.WriteableEntity.Error))
                {
                    ErrorDialog.ShowErrorMessage(Resources.ModelEntityEditor_ErrorTitle, this.WriteableEntity.Error);
                    return;
                }

                this.IsSaving = true;
                try
                {
                    // Localizations are checked for the default culture only, against both the
                    // application and the user localizers. Only the first message found is shown.
                    List<string> cultures = new List<string>();
                    cultures.Add(DefaultCulture);
                    ModelLocalizationValidator validation = new ModelLocalizationValidator(
                        this.LocalizationGridViewModel.ApplicationSpecificLocalizer, cultures, this.localizationGridViewModel.UserSpecificLocalizer);

                    validation.Validate(this.WriteableEntity);
                    if (validation.Result.Count > 0)
                    {
                        ErrorDialog.ShowMessage(validation.Result.First(), null);
                        this.IsSaving = false;
                        return;
                    }

                    // Save the model.
                    this.DataContextConnection.FullDataContext.SaveModel(this.WriteableModel);

                    // Refresh the model
                    this.DataContextConnection.FullDataContext.RefreshModel();

                    // Save user localisations
                    DefaultLocalizationManager.SaveDirtyUserLocalizations(
                        this.DataContextConnection.FullDataContext, LocalizationGridViewModel.UserSpecificLocalizer);
                    // The order matters here. The model is saved and refreshed first, then dirty
                    // user localizations are saved and the grid marked clean. After that the data
                    // context's localizer is reloaded, and finally the other modules are told
                    // through the aggregator.
                    LocalizationGridViewModel.ClearDirty();

                    // Refresh the localizations
                    this.DataContextConnection.DataContext.Localizer.PrepareLocalizations(this.DataContextConnection.FullDataContext);

                    // Publish an event about the updated model
                    EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(this.DataContextConnection.DataContext.Model);
                    EventAggregator.Instance.GetEvent<LocalizationUpdatedEvent>().Publish(null);

                    // Both flags are cleared only after every step succeeded. After a failure they
                    // stay set, so the user can save again.
                    this.ModelHasChanged = false;
                    this.HasChanges = false;
                }
                catch (InvalidOperationException ex)
                {
                    // Shows the inner exception when there is one, because it carries the
                    // underlying cause.
                    if (ex.InnerException != null)
                        ErrorDialog.ShowErrorMessage(ex.InnerException);
                    else
                        ErrorDialog.ShowErrorMessage(ex);
                }
                catch (AbstractSyntaxException ex)
                {
                    // Parse errors in expressions show the message together with the offending
                    // input. For example, "Unexpected token in expression \"=Code(\"".
                    ErrorDialog.ShowErrorMessage(string.Format("{0} in expression \"{1}\"", ex.FriendlyMessge, ex.Input), ex.ToString());
                }
                catch (Exception ex)
                {
                    ErrorDialog.ShowErrorMessage(ex);
                }
                finally
                {
                    // Always clears IsSaving, so an exception cannot leave the editor stuck in a
                    // saving state.
                    this.IsSaving = false;
                }
            }
        }

        protected override void OnModelHasChanged()
        {
            base.OnModelHasChanged();

            // The flag is set through Dispatcher.Invoke, so its change notification is raised on
            // the UI thread, whatever thread calls this.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.ModelHasChanged = true;
            }));
        }

        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;

            // Only whole-object validation, with a null or empty name, and DefaultFormExpression
            // are checked here. The entity's error for DefaultFormName is shown on the expression
            // field, because the UI edits that name through DefaultFormExpression.
            if (String.IsNullOrEmpty(property) || property == "DefaultFormExpression")
            {
                if (this.WriteableEntity != null)
                {
                    IList<PropertyValidationMessage> messages = new List<PropertyValidationMessage>();
                    this.WriteableEntity.Validate(ref messages, false);

                    var message = messages.FirstOrDefault(x => x.PropertyName == "DefaultFormName");
                    if (message != null)
                    {
                        errorMessage = message.ErrorMessage;
                    }
                }
            }

            return errorMessage;
        }

        /// <summary>
        /// Called when a property has been added.
        /// </summary>
        /// <param name="newProperty">The added property.</param>
        private void OnPropertyAdded(ModelProperty newProperty)
        {
            // The null checks in these raisers matter only if the handlers attached in the
            // constructor were removed, since those normally keep every Added event non-null.
            if (this.PropertyAdded != null)
            {
                this.PropertyAdded(this, new DataEventArgs<ModelProperty>(newProperty));
            }
        }

        /// <summary>
        /// Called when a relation has been added.
        /// </summary>
        /// <param name="relation">The added relation.</param>
        private void OnRelationAdded(Relation relation)
        {
            if (RelationAdded != null)
            {
                RelationAdded(this, new DataEventArgs<Relation>(relation));
            }
        }

        /// <summary>
        /// Called when a permission has been added.
        /// </summary>
        /// <param name="permission">The permission element.</param>
        private void OnPermissionAdded(Permission permission)
        {
            if (PermissionAdded != null)
            {
                PermissionAdded(this, new DataEventArgs<Permission>(permission));
            }
        }

        /// <summary>
        /// Called when a validation has been added.
        /// </summary>
        /// <param name="validationRule">The validation element.</param>
        private void OnValidationRuleAdded(ValidationRule validationRule)
        {
            if (ValidationAdded != null)
            {
                this.ValidationAdded(this, new DataEventArgs<ValidationRule>(validationRule));
            }
        }

        private void OnTriggerAdded(Trigger newTrigger)
        {
            if (this.TriggerAdded != null)
            {
                TriggerAdded(this, new DataEventArgs<Trigger>(newTrigger));
            }
        }

        /// <summary>
        /// Validates the entity.
        /// </summary>
        private void Validate()
        {
            // A writable editor treats any element change as pending. A read-only one counts only
            // dirty localization rows. For example, IsWriteable false with Dirty true gives true.
            this.HasChanges = this.IsWriteable || this.LocalizationGridViewModel.Dirty;

            OnPropertyChanged("Error");
            OnPropertyChanged("IsValid");
        }

        private void UpdatePermissions()
        {
            // Rebuilt from scratch each time, so deletions made outside this editor do not linger
            // in the list.
            Permissions.Clear();

            // Prefers the writable copy, and falls back to the caller's entity when no copy was
            // resolved.
            ModelEntityBase entity = this.WriteableEntity != null ? this.WriteableEntity : this.entity;
            if (entity != null)
            {
                // Collects entity-level permissions and those of every property and relation into
                // one list. Union skips a permission that would appear twice.
                foreach (Permission p in entity.Permissions.Union(entity.Properties.SelectMany(ep=>ep.Permissions)).Union(entity.Relations.SelectMany(rp=>rp.Permissions)))
                {
                    Permissions.Add(p);
                }
            }
        }

        /// <summary>
        /// Called when the writeable entity has changed.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void WriteableEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Changes to DataType do not trigger validation. Every other change recomputes
            // HasChanges and raises Error and IsValid.
            if (e.PropertyName != "DataType")
                this.Validate();
        }

        private void PrepareLocalizer()
        {
            // Needs both the model, for its cultures, and the connection, to load localizations.
            // Until then the call does nothing, which is why several setters call it again.
            if (this.WriteableModel != null && this.DataContextConnection != null)
            {
                // One grid column per culture of the writable model, rebuilt so cultures added or
                // removed there show up.
                this.LocalizationGridViewModel.Cultures.Clear();
                foreach (var culture in this.WriteableModel.Cultures)
                {
                    this.LocalizationGridViewModel.Cultures.Add(new CultureColumn(culture.NonPrefixedName, culture.InvariantFriendlyName));
                }

                // Application and user localizations are loaded from the full data context and
                // merged into the grid.
                var appLocalizer = DefaultLocalizationManager.GetApplicationLocalizations(this.DataContextConnection.FullDataContext);
                var userLocalizer = DefaultLocalizationManager.GetUserLocalizations(this.DataContextConnection.FullDataContext);
                this.LocalizationGridViewModel.MergeLocalizer(appLocalizer, userLocalizer);

                // Detaching before attaching keeps a single subscription, even though this method
                // runs many times.
                this.LocalizationGridViewModel.PropertyChanged -= this.LocalizationGridViewModel_PropertyChanged;
                this.LocalizationGridViewModel.PropertyChanged += this.LocalizationGridViewModel_PropertyChanged;

                // The grid may now hold a row for the entity, so bindings re-read EntityLocalizer.
                OnPropertyChanged("EntityLocalizer");
            }
        }

        private void LocalizationGridViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Dirty changes in the grid flow into HasChanges through Validate, so localization
            // edits alone also make the document count as changed.
            if (e.PropertyName == "Dirty")
            {
                this.Validate();
            }
        }
    }
}
