/*
 * Shows entity objects of one model entity in a templated list with save, delete and add commands,
 * loading them with a query built from the entity name, condition and sort order. It loads on the
 * first Loaded event after both a data context connection and an entity name are set; ReloadData
 * runs the query asynchronously and swaps in a new Items collection only when the query completes.
 * Save validates the changed items, sends them together in one change tracker, then reloads and
 * publishes a data-updated event. Delete drops an unsaved item locally or hands a saved one to a
 * delete event, reloading once it completes. Error and HasError carry the first validation or save
 * message to the template.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Tracing;
using DaldaVia.Windows.Controls.Reporting;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// NonShared gives each composition request its own list; the metadata links the part to
    /// NamedFormListConfiguration, which LoadConfiguration expects.
    /// </summary>
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [DaldaVia.UI.Common.Modularity.ApplicationPartMetadata(Type = typeof(NamedFormList), ApplicationPartConfigurationType = typeof(NamedFormListConfiguration), InvariantFriendlyName = "Named Form List for Model Entity")]
    public class NamedFormList : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        /// Dependency properties let the control template and bindings read these values; only
        /// Error registers a change callback, which keeps HasError in step with it.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(string), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty ModelEntityNameProperty = DependencyProperty.Register("ModelEntityName", typeof(string), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty FormNameProperty = DependencyProperty.Register("FormName", typeof(string), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty SortOrderProperty = DependencyProperty.Register("SortOrder", typeof(string), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(ObservableCollection<EntityObject>), typeof(NamedFormList), new PropertyMetadata(null));
        /// <summary>
        /// The footer is shown by default, and new items go to the end of the list unless
        /// InsertNewItemAtTop is set.
        /// </summary>
        public static readonly DependencyProperty ShowFooterProperty = DependencyProperty.Register("ShowFooter", typeof(bool), typeof(NamedFormList), new PropertyMetadata(true));
        public static readonly DependencyProperty InsertNewItemAtTopProperty = DependencyProperty.Register("InsertNewItemAtTop", typeof(bool), typeof(NamedFormList), new PropertyMetadata(false));
        /// <summary>
        /// The command properties have private setters; the constructor creates each command once
        /// and the template binds to them.
        /// </summary>
        public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register("SaveCommand", typeof(DelegateCommand), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register("DeleteCommand", typeof(DelegateCommand), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register("AddCommand", typeof(DelegateCommand), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty SaveContentProperty = DependencyProperty.Register("SaveContent", typeof(object), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty DeleteContentProperty = DependencyProperty.Register("DeleteContent", typeof(object), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty AddContentProperty = DependencyProperty.Register("AddContent", typeof(object), typeof(NamedFormList), new PropertyMetadata(null));
        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register("Error", typeof(string), typeof(NamedFormList), new PropertyMetadata(null, OnErrorChanged));
        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register("HasError", typeof(bool), typeof(NamedFormList), new PropertyMetadata(false));
        /// <summary>
        /// DefaultValues are written onto every object that Add creates; the constructor starts it
        /// as an empty dictionary so Add can enumerate it without a null check.
        /// </summary>
        internal static readonly DependencyProperty DefaultValuesProperty = DependencyProperty.Register("DefaultValues", typeof(Dictionary<string, object>), typeof(NamedFormList), new PropertyMetadata(null));
        public string Condition 
        { 
            get 
            { 
                return (string)GetValue(ConditionProperty); 
            } 
            set
            { 
                SetValue(ConditionProperty, value); 
            } 
        }

        public string ModelEntityName 
        { 
            get 
            { 
                return (string)GetValue(ModelEntityNameProperty); 
            } 
            set 
            { 
                this.SetValue(ModelEntityNameProperty, value); 
            } 
        }

        public string FormName 
        { 
            get 
            { 
                return (string)GetValue(FormNameProperty); 
            } 
            set 
            { 
                this.SetValue(FormNameProperty, value); 
            } 
        }

        public string SortOrder 
        { 
            get 
            { 
                return (string)GetValue(SortOrderProperty); 
            } 
            set 
            { 
                this.SetValue(SortOrderProperty, value); 
            } 
        }

        public ObservableCollection<EntityObject> Items 
        { 
            get 
            { 
                return (ObservableCollection<EntityObject>)GetValue(ItemsProperty); 
            } 
            set 
            { 
                this.SetValue(ItemsProperty, value); 
            } 
        }

        public bool ShowFooter 
        { 
            get 
            { 
                return (bool)GetValue(ShowFooterProperty); 
            } 
            set 
            { 
                this.SetValue(ShowFooterProperty, value); 
            } 
        }

        public bool InsertNewItemAtTop 
        { 
            get 
            { 
                return (bool)GetValue(InsertNewItemAtTopProperty); 
            } 
            set 
            { 
                this.SetValue(InsertNewItemAtTopProperty, value); 
            } 
        }

        public object SaveContent 
        { 
            get 
            { 
                return GetValue(SaveContentProperty); 
            } 
            set 
            { 
                SetValue(SaveContentProperty, value); 
            } 
        }

        public object DeleteContent 
        { 
            get 
            { 
                return GetValue(DeleteContentProperty); 
            } 
            set 
            { 
                SetValue(DeleteContentProperty, value); 
            } 
        }

        public object AddContent 
        { 
            get 
            { 
                return GetValue(AddContentProperty); 
            } 
            set 
            { 
                SetValue(AddContentProperty, value); 
            } 
        }

        public DelegateCommand SaveCommand 
        { 
            get 
            { 
                return (DelegateCommand)GetValue(SaveCommandProperty); 
            } 
            private set 
            { 
                SetValue(SaveCommandProperty, value); 
            } 
        }

        public DelegateCommand DeleteCommand 
        { 
            get 
            { 
                return (DelegateCommand)GetValue(DeleteCommandProperty); 
            } 
            private set 
            { 
                SetValue(DeleteCommandProperty, value); 
            } 
        }

        public DelegateCommand AddCommand 
        { 
            get 
            { 
                return (DelegateCommand)GetValue(AddCommandProperty); 
            } 
            private set 
            { 
                SetValue(AddCommandProperty, value); 
            } 
        }

        /// <summary>
        /// Setting Error runs OnErrorChanged, so HasError never has to be set separately.
        /// </summary>
        public string Error 
        { 
            get 
            { 
                return (string)GetValue(ErrorProperty); 
            } 
            protected set 
            { 
                this.SetValue(ErrorProperty, value); 
            } 
        }

        public bool HasError 
        { 
            get 
            { 
                return (bool)this.GetValue(HasErrorProperty); 
            } 
            private set 
            { 
                this.SetValue(HasErrorProperty, value); 
            } 
        }

        public string TracingContext { get; set; }

        internal Dictionary<string, object> DefaultValues 
        { 
            get 
            { 
                return (Dictionary<string, object>)GetValue(DefaultValuesProperty); 
            } 
            set 
            { 
                SetValue(DefaultValuesProperty, value); 
            } 
        }

        /// <summary>
        /// Set after the first successful load so a later Loaded event does not query again.
        /// </summary>
        private bool isLoaded;

        static NamedFormList()
        {
            // Points the default style key at this type so the theme style for NamedFormList
            // supplies the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NamedFormList), new FrameworkPropertyMetadata(typeof(NamedFormList)));
        }

        public NamedFormList()
        {
            this.SaveContent = DaldaVia.Windows.Controls.Properties.Resources.Form_Save;
            this.DeleteContent = DaldaVia.Windows.Controls.Properties.Resources.Form_Delete;
            this.AddContent = DaldaVia.Windows.Controls.Properties.Resources.Form_Add;
            this.DefaultValues = new Dictionary<string, object>();

            // Every command reports that it can execute; permission for deleting a saved object is
            // checked inside Delete instead.
            this.SaveCommand = new DelegateCommand(o => this.Save(), o => true);
            this.DeleteCommand = new DelegateCommand(o => this.Delete(o), o => true);
            this.AddCommand = new DelegateCommand(o => this.Add(), o => true);

            this.Loaded += (sender, e) =>
            {
                // Loading waits until both the connection and the entity name exist, since
                // BuildQuery and the select call need them; if either is missing, a later Loaded
                // event can still trigger the load.
                if (this.DataContextConnection != null && this.ModelEntityName != null && !this.isLoaded)
                {
                    this.ReloadData();
                    this.DeleteCommand.InvalidateCanExecute();
                    this.isLoaded = true;
                }
            };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.PreviewMouseWheel += (sender, e) =>
            {
                // Wheel input scrolls the first ScrollViewer in the template unless the focused
                // element is an input control or sits inside a RadCalendar. Subtracting Delta
                // means a delta of -120 at offset 0 moves to offset 120, that is, downward.
                if (!(FocusManagerHelper.GetFocusedElement(this) is UIElement e1) || !(e1.IsInputControl() || e1.ParentOfType<RadCalendar>() != null))
                {
                    var scrollViewer = this.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                    if (scrollViewer != null)
                    {
                        var verticalOffset = scrollViewer.VerticalOffset;
                        verticalOffset -= e.Delta;
                        scrollViewer.ScrollToVerticalOffset(verticalOffset);
                    }
                }
            };

            this.PreviewKeyDown += (sender, e) =>
            {
                // Enter saves only when HandleEnterKey returns true for this event.
                if (e.Key == Key.Return && this.HandleEnterKey(sender, e))
                {
                    Save();
                }
            };
        }

        /// <summary>
        /// Only non-empty configuration values overwrite the current ones, so an empty setting
        /// leaves a value set elsewhere in place.
        /// </summary>
        public override void LoadConfiguration(ConfigurationViewModel configuration)
        {
            base.LoadConfiguration(configuration);

            if (configuration is NamedFormListConfiguration blockConfiguration)
            {
                if (!string.IsNullOrEmpty(blockConfiguration.Condition))
                {
                    this.Condition = blockConfiguration.Condition;
                }

                if (!string.IsNullOrEmpty(blockConfiguration.ModelEntityName))
                {
                    this.ModelEntityName = blockConfiguration.ModelEntityName;
                }

                if (!string.IsNullOrEmpty(blockConfiguration.FormName))
                {
                    this.FormName = blockConfiguration.FormName;
                }
                if (!string.IsNullOrEmpty(blockConfiguration.SortOrder))
                {
                    this.SortOrder = blockConfiguration.SortOrder;
                }
            }
        }

        /// <summary>
        /// Returns a task that completes with true after a successful save and false after a failed
        /// one. When Items is null it returns true at once; when validation fails it returns false
        /// at once and nothing is sent.
        /// </summary>
        public Task<bool> Save()
        {
            if (this.Items != null && this.CanSave())
            {
                TaskCompletionSource<bool> task = new TaskCompletionSource<bool>();

                TextBlock settingsTextBlock = new TextBlock();
                settingsTextBlock.Text = DaldaVia.Windows.Controls.Properties.Resources.NamedForm_Save;

                // The "save" job opened here is closed in both the error and the completion
                // callbacks.
                this.AddJob("save", settingsTextBlock);

                ChangeTracker changeTracker = new ChangeTracker();

                // Only items flagged IsChanged go into the change tracker, so unchanged rows are
                // not sent.
                foreach (var item in this.Items.Where(i => i.IsChanged))
                {
                    changeTracker.Add(item);
                }

                // Callbacks are observed on the dispatcher so they may set dependency properties;
                // the per-item callback is empty because only the error and completion outcomes
                // are used.
                this.DataContextConnection.DataContext.SaveChangesAsync(changeTracker)
                    .ObserveOnDispatcher()
                    .Subscribe(item =>
                    {
                    },
                    ex =>
                    {
                        Logger.Write(LogLevel.Error, ex, "Could not save object.");

                        ErrorDialog.ShowErrorMessage(ex);

                        this.RemoveJob("save");

                        // An AggregateException is unwrapped one level so Error shows the inner
                        // message instead of the wrapper's.
                        if (ex is AggregateException)
                        {
                            ex = ((AggregateException)ex).InnerException;
                        }

                        this.Error = ex.Message;
                        task.SetResult(false);
                    },
                    () =>
                    {
                        this.RemoveJob("save");
                        // Replaces Items with a freshly queried collection before the update event
                        // is raised.
                        this.ReloadData();

                        // The entity and connection type are read here on the dispatcher, and only
                        // these captured values are handed to the background task that publishes
                        // the event.
                        ModelEntityBase savedModelEntity = this.DataContextConnection.DataContext.Model.Entities[this.ModelEntityName];

                        var connectionType = this.DataContextConnection.ConnectionType;

                        DaldaVia.Common.TaskExtensions.StartNewWithCulture(Task.Factory, () =>
                        {
                            EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Publish(new ModelEntityDataUpdatedEventArgs(savedModelEntity, null, false, connectionType));
                        });

                        task.SetResult(true);
                    });

                return task.Task;
            }

            // A list that has not loaded yet holds no changes, so there is nothing to save.
            return Task.FromResult(this.Items == null);
        }

        /// <summary>
        /// HasError is true for any non-empty message; when the message is cleared, SaveCommand is
        /// told to query its can-execute state again.
        /// </summary>
        private static void OnErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedFormList list = (NamedFormList)d;
            list.HasError = !string.IsNullOrEmpty(((string)e.NewValue));
            if (!list.HasError)
            {
                list.SaveCommand.InvalidateCanExecute();
            }
        }

        /// <summary>
        /// Rows are gathered into a new collection that is assigned to Items only on completion, so
        /// bindings see one swap and the old rows stay visible while loading; on error Items is
        /// left as it was. The catch handles exceptions thrown while starting the query, while
        /// failures during it arrive in the error callback.
        /// </summary>
        private void ReloadData()
        {
            this.AddJob();

            string query = this.BuildQuery();

            ObservableCollection<EntityObject> items = new ObservableCollection<EntityObject>();

            try
            {
                this.DataContextConnection.DataContext.SelectAsync(query)
                                                      .ObserveOnDispatcher()
                                                      .Subscribe(items.Add,
                                                      ex =>
                                                      {
                                                          ErrorDialog.ShowErrorMessage(ex);
                                                          this.RemoveJob();
                                                      },
                                                          () =>
                                                          {
                                                              this.Items = items;
                                                              this.RemoveJob();
                                                          });
            }
            catch (Exception ex)
            {
                DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Warning, "Could not load data form NamedFormList: " + ex.ToString());
                ErrorDialog.ShowErrorMessage(ex);
                this.RemoveJob();
            }
        }

        /// <summary>
        /// With ModelEntityName "Customer", Condition "C.Active = True" and SortOrder "C.Name", the
        /// result is "From C In Customer.Include(*) Where C.Active = True Order By C.Name Select
        /// C"; an empty condition or sort order just drops that clause. Both are inserted as text
        /// and refer to the range variable C.
        /// </summary>
        private string BuildQuery()
        {
            return string.Format("From C In {0}.Include(*) {1} {2} Select C", this.ModelEntityName, string.IsNullOrEmpty(this.Condition) ? string.Empty : "Where " + this.Condition, string.IsNullOrEmpty(this.SortOrder) ? string.Empty : "Order By " + this.SortOrder);
        }

        /// <summary>
        /// Validates every changed item without stopping at the first failure and returns false if
        /// any failed. Error is cleared first, which also clears HasError, and is then set to the
        /// first broken-rule message found, so with two invalid items only the first item's first
        /// message is shown.
        /// </summary>
        private bool CanSave()
        {
            List<string> ruleBrokenMessages = null;
            List<DaldaVia.Data.DataModel.ValidationRule> validationRules = null;

            bool isValid = true;
            this.Error = string.Empty;

            if (this.Items != null)
            {
                foreach (var item in this.Items.Where(i => i.IsChanged))
                {
                    isValid &= item.Validate(out ruleBrokenMessages, out validationRules, this.DataContextConnection.DataContext.Localizer);

                    if (string.IsNullOrEmpty(this.Error) && ruleBrokenMessages.Count > 0)
                    {
                        this.Error = ruleBrokenMessages[0];
                    }
                }
            }

            return isValid;
        }

        /// <summary>
        /// A permission answer of null counts as allowed, and only an explicit false denies. A
        /// non-entity argument or an entity name missing from the model returns false.
        /// </summary>
        private bool CanDelete(object obj)
        {
            if (obj is EntityObject && this.DataContextConnection.DataContext.Model.Entities.Contains(this.ModelEntityName))
            {
                ModelEntityBase modelEntity = this.DataContextConnection.DataContext.Model.Entities[this.ModelEntityName];
                bool? permission = DaldaVia.Data.Security.PermissionEvaluator.HasModelEntityPermission(this.DataContextConnection.DataContext, modelEntity,
                    DaldaVia.Data.Security.PermissionType.Delete);

                return !permission.HasValue || permission.Value;
            }
            else
            {
                return false;
            }
        }

        private void Delete(object obj)
        {
            EntityObject entityObject = obj as EntityObject;

            if (entityObject != null)
            {
                // A new object exists only in Items, so after the user confirms it is simply
                // removed from the collection; a saved object goes through the permission check
                // and a delete event instead.
                if (entityObject.IsNew)
                {
                    RadWindow.Confirm(DaldaVia.Windows.Controls.Properties.Resources.App_ConfirmDeleteDescription, (sender, eventArgs) =>
                    {
                        if (eventArgs.DialogResult.HasValue && eventArgs.DialogResult.Value)
                        {
                            this.Items.Remove(entityObject);
                        }
                    });
                }
                else
                {
                    if (this.CanDelete(entityObject))
                    {
                        this.AddJob();

                        // Deletion is handed off by publishing DeleteEntityObjectsEvent with the
                        // object's Uuid. The job opened here is closed by OnCompleted or OnError,
                        // and only completion reloads the list; if permission is denied, nothing
                        // happens.
                        DeleteEntityObjectsEventArgs eventArgs = new DeleteEntityObjectsEventArgs(new Guid[] { entityObject.ObjectUuid }, this.ModelEntityName,
                            this.DataContextConnection, false, this.Dispatcher);

                        eventArgs.OnCompleted = () =>
                        {
                            this.RemoveJob();
                            this.ReloadData();
                        };

                        eventArgs.OnError = (ex) =>
                        {
                            this.RemoveJob();
                        };

                        EventAggregator.Instance.GetEvent<DeleteEntityObjectsEvent>().Publish(eventArgs);
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is added before Items has loaded or when the entity name is not in the model.
        /// The new object is only placed in Items; storing it is left to Save.
        /// </summary>
        private void Add()
        {
            if (this.Items != null && this.DataContextConnection.DataContext.Model.Entities.Contains(this.ModelEntityName))
            {
                EntityObject o = this.DataContextConnection.DataContext.Model.Entities[this.ModelEntityName].CreateEntityObject<EntityObject>();

                // Each dictionary key is used as a member name on the new object through
                // DynamicObject.SetMember.
                foreach (var item in this.DefaultValues)
                {
                    ((DynamicObject)o).SetMember(item.Key, item.Value);
                }

                // InsertNewItemAtTop puts the new object at index 0; otherwise it goes at the end.
                if (this.InsertNewItemAtTop)
                {
                    this.Items.Insert(0, o);
                }
                else
                {
                    this.Items.Add(o);
                }
            }

        }
    }
}
