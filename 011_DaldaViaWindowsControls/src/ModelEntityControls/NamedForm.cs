/*
 * Shows and edits one model entity object. It first settles on a Form layout from exactly one of
 * Form, FormName or ModelEntityName, or from a given EntityObject. It then builds tabs, sections
 * and cell controls into the template's tab control or grid, and every cell binds to the
 * DependencyEntityObject that wraps the edited object. Loading runs through LoadConfiguration and
 * OnApplyTemplate, then SetForm and ReloadFormGrid, after which ReloadComboboxes and the combobox
 * load handlers load lookup selectors in dependency order until FormIsLoaded is raised. Throttled
 * key, mouse and error events rerun LoadErrors, while CanSave gates Save, which hands off to
 * SaveObject and FinishSave to write the object, its editable lists and form lists and then
 * publish a data-updated event. AddJob and RemoveJob calls bracket each step that runs
 * asynchronously.
 */
#pragma warning disable 1591

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using DaldaVia.Common;
    using DaldaVia.Data;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.DataModel.Actions;
    using DaldaVia.Data.DataModel.View;
    using DaldaVia.Data.QueryLanguage;
    using DaldaVia.Data.Security;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;
    using DaldaVia.UI.Common.Converters;
    using DaldaVia.UI.Common.Events;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.UI.Common.Tracing;
    using Telerik.Windows.Controls;
    using System.Windows.Media.Animation;
    using DaldaVia.Windows.Controls.Properties;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using ExpressionConverter = DaldaVia.UI.Common.Converters.ExpressionConverter;
    using BooleanToVisibilityConverter = DaldaVia.UI.Common.Converters.BooleanToVisibilityConverter;
    using GuidConverter = DaldaVia.UI.Common.Converters.GuidConverter;
    using EditMode = DaldaVia.Data.DataModel.Reports.EditMode;

    /// <summary>
    /// The NamedForm control displays the form of a model entity.
    /// </summary>
    [TemplatePart(Name = "PART_FormTabControl", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_FormGrid", Type = typeof(Grid))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [ApplicationPartMetadata(Type = typeof(NamedForm), InvariantFriendlyName = "Named Form for Model Entity", ApplicationPartConfigurationType = typeof(NamedFormConfiguration), ApplicationPartConfigurationViewType = typeof(NamedFormConfigurationView))]
    public class NamedForm : ApplicationPart, ITracingContextProvider
    {
        /// <summary>
        /// Its change callback throws once TemplateApplied is true, so FormName has to be set
        /// before the template is applied. SetForm also assigns it while resolving a default form
        /// name, and in one case clears TemplateApplied first for that reason.
        /// </summary>
        public static readonly DependencyProperty FormNameProperty = DependencyProperty.Register("FormName", typeof(string), typeof(NamedForm), new PropertyMetadata(null, OnFormNameChanged));

        /// <summary>
        /// Category passed to Tracing.Instance.EnterAction when the form becomes busy, so tracing
        /// output can be filtered by this control.
        /// </summary>
        private const string TracingCategory = "NamedForm";
        /// <summary>
        /// Entity name that gets special handling: ReloadFormGrid removes its user-account cell
        /// from the layout, and FinishSave refreshes the environment when the saved record is the
        /// current user's own.
        /// </summary>
        private const string UserDetailEntityName = "APP_UserDetail";
        /// <summary>
        /// Pixel width of the spacer grid column placed before every section column except the
        /// first one in a section.
        /// </summary>
        private const double SectionColumnSeparatorWidth = 20;
        /// <summary>
        /// Minimum width of the star-sized content column of each section column, so content cannot
        /// shrink below this when the window narrows.
        /// </summary>
        private const double SectionColumnMinWidth = 50;
        /// <summary>
        /// Each section column takes three grid columns: separator, label and content. The first
        /// has no separator, yet its label still lands at index 0 because the separator only exists
        /// from the second column on. Example: column 2 uses separator 5, label 6 = 2*3 and content
        /// 7.
        /// </summary>
        private const int ColumnsPerSectionColumn = 3;

        /// <summary>
        /// Holds the context returned by Tracing.EnterAction while the form is busy and is null
        /// otherwise. The handler that sets it is only attached when tracing was enabled at
        /// construction.
        /// </summary>
        public string TracingContext { get; set; }

        /// <summary>
        /// Gets or sets the name of the model entity.
        /// </summary>
        /// <value>The name of the model entity.</value>
        public string ModelEntityName
        {
            get
            {
                return (string)this.GetValue(NamedForm.ModelEntityNameProperty);
            }

            set
            {
                this.SetValue(NamedForm.ModelEntityNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the form.
        /// </summary>
        /// <value>The name of the form.</value>
        public string FormName
        {
            get
            {
                return (string)this.GetValue(NamedForm.FormNameProperty);
            }

            set
            {
                this.SetValue(NamedForm.FormNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the form definition which determines the layout of the form.
        /// </summary>
        public Form Form
        {
            get
            {
                return (Form)this.GetValue(NamedForm.FormProperty);
            }

            set
            {
                this.SetValue(NamedForm.FormProperty, value);
            }
        }

        /// <summary>
        /// Setting Form calls OnFormChanged. Once the template is applied, this rebuilds the grid,
        /// marks every LookupComboBox as not loaded and runs ReloadComboboxes; before that, the
        /// value is only stored for OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty FormProperty = DependencyProperty.Register("Form", typeof(Form), typeof(NamedForm), new PropertyMetadata(null, OnFormChanged));

        /// <summary>
        /// The change callback rejects any new value after the template is applied, except on a
        /// FilterForm, which may switch entities later.
        /// </summary>
        public static readonly DependencyProperty ModelEntityNameProperty = DependencyProperty.Register("ModelEntityName", typeof(string), typeof(NamedForm), new PropertyMetadata(null, OnModelEntityNameChanged));

        /// <summary>
        /// Gets or sets entityObject.
        /// </summary>
        /// <value>The entity object.</value>
        public EntityObject EntityObject
        {
            get
            {
                return (EntityObject)this.GetValue(NamedForm.EntityObjectProperty);
            }

            set
            {
                this.SetValue(NamedForm.EntityObjectProperty, value);
            }
        }

        /// <summary>
        /// The change callback checks that the entity type stays the same after templating and then
        /// builds a new DependencyEntityObject. It also keeps IsEntityObjectSaved equal to !IsNew
        /// whenever a non-null object is set.
        /// </summary>
        public static readonly DependencyProperty EntityObjectProperty = DependencyProperty.Register("EntityObject", typeof(EntityObject), typeof(NamedForm), new PropertyMetadata(null, OnEntityObjectChanged));

        /// <summary>
        /// When true, a save that passes validation only closes the dialog with a true result and
        /// does not write anything to the data context.
        /// </summary>
        public static readonly DependencyProperty SkipSaveProperty = DependencyProperty.Register("SkipSave", typeof(bool), typeof(NamedForm), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether saving the entity object is skipped and the dialog is only closed.
        /// </summary>
        public bool SkipSave
        {
            get
            {
                return (bool)this.GetValue(NamedForm.SkipSaveProperty);
            }

            set
            {
                this.SetValue(NamedForm.SkipSaveProperty, value);
            }
        }

        /// <summary>
        /// The maximum number of rows of lists embedded in the form.
        /// </summary>
        public int? MaximumNumberOfRows
        {
            get
            {
                return (int?)this.GetValue(NamedForm.MaximumNumberOfRowsProperty);
            }

            set
            {
                this.SetValue(NamedForm.MaximumNumberOfRowsProperty, value);
            }
        }

        /// <summary>
        /// Null by default. The DataContextConnectionChanged handler fills it from
        /// NamedListConfiguration only while it is still null, so an explicit value always wins.
        /// Back-reference lists receive this value.
        /// </summary>
        public static readonly DependencyProperty MaximumNumberOfRowsProperty = DependencyProperty.Register("MaximumNumberOfRows", typeof(int?), typeof(NamedForm), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the style of the first section header.
        /// </summary>
        /// <value>The style of the first section header.</value>
        public Style FirstSectionHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(NamedForm.FirstSectionHeaderStyleProperty);
            }

            set
            {
                this.SetValue(NamedForm.FirstSectionHeaderStyleProperty, value);
            }
        }

        public static readonly DependencyProperty FirstSectionHeaderStyleProperty = DependencyProperty.Register("FirstSectionHeaderStyle", typeof(Style), typeof(NamedForm), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the style of the section header.
        /// </summary>
        /// <value>The style of the section header.</value>
        public Style SectionHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(NamedForm.SectionHeaderStyleProperty);
            }

            set
            {
                this.SetValue(NamedForm.SectionHeaderStyleProperty, value);
            }
        }

        public static readonly DependencyProperty SectionHeaderStyleProperty = DependencyProperty.Register("SectionHeaderStyle", typeof(Style), typeof(NamedForm), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the style of the cell header.
        /// </summary>
        /// <value>The style of the cell header.</value>
        public Style CellHeaderStyle
        {
            get
            {
                return (Style)this.GetValue(NamedForm.CellHeaderStyleProperty);
            }

            set
            {
                this.SetValue(NamedForm.CellHeaderStyleProperty, value);
            }
        }

        public static readonly DependencyProperty CellHeaderStyleProperty = DependencyProperty.Register("CellHeaderStyle", typeof(Style), typeof(NamedForm), new PropertyMetadata(null));
        /// <summary>
        /// Gets or sets the style of the cell content.
        /// </summary>
        /// <value>The style of the cell content.</value>
        public Style CellContentStyle
        {
            get
            {
                return (Style)this.GetValue(NamedForm.CellContentStyleProperty);
            }

            set
            {
                this.SetValue(NamedForm.CellContentStyleProperty, value);
            }
        }

        public static readonly DependencyProperty CellContentStyleProperty = DependencyProperty.Register("CellContentStyle", typeof(Style), typeof(NamedForm), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value indicating whether to show the tabs of the form.
        /// </summary>
        /// <value><c>True</c> if the tabs should be shown; otherwise <c>false</c>. Default is <c>true</c>.</value>
        public bool ShowTabs
        {
            get
            {
                return (bool)this.GetValue(NamedForm.ShowTabsProperty);
            }

            set
            {
                this.SetValue(NamedForm.ShowTabsProperty, value);
            }
        }

        /// <summary>
        /// When false, ReloadFormGrid builds only the first tab and puts its content straight into
        /// PART_FormGrid instead of adding tab items.
        /// </summary>
        public static readonly DependencyProperty ShowTabsProperty = DependencyProperty.Register("ShowTabs", typeof(bool), typeof(NamedForm), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether to show the actions of the form.
        /// </summary>
        /// <value><c>True</c> if the actions should be shown; otherwise <c>false</c>. Default is <c>true</c>.</value>
        public bool ShowActions
        {
            get
            {
                return (bool)this.GetValue(NamedForm.ShowActionsProperty);
            }

            set
            {
                this.SetValue(NamedForm.ShowActionsProperty, value);
            }
        }

        public static readonly DependencyProperty ShowActionsProperty = DependencyProperty.Register("ShowActions", typeof(bool), typeof(NamedForm), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether to show the footer of the form.
        /// </summary>
        /// <value><c>True</c> if the footer should be shown; otherwise <c>false</c>. Default is <c>true</c>.</value>
        public bool ShowFooter
        {
            get
            {
                return (bool)this.GetValue(NamedForm.ShowFooterProperty);
            }

            set
            {
                this.SetValue(NamedForm.ShowFooterProperty, value);
            }
        }

        public static readonly DependencyProperty ShowFooterProperty = DependencyProperty.Register("ShowFooter", typeof(bool), typeof(NamedForm), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets when the horizontal scroll bar is shown.
        /// </summary>
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)this.GetValue(NamedForm.HorizontalScrollBarVisibilityProperty);
            }

            set
            {
                this.SetValue(NamedForm.HorizontalScrollBarVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Applied to the ScrollViewer wrapped around every tab that is not a back-reference tab.
        /// It defaults to Disabled, while vertical scrolling defaults to Auto.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(NamedForm), new PropertyMetadata(ScrollBarVisibility.Disabled));

        /// <summary>
        /// Gets or sets when the vertical scroll bar is shown.
        /// </summary>
        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get
            {
                return (ScrollBarVisibility)this.GetValue(NamedForm.VerticalScrollBarVisibilityProperty);
            }

            set
            {
                this.SetValue(NamedForm.VerticalScrollBarVisibilityProperty, value);
            }
        }

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(NamedForm), new PropertyMetadata(ScrollBarVisibility.Auto));

        /// <summary>
        /// Gets the observable collection of executable actions.
        /// </summary>
        public ObservableCollection<ExecutableAction> ExecutableActions
        {
            get
            {
                // Rebuilt by UpdateExecutableActions every time DependencyEntityObject changes.
                // The ExecuteActionCell command binding looks actions up in this collection by
                // full or non-prefixed name.
                return this.executableActions;
            }
        }

        /// <summary>
        /// Gets or sets the header background color.
        /// </summary>
        public Brush HeaderBackground
        {
            get
            {
                return (Brush)this.GetValue(NamedForm.HeaderBackgroundProperty);
            }

            set
            {
                this.SetValue(NamedForm.HeaderBackgroundProperty, value);
            }
        }

        public static readonly DependencyProperty HeaderBackgroundProperty = DependencyProperty.Register("HeaderBackground", typeof(Brush), typeof(NamedForm), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the footer background color.
        /// </summary>
        public Brush FooterBackground
        {
            get
            {
                return (Brush)this.GetValue(NamedForm.FooterBackgroundProperty);
            }

            set
            {
                this.SetValue(NamedForm.FooterBackgroundProperty, value);
            }
        }

        public static readonly DependencyProperty FooterBackgroundProperty = DependencyProperty.Register("FooterBackground", typeof(Brush), typeof(NamedForm), new PropertyMetadata(null));

        /// <summary>
        /// Gets the model entity of the form.
        /// </summary>
        public ModelEntityBase ModelEntity
        {
            get
            {
                // Prefers the entity of the current EntityObject and falls back to looking
                // ModelEntityName up in the model. When neither gives an entity it throws instead
                // of returning null, including when ModelEntityName is null.
                if (this.EntityObject != null)
                {
                    return this.EntityObject.Entity;
                }
                else if (this.ModelEntityName != null && this.DataContextConnection.DataContext.Model.Entities.Contains(this.ModelEntityName))
                {
                    return this.DataContextConnection.DataContext.Model.Entities[this.ModelEntityName];
                }
                else
                {
                    throw new Exception(string.Format("The specified ModelEntityName {0} is not valid.", this.ModelEntityName));
                }
            }
        }

        /// <summary>
        /// Its change callback only throws once the template is applied; the ModelEntity CLR
        /// property above computes its value and does not read this property.
        /// </summary>
        public static readonly DependencyProperty ModelEntityProperty = DependencyProperty.Register("ModelEntity", typeof(ModelEntityBase), typeof(NamedForm), new PropertyMetadata(null, OnModelEntityChanged));

        /// <summary>
        /// Gets the dependency entity object of the form.
        /// </summary>
        public DependencyEntityObject DependencyEntityObject
        {
            get
            {
                return (DependencyEntityObject)this.GetValue(NamedForm.DependencyEntityObjectProperty);
            }

            private set
            {
                this.SetValue(NamedForm.DependencyEntityObjectProperty, value);
            }
        }

        /// <summary>
        /// OnDependencyEntityObjectChanged moves the PropertyChanged handler from the old wrapper
        /// to the new one, refreshes permissions and IsReadOnly, and rebuilds both Actions and
        /// ExecutableActions.
        /// </summary>
        public static readonly DependencyProperty DependencyEntityObjectProperty = DependencyProperty.Register("DependencyEntityObject", typeof(DependencyEntityObject), typeof(NamedForm), new PropertyMetadata(null, OnDependencyEntityObjectChanged));

        /// <summary>
        /// Occurs when DependencyEntityObject.Error has been changed.
        /// </summary>
        public event EventHandler<EventArgs> DependencyEntityObjectErrorPropertyChanged;

        /// <summary>
        /// Occurs when the form is loaded.
        /// </summary>
        public event EventHandler<EventArgs> FormLoaded;

        /// <summary>
        /// Gets or sets the content of the save button.
        /// </summary>
        /// <value>
        /// The content of the save button.
        /// </value>
        public object SaveContent
        {
            get
            {
                return this.GetValue(SaveContentProperty);
            }
            set
            {
                this.SetValue(SaveContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content of the save and close button.
        /// </summary>
        /// <value>
        /// The content of the save and close button.
        /// </value>
        public object SaveAndCloseContent
        {
            get
            {
                return this.GetValue(NamedForm.SaveAndCloseContentProperty);
            }

            private set
            {
                this.SetValue(NamedForm.SaveAndCloseContentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content of the cancel button.
        /// </summary>
        /// <value>
        /// The content of the cancel button.
        /// </value>
        public object CancelContent
        {
            get
            {
                return this.GetValue(NamedForm.CancelContentProperty);
            }

            private set
            {
                this.SetValue(NamedForm.CancelContentProperty, value);
            }
        }

        public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register("SaveCommand", typeof(DelegateCommand), typeof(NamedForm), new PropertyMetadata());

        /// <summary>
        /// Gets the save command which can be executed to save the form. Executing the command causes errors to be shown if some are present.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                return (DelegateCommand)this.GetValue(NamedForm.SaveCommandProperty);
            }

            private set
            {
                this.SetValue(NamedForm.SaveCommandProperty, value);
            }
        }

        public static readonly DependencyProperty SaveAndCloseCommandProperty = DependencyProperty.Register("SaveAndCloseCommand", typeof(DelegateCommand), typeof(NamedForm), new PropertyMetadata());

        /// <summary>
        /// Gets the save and close command which can be executed to save the form. Executing the command closes the form if everything could be saved.
        /// </summary>
        public DelegateCommand SaveAndCloseCommand
        {
            get
            {
                return (DelegateCommand)this.GetValue(NamedForm.SaveAndCloseCommandProperty);
            }

            private set
            {
                this.SetValue(NamedForm.SaveAndCloseCommandProperty, value);
            }
        }

        public static readonly DependencyProperty CancelDialogCommandProperty = DependencyProperty.Register("CancelDialogCommand", typeof(ICommand), typeof(NamedForm), new PropertyMetadata());

        /// <summary>
        /// Gets the cancel command which can be executed to cancel the dialog without saving.
        /// </summary>
        public DelegateCommand CancelDialogCommand
        {
            get
            {
                return (DelegateCommand)this.GetValue(NamedForm.CancelDialogCommandProperty);
            }

            private set
            {
                this.SetValue(NamedForm.CancelDialogCommandProperty, value);
            }
        }

        /// <summary>
        /// OnErrorChanged derives HasError from this value: any non-empty text sets it to true,
        /// while null or an empty string clears it and re-queries both save commands.
        /// </summary>
        public static readonly DependencyProperty ErrorProperty = DependencyProperty.Register("Error", typeof(string), typeof(NamedForm), new PropertyMetadata(null, OnErrorChanged));

        /// <summary>
        /// Gets the error.
        /// </summary>
        public string Error
        {
            get
            {
                return (string)this.GetValue(NamedForm.ErrorProperty);
            }

            protected set
            {
                this.SetValue(NamedForm.ErrorProperty, value);
            }
        }

        public static readonly DependencyProperty HasErrorProperty = DependencyProperty.Register("HasError", typeof(bool), typeof(NamedForm), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether error exists.
        /// </summary>
        public bool HasError
        {
            get
            {
                return (bool)this.GetValue(NamedForm.HasErrorProperty);
            }

            private set
            {
                this.SetValue(NamedForm.HasErrorProperty, value);
            }
        }

        /// <summary>
        /// Starts as true. LoadErrors, CheckRelations, OnModelHasChanged and failed saves set it to
        /// false; only LoadErrors sets it back to true.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(NamedForm), new PropertyMetadata(true));

        /// <summary>
        /// Gets a value indicating whether the form is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (bool)this.GetValue(NamedForm.IsValidProperty);
            }

            private set
            {
                this.SetValue(NamedForm.IsValidProperty, value);
            }
        }

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(NamedForm), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether the entity object is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(NamedForm.IsReadOnlyProperty);
            }

            private set
            {
                this.SetValue(NamedForm.IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Set through the dispatcher by OnModelHasChanged. From then on LoadErrors returns at
        /// once, and Save shows the stored Error text instead of saving.
        /// </summary>
        public static readonly DependencyProperty ModelHasChangedProperty = DependencyProperty.Register("ModelHasChanged", typeof(bool), typeof(NamedForm), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether the data model has been changed.
        /// </summary>
        public bool ModelHasChanged
        {
            get
            {
                return (bool)this.GetValue(NamedForm.ModelHasChangedProperty);
            }

            private set
            {
                this.SetValue(NamedForm.ModelHasChangedProperty, value);
            }
        }

        public static readonly DependencyProperty ActionsProperty = DependencyProperty.Register("Actions", typeof(ObservableCollection<ModelAction>), typeof(NamedForm), new PropertyMetadata());

        /// <summary>
        /// Gets a collection of executable actions on the entity object.
        /// </summary>
        public ObservableCollection<ModelAction> Actions
        {
            get
            {
                return (ObservableCollection<ModelAction>)this.GetValue(NamedForm.ActionsProperty);
            }

            private set
            {
                this.SetValue(NamedForm.ActionsProperty, value);
            }
        }

        public static readonly DependencyProperty HasActionsProperty = DependencyProperty.Register("HasActions", typeof(bool), typeof(NamedForm), new PropertyMetadata());

        /// <summary>
        /// Gets a value indicating whether the form has actions.
        /// </summary>
        public bool HasActions
        {
            get
            {
                return (bool)this.GetValue(NamedForm.HasActionsProperty);
            }

            private set
            {
                this.SetValue(NamedForm.HasActionsProperty, value);
            }
        }

        public static readonly DependencyProperty ButtonsProperty = DependencyProperty.Register("Buttons", typeof(UIElement), typeof(NamedForm));

        /// <summary>
        /// Gets or sets the buttons which are shown below the form. If set to null no buttons are shown.
        /// </summary>
        public UIElement Buttons
        {
            get
            {
                return (UIElement)this.GetValue(NamedForm.ButtonsProperty);
            }

            set
            {
                this.SetValue(NamedForm.ButtonsProperty, value);
            }
        }

        public static readonly DependencyProperty UseDefaultButtonsProperty = DependencyProperty.Register("UseDefaultButtons", typeof(bool), typeof(NamedForm), new PropertyMetadata(true));

        /// <summary>
        /// Gets or sets a value indicating whether to use the default dialog buttons (save, save and close, cancel).
        /// </summary>
        public bool UseDefaultButtons
        {
            get
            {
                return (bool)this.GetValue(NamedForm.UseDefaultButtonsProperty);
            }

            set
            {
                this.SetValue(NamedForm.UseDefaultButtonsProperty, value);
            }
        }

        /// <summary>
        /// Back-reference tabs and embedded lists bind IsEnabled to this property, so they stay
        /// disabled until the edited object exists in the database. It is set from !IsNew when
        /// EntityObject changes and again after a successful save.
        /// </summary>
        public static readonly DependencyProperty IsEntityObjectSavedProperty = DependencyProperty.Register("IsEntityObjectSaved", typeof(bool), typeof(NamedForm), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether the entity object implementing the form has been saved in the database.
        /// The property can be used with bindings to enable or disable elements that should only be accessible
        /// if the entity object has been saved to the database before.
        /// </summary>
        public bool IsEntityObjectSaved
        {
            get
            {
                return (bool)this.GetValue(NamedForm.IsEntityObjectSavedProperty);
            }

            set
            {
                this.SetValue(NamedForm.IsEntityObjectSavedProperty, value);
            }
        }

        /// <summary>
        /// Set to true when no busy-indicating selector is left to load, in ReloadComboboxes or
        /// ComboBox_ItemsLoaded; FormLoaded is raised at the same moment each time.
        /// </summary>
        public static readonly DependencyProperty FormIsLoadedProperty = DependencyProperty.Register("FormIsLoaded", typeof(bool), typeof(NamedForm), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value indicating whether all dependency entity objects are loaded.
        /// </summary>
        public bool FormIsLoaded
        {
            get
            {
                return (bool)this.GetValue(NamedForm.FormIsLoadedProperty);
            }

            private set
            {
                this.SetValue(NamedForm.FormIsLoadedProperty, value);
            }
        }

        /// <summary>
        /// The parameters passed to the form when it is created.
        /// </summary>
        internal ParameterCollection Parameters { get; private set; }

        /// <summary>
        /// The three caption properties have no default value; the constructor fills them from
        /// localized resources.
        /// </summary>
        public static readonly DependencyProperty SaveContentProperty = DependencyProperty.Register("SaveContent", typeof(object), typeof(NamedForm), new PropertyMetadata());
        public static readonly DependencyProperty SaveAndCloseContentProperty = DependencyProperty.Register("SaveAndCloseContent", typeof(object), typeof(NamedForm), new PropertyMetadata());
        public static readonly DependencyProperty CancelContentProperty = DependencyProperty.Register("CancelContent", typeof(object), typeof(NamedForm), new PropertyMetadata());

        /// <summary>
        /// Passed to ChildrenOfType as types to exclude in the visual-tree searches throughout this
        /// class, for selectors, scroll viewers, borders and document views.
        /// </summary>
        private static List<Type> childrenSearchExcludeTypes = new List<Type> { typeof(NamedList), typeof(NamedFormList) };

        /// <summary>
        /// Points the default style key at NamedForm, so WPF looks up the style keyed by this type,
        /// which provides the PART_FormTabControl and PART_FormGrid parts.
        /// </summary>
        static NamedForm()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NamedForm), new FrameworkPropertyMetadata(typeof(NamedForm)));
            // GetDefaultWindowSize returns these values, 700 wide and NaN (unset) high, when the
            // resolved form has no Width of its own.
            DefaultWidth = 700;
            DefaultHeight = double.NaN;
        }

        /// <summary>
        /// The default width of a form window.
        /// </summary>
        public static double DefaultWidth { get; set; }

        /// <summary>
        /// The default height of a form window.
        /// </summary>
        public static double DefaultHeight { get; set; }

        /// <summary>
        /// Runs before any DataContextConnection is known, so it does not touch the model. It
        /// registers the converters that cell bindings look up by resource key, for example
        /// BuildBinding's FindResource("ExpressionConverter"). It then creates the collections and
        /// commands and wires throttled error reloading, the command bindings, a guard against
        /// DataContext changes, saving on Return or F5, and optional tracing.
        /// </summary>
        public NamedForm()
        {
            ApplicationResources.EnsureResource(new ExpressionConverter());
            ApplicationResources.EnsureResource(new ApplicationPartDataContextConverter());
            ApplicationResources.EnsureResource(new BooleanToVisibilityConverter());
            ApplicationResources.EnsureResource(new StringSplittingConverter());
            ApplicationResources.EnsureResource(new DateFormatConverter());
            ApplicationResources.EnsureResource(new DecimalFormatConverter());
            ApplicationResources.EnsureResource(new BooleanNotConverter());
            ApplicationResources.EnsureResource(new GuidConverter());
            ApplicationResources.EnsureResource(new BinaryConverter());
            ApplicationResources.EnsureResource(new ByteArrayToImageConverter());
            ApplicationResources.EnsureResource(new BooleanToTextConverter());
            ApplicationResources.EnsureResource(new BooleanCompareConverter());
            ApplicationResources.EnsureResource(new FindResourceConverter());

            // Forms open floating rather than docked unless the host changes this.
            this.DefaultDockPosition = DockPosition.Floating;
            this.Actions = new ObservableCollection<ModelAction>();
            this.TemplateApplied = false;
            this.RegisteredLookupComboBoxes = new List<ISelector>();
            this.Parameters = new ParameterCollection();

            // delayTimeSpan is already 300 here because field initializers run before the
            // constructor body. Sample passes at most one KeyUp per 300 ms interval, and the
            // handler runs LoadErrors on the dispatcher. errorFromSave skips exactly one run after
            // a failed save, so the server's error text is not replaced at once by local
            // validation.
            disposables.Add(
            Observable.FromEventPattern<KeyEventArgs>(this, "KeyUp")
            .Sample(TimeSpan.FromMilliseconds(this.delayTimeSpan))
            .ObserveOnDispatcher()
            .Do(e =>
            {
                if (this.errorFromSave)
                {
                    errorFromSave = false;
                    return;
                }

                this.LoadErrors();
            })
            .Subscribe());

            // Same throttled reload, here driven by changes of the wrapper's Error property;
            // EntityObject_PropertyChanged raises this event.
            disposables.Add(
            Observable.FromEventPattern<EventArgs>(this, "DependencyEntityObjectErrorPropertyChanged")
            .Sample(TimeSpan.FromMilliseconds(this.delayTimeSpan))
            .ObserveOnDispatcher()
            .Do(e =>
            {
                if (this.errorFromSave)
                {
                    errorFromSave = false;
                    return;
                }

                this.LoadErrors();
            })
            .Subscribe());

            // Mouse releases anywhere in the form also trigger the throttled reload, with the same
            // one-time errorFromSave skip.
            disposables.Add(
            Observable.FromEventPattern<MouseButtonEventArgs>(this, "PreviewMouseUp")
            .Sample(TimeSpan.FromMilliseconds(this.delayTimeSpan))
            .ObserveOnDispatcher()
            .Do(e =>
            {
                if (this.errorFromSave)
                {
                    errorFromSave = false;
                    return;
                }

                this.LoadErrors();
            })
            .Subscribe());
            
            // Button captions come from the localized resources and can be replaced through the
            // public SaveContent property or, within the class, through the private setters.
            this.SaveContent = Properties.Resources.Form_Save;
            this.SaveAndCloseContent = Properties.Resources.Form_SaveAndClose;
            this.CancelContent = Properties.Resources.Form_Cancel;

            // Cancel can always run and ends the dialog with false. Both save commands share
            // CanSave, so they are re-queried through InvalidateCanExecute after each grid rebuild
            // and whenever the error clears.
            this.CancelDialogCommand = new DelegateCommand(o => this.SetDialogResult(false), o => true);
            this.SaveAndCloseCommand = new DelegateCommand(o => this.Save(true), o => this.CanSave());
            this.SaveCommand = new DelegateCommand(o => this.Save(false), o => this.CanSave());

            // Publishes RefreshModelEvent with a null payload to every subscriber; CanExecute is
            // always true.
            CommandBinding refreshModelCommandBinding = new CommandBinding(DaldaViaCommands.RefreshModel, (o, e) =>
            {
                EventAggregator.Instance.GetEvent<RefreshModelEvent>().Publish(null);
            }, (o, e) => e.CanExecute = true);

            // An action cell passes an ActionCellParameter. The action is matched by full or
            // non-prefixed name against ExecutableActions, so only actions offered for this object
            // can run. No match does nothing, and CanExecute then reports false.
            CommandBinding executeActionCellCommandBinding = new CommandBinding(DaldaViaCommands.ExecuteActionCell, (o, e) =>
            {
                var parameter = e.Parameter as ActionCellParameter;
                if (parameter != null && this.ExecutableActions != null)
                {
                    var executableAction = this.ExecutableActions.FirstOrDefault(a => a.Action.Name == parameter.ActionName || a.Action.NonPrefixedName == parameter.ActionName);
                    if (executableAction != null)
                    {
                        executableAction.Execute(parameter.EntityObject);
                    }
                }
            }, (o, e) =>
            {
                var parameter = e.Parameter as ActionCellParameter;
                if (parameter != null && this.ExecutableActions != null)
                {
                    var executableAction = this.ExecutableActions.FirstOrDefault(a => a.Action.Name == parameter.ActionName || a.Action.NonPrefixedName == parameter.ActionName);
                    e.CanExecute = executableAction != null && executableAction.CanExecute(parameter.EntityObject);
                }
                else
                {
                    e.CanExecute = false;
                }
            });

            CommandBindingHelper.AddCommandBinding(this, refreshModelCommandBinding);
            CommandBindingHelper.AddCommandBinding(this, executeActionCellCommandBinding);

            // Changing the connection after the template has produced content throws
            // InvalidOperationException. Otherwise MaximumNumberOfRows is taken from the list
            // configuration if the caller left it unset.
            this.DataContextConnectionChanged += (sender, o) =>
            {
                if (this.TemplateApplied && this.Content != null)
                {
                    throw new InvalidOperationException("DataContext must not be changed when template is already applied.");
                }

                if (!this.MaximumNumberOfRows.HasValue)
                {
                    this.MaximumNumberOfRows = NamedListConfiguration.GetNumberOfItemsInLists(this.DataContextConnection);
                }
            };

            // FilterForm instances do not get this handler, so Return or F5 in a filter form never
            // starts a save.
            if (!(this is FilterForm))
            {
                this.KeyDown += (sender, e) =>
                {
                    if (e.Key == Key.Return || e.Key == Key.F5)
                    {
                        // On Return or F5 key save the form
                        this.SaveOnEnterKey(sender, e);
                    }
                };
            }

            // Mirrors the busy state into a tracing action: one is entered when busy begins and
            // none is open, and it is left when busy ends. The name falls back from FormName to
            // ModelEntityName to "unknown". Since the check happens at construction, turning
            // tracing on later does not affect this instance.
            if (Tracing.IsEnabled)
            {
                this.IsBusyChanged += (sender, e) =>
                {
                    if (this.IsBusy && this.TracingContext == null)
                    {
                        this.TracingContext = Tracing.Instance.EnterAction(string.IsNullOrEmpty(this.FormName) ? string.IsNullOrEmpty(this.ModelEntityName) ? "unknown" : this.ModelEntityName : this.FormName, NamedForm.TracingCategory, null, this);
                    }
                    else if (!this.IsBusy && this.TracingContext != null)
                    {
                        Tracing.Instance.LeaveAction(this.TracingContext);
                        this.TracingContext = null;
                    }
                };
            }
        }

        private List<CommandBinding> actionCommandBindings = new List<CommandBinding>();
        /// <summary>
        /// Subscriptions created in the constructor; OnClosed disposes and clears them.
        /// </summary>
        private List<IDisposable> disposables = new List<IDisposable>();
        /// <summary>
        /// Back-reference NamedLists created by ReloadFormGrid. They are closed on every rebuild
        /// and in OnClosed, since the tabs holding them are thrown away.
        /// </summary>
        private List<ApplicationPart> applicationParts = new List<ApplicationPart>();
        /// <summary>
        /// Backing store for ExecutableActions; UpdateExecutableActions clears and refills it in
        /// InvariantFriendlyName order.
        /// </summary>
        private ObservableCollection<ExecutableAction> executableActions = new ObservableCollection<ExecutableAction>();
        /// <summary>
        /// Sampling period in milliseconds for the three throttled LoadErrors subscriptions.
        /// </summary>
        private int delayTimeSpan = 300;

        /// <summary>
        /// Tags all registered comboboxes which are not yet loaded to allow loading them when all other comboboxes are loaded.
        /// </summary>
        private List<ISelector> unloadedComboboxes = new List<ISelector>();

        /// <summary>
        /// Stores all target names of registered lookup comboboxes which have already been loaded to ensure
        /// that lookup comboboxes asking for items in a given combobox are loaded when that combobox is loaded.
        /// </summary>
        private List<string> loadedDependencies = new List<string>();

        /// <summary>
        /// Guards the change callbacks: once true, changing FormName, ModelEntityName, ModelEntity
        /// or the DataContext throws, while changing Form or EntityObject rebuilds. Both
        /// OnApplyTemplate overloads set it, and SetForm may clear it again.
        /// </summary>
        protected bool TemplateApplied { get; private set; }
        /// <summary>
        /// Every selector whose load and error events this form has subscribed to. ReloadComboboxes
        /// uses it to skip ones already registered, and OnClosed unsubscribes and disposes each of
        /// them.
        /// </summary>
        protected List<ISelector> RegisteredLookupComboBoxes { get; private set; }
        /// <summary>
        /// Text of the disabled TextBox that was right-clicked last; the context menu's Copy item
        /// puts it on the clipboard.
        /// </summary>
        private string copyDisabledText = string.Empty;

        /// <summary>
        /// Template parts, handed to the internal OnApplyTemplate and fetched again in
        /// ReloadFormGrid when still missing after templating.
        /// </summary>
        private ItemsControl formTabControl;
        private Grid formGrid;
        /// <summary>
        /// NamedLists in Edit mode found inside cells. After the main object is saved, SaveObject
        /// runs the first view action of each on its items.
        /// </summary>
        private List<NamedList> editableLists = new List<NamedList>();
        /// <summary>
        /// Embedded NamedFormLists that were linked back to the edited object. SaveObject saves
        /// them after the main object and waits for all of them together.
        /// </summary>
        private List<NamedFormList> formLists = new List<NamedFormList>();
        /// <summary>
        /// True while LoadConfiguration's query for the edited object is running. ReloadFormGrid
        /// and OnApplyTemplate build nothing until the result arrives and the flag is cleared.
        /// </summary>
        private bool dependencyEntityObjectIsLoading;
        private int numberOfLookupComboboxes;
        /// <summary>
        /// Number of busy-indicating selectors that started loading but have not finished.
        /// ComboBox_ItemsLoading increments it and the RemoveBusyIndicator handlers decrement it;
        /// the form only counts as loaded at zero.
        /// </summary>
        private int comboboxCounter;
        /// <summary>
        /// Set when a save fails with a validation or security error. The next throttled LoadErrors
        /// run is then skipped, so the save's message stays visible.
        /// </summary>
        private bool errorFromSave;
        /// <summary>
        /// Remembers whether the pending save should close the dialog, because FinishSave runs only
        /// after the asynchronous save ends.
        /// </summary>
        private bool saveOnClose;
        /// <summary>
        /// Makes sure ReloadComboboxes adds just one busy job for the combobox phase, however often
        /// it runs.
        /// </summary>
        private bool jobForComboboxesAdded;
        /// <summary>
        /// Set by SetForm when DefaultFormName is an expression but no DependencyEntityObject
        /// exists yet. A later SetForm call then resolves the form again even though Form is
        /// already set.
        /// </summary>
        private bool formNotEvaluated;
        /// <summary>
        /// Set once SetForm has chosen a form. It turns off OnApplyTemplate's "exactly one of" and
        /// "not both Form and FormName" checks, because SetForm itself fills in FormName and Form.
        /// </summary>
        private bool formNameEvaluated;
        /// <summary>
        /// When true, the next Opened event closes the context menu at once; it is used for
        /// right-clicks that did not hit a disabled TextBox.
        /// </summary>
        private bool closeContextMenu;
        private ContextMenu menu;
        /// <summary>
        /// Kept from LoadConfiguration so CheckRelations can read the invalid relation name and
        /// uuid; it stays null when the form was not configured that way.
        /// </summary>
        private NamedFormConfiguration configuration;

        /// <summary>
        /// Builds a fallback layout with one tab and one section headed by the entity's
        /// friendly-name expression, and one column with a BoundCell for every property and
        /// relation. It adds a BackReferenceTab for each relation anywhere in the model that
        /// targets this entity. A null entity gives an empty Form. Example: properties Id, Doc (a
        /// FileProperty naming DocName as its file name column) and DocName plus relation Customer
        /// give cells for Id, Doc and Customer, and DocName is skipped.
        /// </summary>
        public static Form BuildDefaultForm(ModelEntityBase modelEntity, UI.Common.DataContextConnection connection)
        {
            Form form = new Form();

            if (modelEntity != null)
            {
                var localizer = connection.DataContext.Localizer;
                form.ModelEntityName = modelEntity.Name;
                Tab mainTab = new Tab()
                {
                    Header = "=:FriendlyName('" + modelEntity.Name + "')"
                };

                form.Tabs.Add(mainTab);
                Section mainSection = new Section()
                {
                    Header = "=:FriendlyName('" + modelEntity.Name + "')"
                };

                mainTab.Sections.Add(mainSection);

                SectionColumn mainColumn = new SectionColumn();
                mainSection.SectionColumns.Add(mainColumn);

                // Collects the file name, size and MIME type columns of every FileProperty, so
                // these helper columns get no cells of their own.
                List<string> propertiesToIgnore = new List<string>();

                // Dont render properties used by FileProperty
                // Those properties are calculated based on the byte array
                modelEntity.Properties.Where(p => p is FileProperty).Cast<FileProperty>().ToList().ForEach(fileProperty =>
                {
                    propertiesToIgnore.Add(fileProperty.FileNameColumn);
                    propertiesToIgnore.Add(fileProperty.FileSizeColumn);
                    propertiesToIgnore.Add(fileProperty.FileMimeTypeColumn);
                });

                foreach (ModelProperty property in modelEntity.Properties)
                {
                    if (!propertiesToIgnore.Contains(property.Name))
                    {
                        // Each cell uses the expression =Current.<name>, the same pattern
                        // ReloadFormGrid later matches when it applies parameters and default
                        // values to new objects.
                        mainColumn.Fields.Add(new BoundCell() { Content = string.Format("=Current.{0}", property.Name) });
                    }
                }

                foreach (Relation relation in modelEntity.Relations)
                {
                    mainColumn.Fields.Add(new BoundCell() { Content = string.Format("=Current.{0}", relation.Name) });
                }

                // Relations are gathered across all entities in model order, so the back-reference
                // tabs appear in that order after the main tab.
                foreach (Relation backReferenceRelation in connection.DataContext.Model.Entities.SelectMany(e => e.Relations).Where(r => r.Target == modelEntity))
                {
                    BackReferenceTab backReferenceTab = new BackReferenceTab() { BackReference = backReferenceRelation.BackReferenceName };
                    form.Tabs.Add(backReferenceTab);
                }
            }

            return form;
        }

        /// <summary>
        /// Returns the first enabled permission on the named entity view whose AccessType equals
        /// the combined Read|Update flag and which the environment does not satisfy. Each
        /// permission is checked on its own. It returns null when the view is missing or all checks
        /// pass. A permission with only Read or only Update is not considered, since the comparison
        /// is for equality.
        /// </summary>
        public static Permission FailingPermission(IDataContext dataContext, string formName)
        {
            if (dataContext.Model.EntityViews.Contains(formName))
            {
                foreach (Permission permission in dataContext.Model.EntityViews[formName].Permissions.Where(p => !p.IsDisabled && p.AccessType == (PermissionType.Read | PermissionType.Update)).ToArray())
                {
                    if (!PermissionEvaluator.HasPermissionForGivenPermissionTarget(new Permission[] { permission }, PermissionTarget.EntityView, dataContext.Environment, (PermissionType.Read | PermissionType.Update)))
                    {
                        return permission;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the include clause of the given form, or of the entity's DefaultFormName when
        /// formName is empty. It falls back to .Include(*) when no such view exists or its clause
        /// is empty. A DefaultFormName that is an '=' expression is looked up as written, not
        /// evaluated. The result is appended directly to the entity name in query text.
        /// </summary>
        public static string GetIncludeClause(UI.Common.DataContextConnection dataContextConnection, ModelEntityBase modelEntity, string formName)
        {
            string includeClause = string.Empty;
            string formNameFinal = formName;
            if (string.IsNullOrEmpty(formNameFinal))
            {
                formNameFinal = modelEntity.DefaultFormName;
            }

            if (!string.IsNullOrEmpty(formNameFinal) && dataContextConnection.DataContext.Model.EntityViews.Contains(formNameFinal))
            {
                EntityView view = dataContextConnection.DataContext.Model.EntityViews[formNameFinal];
                // The view's Configuration is cast to Form, so a view holding another kind of
                // configuration throws InvalidCastException here.
                Form form = (Form)view.Configuration;
                includeClause = form.IncludeClause;
            }

            if (string.IsNullOrEmpty(includeClause))
            {
                includeClause = ".Include(*)";
            }

            return includeClause;
        }

        /// <summary>
        /// Returns the entity's DefaultFormName, or the passed modelEntity's when one is given, and
        /// evaluates it against entityObject when it starts with '='. If the evaluation throws, the
        /// error is logged and shown, and the unevaluated text, still starting with '=', is
        /// returned.
        /// </summary>
        public static string GetDefaultForm(UI.Common.DataContextConnection dataContextConnection, EntityObject entityObject, ModelEntityBase modelEntity = null)
        {
            string defaultFormName = entityObject.Entity.DefaultFormName;
            if (modelEntity != null)
            {
                defaultFormName = modelEntity.DefaultFormName;
            }

            if (!string.IsNullOrEmpty(defaultFormName) && defaultFormName.StartsWith("="))
            {
                try
                {
                    defaultFormName = entityObject.Evaluate<string>(defaultFormName.Substring(1), dataContextConnection.DataContext.Environment);
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.Debug, ex, "The default form expression {0} could not be evaluated.", entityObject.Entity.DefaultFormName);
                    ErrorDialog.ShowErrorMessage(new Exception(string.Format("The default form expression {0} could not be evaluated.", entityObject.Entity.DefaultFormName), ex));
                }
            }

            return defaultFormName;
        }

        /// <summary>
        /// OnApplyTemplate is called when template is applied an template controls have to be set.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Calls the base class first so the template's named parts exist before the internal
            // overload looks them up.
            base.OnApplyTemplate();

            this.OnApplyTemplate(this.GetTemplateChild("PART_FormTabControl") as ItemsControl, this.GetTemplateChild("PART_FormGrid") as Grid);
            this.TemplateApplied = true;
            // The menu offers Copy for disabled TextBoxes, whose text cannot be selected; the
            // handlers below decide for each right-click whether it may stay open.
            menu = new ContextMenu();
            menu.StaysOpen = false;
            MenuItem copyItem = new MenuItem() { Header = Properties.Resources.NamedForm_Copy };
            menu.Items.Add(copyItem);
            this.ContextMenu = menu;
            copyItem.Click += (sender, e) => Clipboard.SetText(copyDisabledText);
            // When the right-click did not hit a disabled TextBox, closeContextMenu makes an
            // opening menu close at once. Closed then restores visibility and the flag for the
            // next attempt.
            menu.Opened += (sender, e) =>
            {
                if (closeContextMenu)
                {
                    menu.IsOpen = false;
                    closeContextMenu = false;
                }
            };
            menu.Closed += (sender, e) =>
            {
                menu.Visibility = Visibility.Visible;
                closeContextMenu = false;
            };

            // Hit-tests the click point for an element whose full type name is
            // System.Windows.Controls.TextBoxView and walks up to its TextBox. Only for a disabled
            // TextBox does it open the menu with that text and mark the event handled. An enabled
            // TextBox falls through untouched, and any other target collapses the menu.
            this.PreviewMouseRightButtonUp += (sender, e) =>
            {
                System.Windows.UIElement ue = this.GetElementsAtPointOfType<UIElement>(e.GetPosition(this)).Where(u => u.GetType().ToString() == "System.Windows.Controls.TextBoxView").FirstOrDefault();
                if (ue != null)
                {
                    TextBox tb = ue.ParentOfType<TextBox>();
                    if (tb != null && !tb.IsEnabled)
                    {
                        menu.Visibility = Visibility.Visible;
                        menu.IsOpen = true;
                        closeContextMenu = false;
                        this.copyDisabledText = tb.Text;
                        e.Handled = true;
                    }
                }
                else
                {
                    closeContextMenu = true;
                    menu.Visibility = Visibility.Collapsed;
                    menu.IsOpen = false;
                }
            };
            // Errors are loaded once through the dispatcher queue rather than inline, after the
            // template parts and content have been set up.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.LoadErrors();
            }));
        }

        /// <summary>
        /// Applies a saved NamedFormConfiguration. When only FormName is given, the entity name
        /// comes from the view's target entity. It sets either ModelEntityName or FormName, never
        /// both, which keeps OnApplyTemplate's "exactly one" rule. The edited object is then loaded
        /// by uuid, by the configured query, or created new. Both query branches keep
        /// dependencyEntityObjectIsLoading true until their result is applied on the dispatcher.
        /// </summary>
        public override void LoadConfiguration(ConfigurationViewModel configuration)
        {
            base.LoadConfiguration(configuration);
            NamedFormConfiguration namedFormConfiguration = configuration as NamedFormConfiguration;
            if (namedFormConfiguration != null)
            {
                this.configuration = namedFormConfiguration;
                string modelEntityName = namedFormConfiguration.ModelEntityName;
                if (string.IsNullOrEmpty(modelEntityName) && !string.IsNullOrEmpty(namedFormConfiguration.FormName))
                {
                    EntityView view = null;
                    if (DataContextConnection.DataContext.Model.EntityViews.TryGetValue(namedFormConfiguration.FormName, out view))
                    {
                        modelEntityName = view.TargetEntity.Name;
                    }
                }

                if (!string.IsNullOrEmpty(modelEntityName) && this.DataContextConnection.DataContext.Model.Entities.Contains(modelEntityName))
                {
                    var modelEntiy = this.DataContextConnection.DataContext.Model.Entities[modelEntityName];

                    if (string.IsNullOrEmpty(namedFormConfiguration.FormName))
                    {
                        this.ModelEntityName = modelEntiy.Name;
                    }
                    else
                    {
                        this.FormName = namedFormConfiguration.FormName;
                    }

                    // Busy job for the load; each branch below removes it, the query branches
                    // inside both their success and catch paths.
                    this.AddJob();

                    if (!string.IsNullOrEmpty(namedFormConfiguration.EntityObjectUuid))
                    {
                        // Load DependencyEntityObject asynchronously
                        this.dependencyEntityObjectIsLoading = true;
                        // Example: entity Order with clause .Include(*) gives From I In
                        // Order.Include(*) Where I.OrderUuid = @EntityObjectUuid Select I; the
                        // uuid column is the entity name followed by Uuid.
                        string includeClause = NamedForm.GetIncludeClause(this.DataContextConnection, modelEntiy, this.FormName);
                        string queryText = string.Format("From I In {0}{1} Where I.{0}Uuid = @EntityObjectUuid Select I", modelEntiy.Name, includeClause);
                        List<QueryParameter> parameter = new List<QueryParameter>();
                        // new Guid throws FormatException right away for a string that is not a
                        // valid Guid, before any query is sent.
                        parameter.Add(new QueryParameter("@EntityObjectUuid", new Guid(namedFormConfiguration.EntityObjectUuid)));
                        this.DataContextConnection.DataContext.SelectSingleAsync(queryText, parameter)
                            .ObserveOnDispatcher()
                            .Do(
                                e =>
                                {
                                    // EntityObject and SetForm are applied before the loading flag
                                    // is cleared, so the following ReloadFormGrid builds with the
                                    // loaded object and the chosen form. If building throws, the
                                    // form is disabled after showing the error.
                                    this.EntityObject = e;
                                    this.SetForm();

                                    try
                                    {
                                        this.dependencyEntityObjectIsLoading = false;
                                        this.ReloadFormGrid();
                                        this.SelectFirstTab();

                                        this.RemoveJob();
                                    }
                                    catch (Exception exception)
                                    {
                                        ErrorDialog.ShowErrorMessage(exception);
                                        this.IsEnabled = false;
                                        this.RemoveJob();
                                    }
                                }).Subscribe();
                    }
                    else if (!string.IsNullOrEmpty(namedFormConfiguration.Query))
                    {
                        // Load DependencyEntityObject asynchronously
                        this.dependencyEntityObjectIsLoading = true;
                        // The configured query text is passed unchanged and is expected to return
                        // a single object; the result is handled just like the uuid branch.
                        this.DataContextConnection.DataContext.SelectSingleAsync(namedFormConfiguration.Query)
                            .ObserveOnDispatcher()
                            .Do(e =>
                            {
                                this.EntityObject = e;
                                this.SetForm();

                                try
                                {
                                    this.dependencyEntityObjectIsLoading = false;
                                    this.ReloadFormGrid();
                                    this.SelectFirstTab();

                                    this.RemoveJob();
                                }
                                catch (Exception exception)
                                {
                                    ErrorDialog.ShowErrorMessage(exception);
                                    this.IsEnabled = false;
                                    this.RemoveJob();
                                }
                            }).Subscribe();
                    }
                    else
                    {
                        // Without uuid or query a new object is created right away, so no load is
                        // pending and the job is removed at once.
                        this.EntityObject = modelEntiy.CreateEntityObject<EntityObject>(this.DataContextConnection.DataContext.Environment);
                        this.RemoveJob();
                    }
                }

                // Cleared and refilled on every call. ReloadFormGrid uses parameters as default
                // values for new objects, and ReloadComboboxes uses them to decide which selectors
                // show a busy indicator.
                this.Parameters.Clear();
                if (namedFormConfiguration.Parameters != null)
                {
                    foreach (var parameter in namedFormConfiguration.Parameters)
                    {
                        this.Parameters.Add(new Parameter() { Name = parameter.Name, Value = parameter.Value });
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the form like SetForm but changes no state: Form if set, otherwise FormName,
        /// otherwise the entity's DefaultFormName. If that form has a Width it returns that width
        /// with NaN height, otherwise DefaultWidth by DefaultHeight. Example: Width 900 gives 900
        /// by NaN. Reading ModelEntity here throws when neither EntityObject nor a valid
        /// ModelEntityName is available.
        /// </summary>
        public override Size GetDefaultWindowSize()
        {
            var form = this.Form;
            if (form == null)
            {
                string formName = this.FormName;
                if (string.IsNullOrEmpty(formName))
                {
                    if (this.ModelEntity != null)
                    {
                        formName = this.ModelEntity.DefaultFormName;
                    }
                    else if (!string.IsNullOrEmpty(this.ModelEntityName) && this.DataContextConnection.DataContext.Model.Entities.Contains(this.ModelEntityName))
                    {
                        formName = this.DataContextConnection.DataContext.Model.Entities[this.ModelEntityName].DefaultFormName;
                    }
                }

                if (!string.IsNullOrEmpty(formName) && this.DataContextConnection.DataContext.Model.EntityViews.Contains(formName))
                {
                    form = this.DataContextConnection.DataContext.Model.EntityViews[formName].Configuration as Form;
                }
            }

            if (form != null)
            {
                if (form.Width.HasValue)
                {
                    return new Size(form.Width.Value, double.NaN);
                }
            }

            return new Size(DefaultWidth, DefaultHeight);
        }

        /// <summary>
        /// Releases everything this form subscribed to: the data-updated event, and each registered
        /// selector's loading, loaded and error handlers. Both variants of each handler are
        /// removed, since only one of them was attached. It then disposes each selector, detaches
        /// the wrapper's PropertyChanged handler, disposes the throttled subscriptions and closes
        /// the back-reference lists.
        /// </summary>
        public override void OnClosed()
        {
            base.OnClosed();
            EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Unsubscribe(this.ModelEntityDataUpdated);
            foreach (var lookupComboBox in this.RegisteredLookupComboBoxes)
            {
                lookupComboBox.ItemsLoading -= ComboBox_ItemsLoading;
                lookupComboBox.ErrorOccured -= ComboBox_ErrorOccured;
                lookupComboBox.ErrorOccured -= ComboBox_ErrorOccuredRemoveBusyIndicator;
                lookupComboBox.ItemsLoaded -= ComboBox_ItemsLoaded;
                lookupComboBox.ItemsLoaded -= ComboBox_ItemsLoadedRemoveBusyIndicator;
                lookupComboBox.Dispose();
            }

            this.RegisteredLookupComboBoxes.Clear();
            this.unloadedComboboxes.Clear();
            if (this.DependencyEntityObject != null)
            {
                this.DependencyEntityObject.PropertyChanged -= this.EntityObject_PropertyChanged;
            }

            foreach (var disposable in this.disposables)
            {
                disposable.Dispose();
            }

            this.disposables.Clear();
            this.CloseApplicationParts();
            this.applicationParts.Clear();
        }

        /// <summary>
        /// Only a RadTabItem gets selected; plain HeaderedContentControl tabs, or an empty tab
        /// control, are left as they are.
        /// </summary>
        public void SelectFirstTab()
        {
            // Select first tab
            if (this.formTabControl != null && this.formTabControl.Items.Count > 0 && this.formTabControl.Items[0] is RadTabItem)
            {
                ((RadTabItem)this.formTabControl.Items[0]).IsSelected = true;
            }
        }

        /// <summary>
        /// Handles data-updated events published anywhere, including from background tasks such as
        /// FinishSave's, which is why the work is queued on the dispatcher.
        /// </summary>
        public void ModelEntityDataUpdated(ModelEntityDataUpdatedEventArgs e)
        {
            ModelEntityBase modelEntity = e.ModelEntity;
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // With AutoRefreshOnDataUpdates set, the first NamedList in each tab reloads
                // unless its edit entity is the updated one. The edited object is queried again
                // only when it is saved and of a different entity than the updated one, so events
                // for the form's own entity, like FinishSave's, do not re-query it.
                if (!(this is FilterForm) && this.Form.AutoRefreshOnDataUpdates)
                {
                    RadTabControl radTabControl = this.formTabControl as RadTabControl;
                    if (radTabControl != null)
                    {
                        foreach (HeaderedContentControl hcc in radTabControl.Items.Cast<HeaderedContentControl>())
                        {
                            if (hcc != null)
                            {
                                NamedList namedList = ((UIElement)hcc.Content).ChildrenOfType<NamedList>(NamedForm.childrenSearchExcludeTypes).FirstOrDefault();
                                if (namedList != null && namedList.EditModelEntity != null && namedList.EditModelEntity.Name != modelEntity.Name)
                                {
                                    namedList.ReloadData(false);
                                }
                            }
                        }
                    }

                    if (this.EntityObject != null && !this.EntityObject.IsNew && modelEntity.Name != this.EntityObject.ModelEntityName)
                    {
                        string queryText = string.Format("From I In {0}{1} Where I.{0}Uuid = @EntityObjectUuid Select I", this.EntityObject.ModelEntityName, GetIncludeClause(this.DataContextConnection, this.EntityObject.Entity, this.FormName));
                        List<QueryParameter> parameter = new List<QueryParameter>();
                        parameter.Add(new QueryParameter("@EntityObjectUuid", this.EntityObject.ObjectUuid));
                        this.DataContextConnection.DataContext.SelectSingleAsync(queryText, parameter)
                            .ObserveOnDispatcher()
                            .Do(eo =>
                            {
                                var eov = eo;

                                // The fresh copy is merged into the existing wrapper instead of
                                // replacing it, so DependencyEntityObject keeps its value and
                                // OnDependencyEntityObjectChanged does not run.
                                this.DependencyEntityObject.MergeFrom(eov);
                            }).Subscribe();
                    }
                }
            }));
        }

        /// <summary>
        /// Checks the combination of inputs before building. Without an EntityObject, exactly one
        /// of ModelEntityName, Form or FormName must be set unless SetForm already ran, and forms
        /// other than FilterForm get a new object. With an EntityObject, Form and FormName must not
        /// both be set, and ModelEntityName must match by full or non-prefixed name. Exceptions are
        /// logged, shown and stored in Error instead of propagating.
        /// </summary>
        internal virtual void OnApplyTemplate(ItemsControl formTabControl, Grid formGrid)
        {
            try
            {
                this.formTabControl = formTabControl;
                this.formGrid = formGrid;

                if (this.DataContextConnection != null)
                {
                    if (this.EntityObject == null)
                    {
                        // Each condition counts as 0 or 1: FormName alone gives 0+0+1 = 1 and
                        // passes, FormName with ModelEntityName gives 2 and throws, and nothing
                        // set gives 0 and throws.
                        if (!this.formNameEvaluated && Convert.ToInt16(!string.IsNullOrEmpty(this.ModelEntityName)) + Convert.ToInt16(this.Form != null) + Convert.ToInt16(!string.IsNullOrEmpty(this.FormName)) != 1)
                        {
                            Logger.Write(LogLevel.Debug, "When the EntityObject property is not set excactly one of the properties ModelEntityName, Form or FormName has to be set.");
                            throw new Exception("When the EntityObject property is not set, excactly one of the properties ModelEntityName, Form or FormName has to be set.");
                        }

                        if (this.Form != null)
                        {
                            this.ModelEntityName = this.Form.ModelEntityName;
                        }
                        else if (!string.IsNullOrEmpty(this.FormName))
                        {
                            // A FormName that is not among the model's entity views is rejected
                            // with a logged message before any lookup of it could fail.
                            if (!this.DataContextConnection.DataContext.Model.EntityViews.Contains(this.FormName))
                            {
                                Logger.Write(LogLevel.Debug, "FormName {0} is not valid.", this.FormName);
                                throw new Exception(string.Format("FormName {0} is not valid.", this.FormName));
                            }

                            EntityView view = this.DataContextConnection.DataContext.Model.EntityViews[this.FormName];
                            this.Form = (Form)view.Configuration;
                            this.ModelEntityName = this.Form.ModelEntityName;
                        }
                        else if (!string.IsNullOrEmpty(this.ModelEntityName) && !this.DataContextConnection.DataContext.Model.Entities.Contains(this.ModelEntityName))
                        {
                            Logger.Write(LogLevel.Debug, "ModelEntityName {0} is not valid.", this.ModelEntityName);
                            throw new Exception(string.Format("ModelEntityName {0} is not valid.", this.ModelEntityName));
                        }

                        // A FilterForm keeps EntityObject null; ReloadFormGrid later wraps a new
                        // object of the form's entity for it.
                        if (!(this is FilterForm))
                        {
                            this.EntityObject = this.DataContextConnection.DataContext.Model.Entities[this.ModelEntityName].CreateEntityObject<EntityObject>(this.DataContextConnection.DataContext.Environment);
                        }
                    }
                    else
                    {
                        if (!this.formNameEvaluated && this.Form != null && !string.IsNullOrEmpty(this.FormName))
                        {
                            Logger.Write(LogLevel.Debug, "When the EntityObject property is set only one of the properties Form and FormName can be set.");
                            throw new Exception("When the EntityObject property is set only one of the properties Form and FormName can be set.");
                        }

                        // Both the non-prefixed and the full entity name are accepted as a match
                        // for the supplied ModelEntityName.
                        if (!string.IsNullOrEmpty(this.ModelEntityName) && this.EntityObject.Entity.NonPrefixedName != this.ModelEntityName && this.EntityObject.Entity.Name != this.ModelEntityName)
                        {
                            Logger.Write(LogLevel.Debug, "When the EntityObject property is set the ModelEntityName must not be different.");
                            throw new Exception("When the EntityObject property is set the ModelEntityName must not be different.");
                        }

                        // Normalizes ModelEntityName to the object's full entity name, which may
                        // differ from a non-prefixed name the caller gave.
                        this.ModelEntityName = this.EntityObject.ModelEntityName;

                        if (!string.IsNullOrEmpty(this.FormName))
                        {
                            if (!this.DataContextConnection.DataContext.Model.EntityViews.Contains(this.FormName))
                            {
                                Logger.Write(LogLevel.Debug, "FormName {0} is not valid.", this.FormName);
                                throw new Exception(string.Format("FormName {0} is not valid.", this.FormName));
                            }

                            EntityView view = this.DataContextConnection.DataContext.Model.EntityViews[this.FormName];
                            this.Form = (Form)view.Configuration;
                        }
                    }

                    // SetForm fills Form from FormName, from DefaultFormName or from
                    // BuildDefaultForm when nothing has set it yet, so Form is known for the check
                    // below.
                    this.SetForm();

                    if (!(this is FilterForm) && !string.IsNullOrEmpty(this.Form.ModelEntityName) && this.ModelEntity.Name != this.Form.ModelEntityName)
                    {
                        Logger.Write(LogLevel.Debug, "The ModelEntityName of the Form has to match the ModelEntityName of the Entity");
                        throw new Exception("The ModelEntityName of the Form has to match the ModelEntityName of the Entity");
                    }

                    // While LoadConfiguration's query is still running, building is left to its
                    // completion callback.
                    if (!this.dependencyEntityObjectIsLoading)
                    {
                        this.ReloadFormGrid();
                    }

                    this.TemplateApplied = true;
                }

                // Add key binding to allow switching Tabs with Strg + Tab and Strg + Shift + Tab
                if (this.formTabControl != null && !(this is FilterForm))
                {
                    // Ctrl+Tab or Ctrl+PageDown selects the next tab, and Ctrl+Shift+Tab or
                    // Ctrl+PageUp the previous one, wrapping at both ends. Example with 3 tabs:
                    // next from index 2 gives 3, which wraps to 0; previous from 0 gives -1, which
                    // wraps to 2.
                    this.PreviewKeyDown += (sender, e) =>
                    {
                        if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                        {
                            if (e.Key == Key.Tab || e.Key == Key.Next || e.Key == Key.Prior)
                            {
                                var radTabControl = this.formTabControl as RadTabControl;
                                if (radTabControl != null)
                                {
                                    int newSelectedIndex = radTabControl.SelectedIndex;

                                    if (((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && e.Key == Key.Tab) || e.Key == Key.Prior)
                                    {
                                        newSelectedIndex--;

                                        if (newSelectedIndex < 0)
                                        {
                                            // Begin with last tab
                                            newSelectedIndex = radTabControl.Items.Count - 1;
                                        }
                                    }
                                    else if (((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && e.Key == Key.Tab) || e.Key == Key.Next)
                                    {
                                        newSelectedIndex++;

                                        if (newSelectedIndex >= radTabControl.Items.Count)
                                        {
                                            // Begin with first tab
                                            newSelectedIndex = 0;
                                        }
                                    }

                                    radTabControl.SelectedIndex = newSelectedIndex;
                                }
                            }
                        }
                    };
                }

                // OnClosed unsubscribes this handler again, so the closed form no longer receives
                // data-updated events.
                EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Subscribe(this.ModelEntityDataUpdated);
            }
            catch (Exception ex)
            {
                // Storing the exception text in Error sets HasError and disables the save
                // commands' use of this form until errors are reloaded.
                Logger.Write(LogLevel.Debug, ex);
                ErrorDialog.ShowErrorMessage(ex);
                this.Error = ex.ToString();
            }
        }

        /// <summary>
        /// Lookup combobox dependencies are only calculated (ReloadItems is called) when all other comboboxes are loaded.
        /// </summary>
        internal void ReloadComboboxes()
        {
            // Does nothing until a tab's ScrollViewer tagged FormScrollViewer exists. It collects
            // LookupComboBox, RadioButtonList and TreeViewComboBox selectors that have not loaded
            // data and registers the new ones. Selectors without Dependencies start loading at
            // once, and the rest wait in unloadedComboboxes until ComboBox_ItemsLoaded has
            // recorded all their targets.
            if (this.ChildrenOfType<ScrollViewer>(childrenSearchExcludeTypes).FirstOrDefault(s => s.Tag != null && s.Tag.ToString() == "FormScrollViewer") != null)
            {
                // Reload comboboxes
                var comboboxes = this.ChildrenOfType<LookupComboBox>(childrenSearchExcludeTypes).Where(c => !c.DataLoaded).Cast<ISelector>()
                    .Union(this.ChildrenOfType<RadioButtonList>(childrenSearchExcludeTypes).Where(c => !c.DataLoaded).Cast<ISelector>())
                    .Union(this.ChildrenOfType<TreeViewComboBox>(childrenSearchExcludeTypes).Where(c => !c.DataLoaded).Cast<ISelector>()).ToList();

                // With no pending selector and the form not yet loaded, it only counts as loaded
                // while IsBusy is false; otherwise a later call or load event decides.
                if (comboboxes.Count() == 0 && !this.FormIsLoaded)
                {
                    // In this case it is likely that the form could not be loaded because of an error
                    if (!this.IsBusy)
                    {
                        this.FormIsLoaded = true;
                        this.OnFormLoaded();
                    }
                }
                else
                {
                    // Only register comboboxes which are not yet registered
                    var comboboxesToBeRegistered = comboboxes.Except(this.RegisteredLookupComboBoxes).ToList();
                    // Selectors registered by an earlier call are left out, so handlers are never
                    // attached twice to the same selector.
                    if (comboboxesToBeRegistered.Count > 0)
                    {
                        // Add a job which must be removed when all comboboxes are loaded
                        if (!this.jobForComboboxesAdded)
                        {
                            this.AddJob();
                            this.jobForComboboxesAdded = true;
                        }

                        // Select all dependencies of all comboboxes into a single list
                        var allDependencies = comboboxes.Where(c => !string.IsNullOrEmpty(c.Dependencies)).SelectMany(c => c.Dependencies.Split(',').Select(d => d.Replace("APP_", string.Empty).Replace("USR_", string.Empty).Replace("SYS_", string.Empty))).ToList();

                        // The dependency list built just above strips the prefixes APP_, USR_ and
                        // SYS_ from every entry, so entries compare with selector targets; for
                        // example "APP_Country,Region" contributes Country and Region.
                        bool anyShowBusyIndicator = false;
                        comboboxesToBeRegistered.ForEach(cb =>
                        {
                            if (!this.RegisteredLookupComboBoxes.Contains(cb))
                            {
                                // Some comboboxes should show busy indicator while loading
                                bool showBusyIndicator = (cb is LookupComboBox && (((LookupComboBox)cb).SelectFirst || ((LookupComboBox)cb).Tag != null)) || allDependencies.Contains(cb.Target) || this.Parameters.FirstOrDefault(p => p.Name == cb.Target) != null;
                                // A selector shows the busy indicator when it is a LookupComboBox
                                // with SelectFirst or a Tag, when another selector depends on its
                                // target, or when a parameter carries its target's name. Only
                                // these get ItemsLoading and so count in comboboxCounter; the
                                // others get only the plain load and error handlers.
                                anyShowBusyIndicator |= showBusyIndicator;
                                if (showBusyIndicator)
                                {
                                    cb.ItemsLoading += this.ComboBox_ItemsLoading;
                                    cb.ItemsLoaded += this.ComboBox_ItemsLoadedRemoveBusyIndicator;
                                    cb.ErrorOccured += this.ComboBox_ErrorOccuredRemoveBusyIndicator;
                                }
                                else
                                {
                                    cb.ItemsLoaded += this.ComboBox_ItemsLoaded;
                                    cb.ErrorOccured += this.ComboBox_ErrorOccured;
                                }

                                // Selectors without dependencies load immediately; dependent ones
                                // wait in unloadedComboboxes until their targets report loaded.
                                if (string.IsNullOrEmpty(cb.Dependencies))
                                {
                                    cb.ReloadItems();
                                }
                                else
                                {
                                    this.unloadedComboboxes.Add(cb);
                                }

                                this.RegisteredLookupComboBoxes.Add(cb);
                            }
                        });

                        // When none of the new selectors shows a busy indicator and none is
                        // counting, the combobox job is removed and the form counts as loaded
                        // right away instead of waiting for a load event.
                        if (!anyShowBusyIndicator && !this.FormIsLoaded && this.comboboxCounter == 0)
                        {
                            // No busy indicator is shown by this comboboxes so form should be treated loaded
                            // This solves the problem that ~10 secs are needed to recognize that no busy indicator is shown
                            this.RemoveJob();
                            this.FormIsLoaded = true;
                            this.OnFormLoaded();
                        }

                        // If every newly registered selector is dependent and nothing is counting,
                        // they would only load from another selector's ItemsLoaded, so all parked
                        // selectors load now. Example: two new selectors, both with Dependencies:
                        // 2 equals 2 and the counter is 0, so both reload.
                        if (comboboxesToBeRegistered.Count == this.unloadedComboboxes.Count && this.comboboxCounter == 0)
                        {
                            // All comboboxes perform load
                            this.unloadedComboboxes.ToList().ForEach(cb =>
                            {
                                cb.ReloadItems();
                            });
                        }
                    }
                }

                this.numberOfLookupComboboxes = comboboxes.Count();
            }
        }

        /// <summary>
        /// Occurs when the form is loaded.
        /// </summary>
        protected virtual void OnFormLoaded()
        {
            // Each place that raises this event sets FormIsLoaded to true just before, so handlers
            // can rely on the flag.
            if (this.FormLoaded != null)
            {
                this.FormLoaded(this, new EventArgs());
            }
        }

        /// <summary>
        /// Reacts to a model change reported by the base class: the resource error and IsValid
        /// false are set at once, while ModelHasChanged is set through the dispatcher. After that,
        /// LoadErrors stops overwriting the error and Save only shows it.
        /// </summary>
        protected override void OnModelHasChanged()
        {
            base.OnModelHasChanged();
            this.Error = Properties.Resources.NamedForm_DataModelChanged;
            this.IsValid = false;

            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.ModelHasChanged = true;
            }));
        }

        /// <summary>
        /// Forces the form to be reloaded.
        /// </summary>
        protected void ReloadFormGrid()
        {
            // Rebuilds the tab control or grid from Form. It removes the generated tabs but keeps
            // the built-in filter tabs and makes sure a DependencyEntityObject exists. On a failed
            // permission it shows only a message; otherwise it creates, for each tab, either a
            // back-reference NamedList or a section layout of labels and content controls bound to
            // the wrapper. While the edited object is still loading it returns at once, and
            // LoadConfiguration calls it again afterwards.
            if (this.dependencyEntityObjectIsLoading)
            {
                return;
            }

            // When this runs after templating but the internal OnApplyTemplate got no parts, they
            // are fetched from the template here.
            if (this.TemplateApplied)
            {
                if (this.formTabControl == null)
                {
                    this.formTabControl = this.GetTemplateChild("PART_FormTabControl") as ItemsControl;
                }

                if (this.formGrid == null)
                {
                    this.formGrid = this.GetTemplateChild("PART_FormGrid") as Grid;
                }
            }

            // The header is rebuilt on every call, since Form, and with it its Header expression,
            // may have changed.
            this.BuildHeaderBinding();

            if (this.formTabControl != null && this.DataContextConnection != null)
            {
                // Back-reference lists from the previous build are closed before their tabs are
                // removed.
                this.CloseApplicationParts();
                this.applicationParts.Clear();
                // Counts the predefined filter tabs (0, 1 or 2), so new tabs are inserted before
                // them and the filter tabs stay at the end.
                int nrOfHiddenTabs = 0;

                if (this.formTabControl.Items.Cast<HeaderedContentControl>().Count(t => t.Name == "PART_CustomFilterTabItem") > 0)
                {
                    nrOfHiddenTabs++;
                }

                if (this.formTabControl.Items.Cast<HeaderedContentControl>().Count(t => t.Name == "PART_FullTextFilterTabItem") > 0)
                {
                    nrOfHiddenTabs++;
                }

                this.formTabControl.Items.Cast<HeaderedContentControl>().Where(t => t.Name != "PART_CustomFilterTabItem" && t.Name != "PART_FullTextFilterTabItem").ToList().ForEach(t =>
                {
                    this.formTabControl.Items.Remove(t);
                });

                // Without tabs, everything except the tab control itself is removed from the grid,
                // so the single tab's content can be added straight into it.
                if (!this.ShowTabs)
                {
                    this.formGrid.Children.Cast<UIElement>().Where(c => !(c is ItemsControl) || ((ItemsControl)c).Name != "PART_FormTabControl").ToList().ForEach(c =>
                    {
                        this.formGrid.Children.Remove(c);
                    });
                }

                if (this.Form != null)
                {
                    if (string.IsNullOrEmpty(this.ModelEntityName))
                    {
                        this.ModelEntityName = this.Form.ModelEntityName;
                    }

                    // The wrapper is created once, from the current EntityObject, or from a new
                    // object of the form's entity when there is none (as on a FilterForm). A
                    // wrapper that exists but has no object gets a new object instead.
                    if (this.DependencyEntityObject == null)
                    {
                        if (this.EntityObject != null)
                        {
                            // Create a dependency entity object with a calculated EntityObject as root node
                            this.DependencyEntityObject = DependencyEntityObject.Create(this.EntityObject, this.DataContextConnection.DataContext);
                        }
                        else
                        {
                            // Create a dependency entity object based on an uncalculated EntityObject as root node
                            this.DependencyEntityObject = DependencyEntityObject.Create(this.Form.GetModelEntity(this.DataContextConnection.DataContext).CreateEntityObject<EntityObject>(this.DataContextConnection.DataContext.Environment), this.DataContextConnection.DataContext);
                        }
                    }
                    else if (this.DependencyEntityObject.EntityObject == null)
                    {
                        this.DependencyEntityObject.EntityObject = this.Form.GetModelEntity(this.DataContextConnection.DataContext).CreateEntityObject<EntityObject>(this.DataContextConnection.DataContext.Environment);
                    }

                    // IsReadOnly disables each tab's grid below and makes CanSave return false.
                    this.IsReadOnly = this.DependencyEntityObject.EntityObject.IsReadOnly;

                    // Both the initial Read permission and the view permission found by
                    // FailingPermission must pass. A failing view permission's localized message
                    // replaces the generic one.
                    Permission failingPermission = null;
                    if (!string.IsNullOrEmpty(this.FormName))
                    {
                        failingPermission = NamedForm.FailingPermission(this.DataContextConnection.DataContext, this.FormName);
                    }

                    if (!PermissionEvaluator.HasInitialEntityPermission(this.DependencyEntityObject.EntityObject, PermissionType.Read) || failingPermission != null)
                    {
                        string message = Properties.Resources.NamedForm_NoPermission;

                        if (failingPermission != null)
                        {
                            message = this.DataContextConnection.DataContext.Localizer.GetLocalizedMessage(failingPermission, Thread.CurrentThread.CurrentUICulture);
                        }

                        if (this.ShowTabs)
                        {
                            this.formTabControl.Items.Clear();

                            if (this.formTabControl is RadTabControl)
                            {
                                this.formTabControl.Items.Add(new RadTabItem() { Header = Properties.Resources.NamedForm_NoPermissionTitle, Content = new TextBlock() { Text = message, Margin = new Thickness(20) } });
                            }
                            else
                            {
                                this.formTabControl.Items.Add(new HeaderedContentControl() { Header = Properties.Resources.NamedForm_NoPermissionTitle, Content = new TextBlock() { Text = message, Margin = new Thickness(20) } });
                            }
                        }
                        else
                        {
                            this.formGrid.Children.Add(new TextBlock() { Text = message });
                        }

                        // Returning here also skips the InvalidateCanExecute calls at the end, so
                        // the commands keep their previous state.
                        return;
                    }

                    // Only BoundCells in the first section column of tabs that are not
                    // back-reference tabs, and whose Content ends with .APP_UserAccount, are
                    // removed. They are removed from this.Form's own field lists, so later
                    // rebuilds of the same Form do not contain them either.
                    if (this.Form.ModelEntityName == NamedForm.UserDetailEntityName)
                    {
                        // Remove Cell containing UserAccount reference as it must not be changed from outside
                        this.Form.Tabs.Where(t => !(t is BackReferenceTab)).SelectMany(t => t.Sections).SelectMany(s => s.SectionColumns[0].Fields.Select(f => new KeyValuePair<Section, Cell>(s, f))).Where(p => p.Value is BoundCell && ((BoundCell)p.Value).Content.EndsWith(".APP_UserAccount")).ToList().ForEach(p =>
                        {
                            p.Key.SectionColumns[0].Fields.Remove(p.Value);
                        });
                    }

                    // A FilterForm nested inside another NamedForm builds no tabs; every other
                    // form, including a top-level FilterForm, builds them.
                    if (!(this is FilterForm) || this.ParentOfType<NamedForm>() == null)
                    {
                        // Only create mainTab for combobox filter forms
                        int tabIndex = 0;
                        foreach (var formTab in this.Form.Tabs)
                        {
                            // With ShowTabs false only the first tab is built, since tabIndex is
                            // already 1 when the second tab comes up.
                            if (tabIndex == 0 || this.ShowTabs)
                            {
                                // Only use first tab if main tab is set to hidden
                                tabIndex++;

                                // Starts at -1 so the first row added becomes row 0.
                                int rowCount = -1;
                                // Read-only objects disable each tab's whole grid.
                                // IsSharedSizeScope lets label columns in separate section grids
                                // share widths through the group names set below.
                                Grid internalGrid = new Grid() { IsEnabled = !this.IsReadOnly };
                                internalGrid.SetValue(GridLayout.IsSharedSizeScopeProperty, true);
                                internalGrid.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Visible);

                                FrameworkElement content = internalGrid;
                                // Back-reference tabs get no ScrollViewer. The others are wrapped
                                // in one tagged FormScrollViewer, which ReloadComboboxes waits for
                                // before doing anything.
                                if (!(formTab is BackReferenceTab))
                                {
                                    content = new ScrollViewer() { HorizontalScrollBarVisibility = this.HorizontalScrollBarVisibility, VerticalScrollBarVisibility = this.VerticalScrollBarVisibility, BorderThickness = new Thickness(0), Content = content, Tag = "FormScrollViewer" };
                                }

                                HeaderedContentControl tabItem = null;
                                if (this.ShowTabs)
                                {
                                    if (this.formTabControl is RadTabControl)
                                    {
                                        tabItem = new RadTabItem() { Content = content };
                                        this.BuildBinding(formTab.Header, tabItem, HeaderedContentControl.HeaderProperty);
                                    }
                                    else
                                    {
                                        tabItem = new HeaderedContentControl() { Content = content };
                                        this.BuildBinding(formTab.Header, tabItem, HeaderedContentControl.HeaderProperty);
                                    }

                                    // Insert normal tab items but leave the predefined filter tab items at back
                                    this.formTabControl.Items.Insert(this.formTabControl.Items.Count - nrOfHiddenTabs, tabItem);
                                }
                                else
                                {
                                    this.formGrid.Children.Add(content);
                                }

                                // A back-reference tab shows the list of objects whose relation
                                // points at the edited object, instead of sections.
                                if (formTab is BackReferenceTab)
                                {
                                    // Add list for back reference relation
                                    BackReferenceTab backReferenceTab = (BackReferenceTab)formTab;
                                    Relation backReferenceRelation = ModelEntity.FindRelationByBackReference(backReferenceTab.BackReference);
                                    if (this.ShowTabs)
                                    {
                                        // If the active tab changes cells within the tab need to be revalidated (error binding)
                                        // But this is a bit tricky when the tab is disabled because the back reference list already
                                        // shows data (e.g. user detail form and the user persons sub list)
                                        tabItem.SetBinding(IsEnabledProperty, new Binding("IsEntityObjectSaved") { Source = this });

                                        // An empty header falls back to the localized
                                        // back-reference name of the relation.
                                        if (tabItem.Header == null || tabItem.Header.ToString().Length == 0)
                                        {
                                            tabItem.Header = this.DataContextConnection.DataContext.Localizer.GetLocalizedBackReferenceFriendlyName(backReferenceRelation, Thread.CurrentThread.CurrentUICulture);
                                        }
                                    }

                                    // The list shows the named list of the tab, or a default list
                                    // of the relation's parent entity. HiddenConditions limits it
                                    // to rows whose relation equals the edited object.
                                    NamedList referenceList = new NamedList()
                                    {
                                        DoNotLoadReportViews = true,
                                        MaximumNumberOfRows = this.MaximumNumberOfRows,
                                        DataContextConnection = this.DataContextConnection,
                                        ShowToolbar = true,
                                        IsFilterExpanded = false
                                    };

                                    // Tracked so CloseApplicationParts can close the list on the
                                    // next rebuild or in OnClosed.
                                    this.applicationParts.Add(referenceList);

                                    referenceList.HiddenConditions.Add(backReferenceRelation.Name, DependencyEntityObject.EntityObject);
                                    if (string.IsNullOrEmpty(backReferenceTab.List))
                                    {
                                        referenceList.ModelEntityName = backReferenceRelation.Parent.Name;
                                    }
                                    else
                                    {
                                        referenceList.ListName = backReferenceTab.List;
                                    }

                                    internalGrid.Children.Add(referenceList);
                                }
                                else
                                {
                                    // The form's Padding becomes the margin of each section tab's
                                    // grid; back-reference tabs keep none.
                                    internalGrid.Margin = this.Padding;

                                    internalGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                                    bool firstSection = true;
                                    foreach (var section in formTab.Sections)
                                    {
                                        // A header takes its own auto row spanning five columns,
                                        // enough for two section columns. firstSection is cleared
                                        // even for a section without a header, so
                                        // FirstSectionHeaderStyle only applies when the first
                                        // section has a header.
                                        if (!string.IsNullOrEmpty(section.Header))
                                        {
                                            internalGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                                            rowCount++;
                                            ContentControl headerControl = new ContentControl();
                                            this.BuildBinding(section.Header, headerControl, ContentControl.ContentProperty);
                                            headerControl.IsTabStop = false;
                                            headerControl.SetValue(Grid.RowProperty, rowCount);
                                            headerControl.SetValue(Grid.ColumnProperty, 0);
                                            headerControl.SetValue(Grid.ColumnSpanProperty, 5);
                                            headerControl.Style = firstSection ? this.FirstSectionHeaderStyle : this.SectionHeaderStyle;
                                            internalGrid.Children.Add(headerControl);
                                        }

                                        firstSection = false;
                                        internalGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                                        rowCount++;

                                        // Content controls are collected here in tab order and
                                        // added to sectionGrid only at the end, because WPF
                                        // keyboard navigation follows child order when no TabIndex
                                        // is set.
                                        List<ContentControl> tabIndexControls = new List<ContentControl>();

                                        //// Create a Grid for each section to allow arranging the columns in a section in different sizes.

                                        Grid sectionGrid = new Grid();
                                        // Each section gets its own grid, so columns can size per
                                        // section while label widths are still shared through the
                                        // size groups.
                                        sectionGrid.SetValue(Grid.RowProperty, rowCount);
                                        sectionGrid.SetValue(Grid.ColumnProperty, 0);
                                        internalGrid.Children.Add(sectionGrid);

                                        // Starts at -1 and is incremented per section column, so
                                        // the first column is 0.
                                        int sectionColumn = -1;
                                        // For every section column after the first, lists the rows
                                        // already covered by a cell spanning in from a column to
                                        // its left, so cells in that column skip those rows.
                                        Dictionary<int, List<int>> colSpanRows = new Dictionary<int, List<int>>();
                                        for (int i = 1; i < section.SectionColumns.Count; i++)
                                        {
                                            colSpanRows.Add(i, new List<int>());
                                        }

                                        foreach (var column in section.SectionColumns)
                                        {
                                            // Row counter within the current section column; it
                                            // starts at -1 because it is increased before each
                                            // cell is placed.
                                            int sectionRow = -1;

                                            // A separator column only appears before the second
                                            // and later section columns, which keeps the
                                            // three-columns-per-section-column layout.
                                            if (sectionGrid.ColumnDefinitions.Count > 0)
                                            {
                                                // Create a column for each cell
                                                sectionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(NamedForm.SectionColumnSeparatorWidth, GridUnitType.Pixel) });
                                            }

                                            sectionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
                                            sectionGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star), MinWidth = NamedForm.SectionColumnMinWidth });

                                            sectionColumn++;

                                            // The label column of section column 0 joins group_0
                                            // across all sections in the tab. Later columns are
                                            // also grouped by the section's column count: for
                                            // example, group_1_2 is the second column of a
                                            // two-column section, so it lines up only with
                                            // sections of the same shape.
                                            if (sectionColumn == 0)
                                            {
                                                sectionGrid.ColumnDefinitions[sectionColumn * NamedForm.ColumnsPerSectionColumn].SetValue(GridLayout.SharedSizeGroupProperty, "group_" + sectionColumn.ToString());
                                            }
                                            else
                                            {
                                                sectionGrid.ColumnDefinitions[sectionColumn * NamedForm.ColumnsPerSectionColumn].SetValue(GridLayout.SharedSizeGroupProperty, "group_" + sectionColumn.ToString() + "_" + section.SectionColumns.Count.ToString());
                                            }

                                            foreach (var cell in column.Fields)
                                            {
                                                // Default values apply only to new objects that are
                                                // not clones, and only to cells whose content ends
                                                // with a plain =Current.Name member. Example:
                                                // =Current.Customer gives bindingPath Customer,
                                                // while =Current.Customer.Name does not match.
                                                if (cell is BoundCell && this.EntityObject.IsNew && !this.EntityObject.IsCloned)
                                                {
                                                    BoundCell boundCell = (BoundCell)cell;
                                                    if (!string.IsNullOrEmpty(boundCell.Content) && Regex.IsMatch(boundCell.Content, @"(=Current\.(\w)+)\z"))
                                                    {
                                                        string bindingPath = boundCell.Content.Replace("=Current.", string.Empty);

                                                        // Set parameter values as default first
                                                        bool setParameterValue = false;
                                                        // A missing UseParametersAsDefaultValues setting
                                                        // counts as true; only an explicit false turns
                                                        // parameters off.
                                                        if (Form.UseParametersAsDefaultValues == null || Form.UseParametersAsDefaultValues == true)
                                                        {
                                                            // Not every parameter should be used in every form.
                                                            ModelElement element = null;
                                                            // The member is looked up among properties first and
                                                            // relations second; a path matching neither skips
                                                            // parameter matching.
                                                            if (this.EntityObject.Entity.Properties.Contains(bindingPath))
                                                            {
                                                                element = this.EntityObject.Entity.Properties[bindingPath];
                                                            }
                                                            else if (this.EntityObject.Entity.Relations.Contains(bindingPath))
                                                            {
                                                                element = this.EntityObject.Entity.Relations[bindingPath];
                                                            }

                                                            if (element != null)
                                                            {
                                                                // Parameters are matched by the member's
                                                                // non-prefixed name, so a parameter named Customer
                                                                // fills the prefixed relation of that name.
                                                                Parameter foundParameter = this.Parameters.FirstOrDefault(p => p.Name == element.NonPrefixedName);
                                                                if (foundParameter != null)
                                                                {
                                                                    setParameterValue = true;
                                                                    // The parameter may hold a Guid or its string form;
                                                                    // any other value leaves parameterValue empty.
                                                                    Guid? parameterValue = foundParameter.Value as Guid?;
                                                                    Guid parameterTempValue;
                                                                    if (!parameterValue.HasValue && foundParameter.Value != null && Guid.TryParse(foundParameter.Value.ToString(), out parameterTempValue))
                                                                    {
                                                                        parameterValue = parameterTempValue;
                                                                    }

                                                                    // A relation parameter holding a uuid loads the
                                                                    // referenced object asynchronously under its own
                                                                    // busy job and assigns it on completion. The job is
                                                                    // removed on error and on completion. A query that
                                                                    // completes without a result assigns null.
                                                                    if (element is Relation && parameterValue.HasValue)
                                                                    {
                                                                        // A new background job is started to reduce the amount of time the form is
                                                                        // marked as busy (no events are processed in such a time)
                                                                        // but more time is need to completely load the form

                                                                        this.AddJob();
                                                                        EntityObject entityObject = null;

                                                                        this.DataContextConnection.DataContext.SelectSingleAsync(new EntityObjectProxy(parameterValue.Value, ((Relation)element).Target.Name), false)
                                                                            .ObserveOnDispatcher()
                                                                            .Subscribe(
                                                                                eo =>
                                                                                {
                                                                                    entityObject = eo;
                                                                                },
                                                                                ex =>
                                                                                {
                                                                                    ErrorDialog.ShowErrorMessage(ex);
                                                                                    this.RemoveJob();
                                                                                },
                                                                                () =>
                                                                                {
                                                                                    this.DependencyEntityObject.SetMember(bindingPath, entityObject);
                                                                                    this.RemoveJob();
                                                                                });
                                                                    }
                                                                    else if (element is Relation)
                                                                    {
                                                                        // A relation parameter without a uuid is assigned as
                                                                        // it is, and the relation cell is told not to select
                                                                        // its first entry for the new object.
                                                                        this.DependencyEntityObject.SetMember(bindingPath, foundParameter.Value);
                                                                        RelationCellBase relationCell = cell as RelationCellBase;
                                                                        if (relationCell != null)
                                                                        {
                                                                            relationCell.SelectFirstIfNew = false;
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        this.DependencyEntityObject.SetMember(bindingPath, foundParameter.Value);
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        // Defaults only apply when no parameter matched. A
                                                        // default starting with '=' is compiled as an
                                                        // environment expression and evaluated with null
                                                        // object arguments and the environment; any other
                                                        // value is assigned directly.
                                                        if (!setParameterValue)
                                                        {
                                                            // If no parameter is candidate for this member a DefaultValue is taken into account
                                                            if (boundCell.DefaultValue != null)
                                                            {
                                                                object defaultValue = boundCell.DefaultValue;

                                                                // If DefaultValue is an expression it is evaluated
                                                                if (defaultValue is string && defaultValue.ToString().StartsWith("="))
                                                                {
                                                                    var compiledExpression = ExpressionCompiler.CompileEnvironmentExpression<object>(
                                                                                                defaultValue.ToString().Substring(1),
                                                                                                this.DataContextConnection.DataContext.Model,
                                                                                                false,
                                                                                                null);
                                                                    defaultValue = compiledExpression.Function(null, this.DataContextConnection.DataContext.Environment, null);
                                                                }

                                                                this.DependencyEntityObject.SetMember(bindingPath, defaultValue);
                                                            }
                                                        }
                                                    }
                                                }

                                                // Each cell adds one auto row per spanned row, plus
                                                // one more when its label sits below.
                                                int rowSpan = 1;
                                                if (cell.RowSpan.HasValue)
                                                {
                                                    rowSpan = cell.RowSpan.Value;
                                                }

                                                for (int i = 0; i < rowSpan; i++)
                                                {
                                                    sectionGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                                                }

                                                if (cell.LabelPosition == LabelPosition.Bottom)
                                                {
                                                    sectionGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                                                }

                                                // Moves to this cell's first row and skips rows
                                                // taken by a cell spanning in from the left, adding
                                                // an auto row for each skipped one.
                                                sectionRow++;
                                                while (colSpanRows.ContainsKey(sectionColumn) && colSpanRows[sectionColumn].Contains(sectionRow))
                                                {
                                                    sectionGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                                                    sectionRow++;
                                                }

                                                IDataContext dataContext = this.DataContextConnection != null ? this.DataContextConnection.DataContext : null;
                                                string connectioName = this.DataContextConnection != null ? this.DataContextConnection.Name : null;
                                                // The template is built for the wrapped object's
                                                // entity, not for ModelEntityName, so it follows the
                                                // actual type of the object being edited.
                                                var template = CellTemplateBuilder.Create(cell, this.DependencyEntityObject.EntityObject.Entity, dataContext, false, false, connectioName);

                                                ContentControl control = new ContentControl();
                                                this.SetVisibility(cell, control);
                                                control.IsTabStop = false;
                                                // Every cell's ContentControl takes the form's
                                                // DependencyEntityObject as Content, and the edit
                                                // template from CellTemplateBuilder shows the cell's
                                                // member of it.
                                                control.SetBinding(ContentControl.ContentProperty, new Binding("DependencyEntityObject") { Source = this });
                                                control.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                                                control.ContentTemplate = template.BuildEditTemplate();
                                                control.VerticalContentAlignment = VerticalAlignment.Center;
                                                // Focus goes to the first cell of the first section
                                                // in the first built tab once that control has
                                                // loaded.
                                                if (tabIndex == 1 && sectionRow == 0 && section == formTab.Sections[0])
                                                {
                                                    // Set first cell in main tab to the tab containing the first cell in the first section
                                                    NamedFormHelper.FocusOnLoaded(control);
                                                }

                                                // Bottom puts the content in the row under the
                                                // label, across the label and content columns.
                                                // Behind puts it in the label column across both,
                                                // without a label. Otherwise the content goes right
                                                // of the label. Example: section column 1, row 4,
                                                // default position gives column 1*3+1 = 4, row 4.
                                                if (cell.LabelPosition == LabelPosition.Bottom)
                                                {
                                                    control.SetValue(Grid.ColumnSpanProperty, 2);
                                                    control.SetValue(Grid.ColumnProperty, sectionColumn * NamedForm.ColumnsPerSectionColumn);
                                                    control.SetValue(Grid.RowProperty, sectionRow + 1);
                                                }
                                                else if (cell.LabelPosition == LabelPosition.Behind)
                                                {
                                                    control.SetValue(Grid.ColumnSpanProperty, 2);
                                                    control.SetValue(Grid.ColumnProperty, sectionColumn * NamedForm.ColumnsPerSectionColumn);
                                                    control.SetValue(Grid.RowProperty, sectionRow);
                                                }
                                                else
                                                {
                                                    control.SetValue(Grid.ColumnProperty, sectionColumn * NamedForm.ColumnsPerSectionColumn + 1);
                                                    control.SetValue(Grid.RowProperty, sectionRow);
                                                }

                                                if (rowSpan > 1)
                                                {
                                                    control.SetValue(Grid.RowSpanProperty, rowSpan);
                                                }

                                                // A ColSpan of n widens the content to 1 + 3(n-1)
                                                // grid columns and records its rows in every spanned
                                                // column. Example: ColSpan 2 from column 0 at row 1
                                                // with RowSpan 2 spans grid columns 1 to 4 and
                                                // records rows 1 and 2 for column 1.
                                                if (cell.ColSpan.HasValue)
                                                {
                                                    if (cell.ColSpan.Value > 1)
                                                    {
                                                        control.SetValue(Grid.ColumnSpanProperty, 1 + NamedForm.ColumnsPerSectionColumn * (cell.ColSpan.Value - 1));
                                                        for (int csi = sectionColumn + 1; csi < sectionColumn + cell.ColSpan.Value; csi++)
                                                        {
                                                            for (int rdi = sectionRow; rdi <= sectionRow + rowSpan - 1; rdi++)
                                                            {
                                                                colSpanRows[csi].Add(rdi);
                                                            }
                                                        }
                                                    }
                                                }

                                                control.Style = this.CellContentStyle;
                                                // Vertical tab order (section setting, then tab,
                                                // then form, default false) keeps insertion order,
                                                // which runs down each column in turn. Otherwise
                                                // each control goes before the first one on a later
                                                // row, which gives row-by-row order. Example: column
                                                // 0 rows 0 and 1 then column 1 row 0 gives c0r0,
                                                // c1r0, c0r1.
                                                if (section.VerticalTabOrder ?? formTab.VerticalTabOrder ?? this.Form.VerticalTabOrder ?? false)
                                                {
                                                    tabIndexControls.Add(control);
                                                }
                                                else
                                                {
                                                    // Insert in ordered list
                                                    int insertTabIndex = tabIndexControls.Count;
                                                    ContentControl tabIndexControl = tabIndexControls.FirstOrDefault(c => (int)c.GetValue(Grid.RowProperty) > sectionRow);
                                                    if (tabIndexControl != null)
                                                    {
                                                        insertTabIndex = tabIndexControls.IndexOf(tabIndexControl);
                                                    }

                                                    tabIndexControls.Insert(insertTabIndex, control);
                                                }

                                                // When a cell's content loads, a contained list
                                                // triggers ReloadComboboxes, and collapsed cells
                                                // watch SizeChanged. NamedLists and NamedFormLists
                                                // whose Tag names a back reference are tied to the
                                                // edited object and stay disabled until it is saved.
                                                // Edit-mode lists and form lists are remembered for
                                                // SaveObject.
                                                control.Loaded += (sender, e) =>
                                                {
                                                    ContentControl cc = (ContentControl)sender;
                                                    if (cc.ChildrenOfType<ListBase>(childrenSearchExcludeTypes).Count() > 0)
                                                    {
                                                        // List is loaded -> reload comboboxes (if every other combobox is loaded also)
                                                        this.ReloadComboboxes();
                                                    }

                                                    // Content inside a collapsed cell is only created
                                                    // when the cell becomes visible, so
                                                    // HandleLayoutUpdated repeats the list check then.
                                                    if (cc.Visibility == Visibility.Collapsed)
                                                    {
                                                        // If cc is not yet visible all childern of type Control within cc are loaded after cc becomes visible
                                                        cc.SizeChanged += this.HandleLayoutUpdated;
                                                    }

                                                    NamedList namedList = cc.ChildrenOfType<NamedList>().FirstOrDefault();
                                                    if (namedList != null)
                                                    {
                                                        string tag = namedList.Tag as string;
                                                        if (!string.IsNullOrEmpty(tag))
                                                        {
                                                            // Add link back from list to form (important for new entity objects)
                                                            Relation relation = this.ModelEntity.FindRelationByBackReference(tag);
                                                            if (relation != null)
                                                            {
                                                                // Loaded can fire more than once for the same
                                                                // control, so an existing condition for the relation
                                                                // is not added again.
                                                                if (!namedList.HiddenConditions.ContainsKey(relation.Name))
                                                                {
                                                                    namedList.HiddenConditions.Add(relation.Name, this.DependencyEntityObject.EntityObject);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Logger.Write(LogLevel.Debug, "Condition for BackReferenceCell in Form " + this.FormName);
                                                            }

                                                            Border border = cc.ChildrenOfType<Border>(childrenSearchExcludeTypes).FirstOrDefault();
                                                            if (border != null)
                                                            {
                                                                BindingOperations.SetBinding(border, IsEnabledProperty, new Binding("IsEntityObjectSaved") { Source = this });
                                                            }

                                                            // Only lists in Edit mode are collected, once each,
                                                            // for saving after the main object.
                                                            if (namedList.List.EditMode == EditMode.Edit && !this.editableLists.Contains(namedList))
                                                            {
                                                                this.editableLists.Add(namedList);
                                                            }
                                                        }
                                                    }

                                                    NamedFormList namedFormList = cc.ChildrenOfType<NamedFormList>().FirstOrDefault();
                                                    // The formLists check stops a second Loaded event
                                                    // from combining the condition again or adding
                                                    // another key handler.
                                                    if (namedFormList != null && !this.formLists.Contains(namedFormList))
                                                    {
                                                        string tag = namedFormList.Tag as string;
                                                        if (!string.IsNullOrEmpty(tag))
                                                        {
                                                            // Add link back from list to form (important for new entity objects)
                                                            Relation backReferenceRelation = this.ModelEntity.FindRelationByBackReference(tag);
                                                            if (backReferenceRelation != null)
                                                            {
                                                                // Example: relation Order targeting Customer with
                                                                // object uuid U gives Current.Order.CustomerUuid =
                                                                // {U}. An existing condition C becomes (C) And (that
                                                                // condition).
                                                                string defaultConditon = string.Format("Current.{0}.{1}Uuid = {{{2}}}", backReferenceRelation.Name, backReferenceRelation.Target.Name, this.DependencyEntityObject.EntityObject.ObjectUuid);
                                                                if (string.IsNullOrEmpty(namedFormList.Condition))
                                                                {
                                                                    namedFormList.Condition = defaultConditon;
                                                                }
                                                                else
                                                                {
                                                                    namedFormList.Condition = string.Format("({0}) And ({1})", namedFormList.Condition, defaultConditon);
                                                                }

                                                                // The edited object becomes the default relation
                                                                // value for new rows in the form list, unless the
                                                                // caller already set one.
                                                                if (!namedFormList.DefaultValues.ContainsKey(backReferenceRelation.Name))
                                                                {
                                                                    namedFormList.DefaultValues.Add(backReferenceRelation.Name, this.DependencyEntityObject.EntityObject);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                Logger.Write(LogLevel.Debug, "Condition for BackReferenceCell in Form " + this.FormName);
                                                            }

                                                            Border border = cc.ChildrenOfType<Border>(childrenSearchExcludeTypes).FirstOrDefault();
                                                            if (border != null)
                                                            {
                                                                BindingOperations.SetBinding(border, IsEnabledProperty, new Binding("IsEntityObjectSaved") { Source = this });
                                                            }

                                                            // Return inside an embedded form list saves and
                                                            // closes the whole form, just like Return on the
                                                            // form.
                                                            namedFormList.PreviewKeyDown += (sender1, e1) =>
                                                            {
                                                                if (e1.Key == Key.Return)
                                                                {
                                                                    this.SaveOnEnterKey(sender1, e1);
                                                                }
                                                            };

                                                            this.formLists.Add(namedFormList);
                                                        }
                                                    }
                                                };

                                                // Behind-positioned cells get no separate label;
                                                // their content takes the label column instead.
                                                if (cell.LabelPosition != LabelPosition.Behind)
                                                {
                                                    TextBlock textBlock = new TextBlock();
                                                    this.BuildBinding(cell.Header, textBlock, TextBlock.TextProperty);
                                                    this.SetVisibility(cell, textBlock);
                                                    textBlock.Style = this.CellHeaderStyle;
                                                    textBlock.SetValue(Grid.RowProperty, sectionRow);
                                                    textBlock.SetValue(Grid.ColumnProperty, sectionColumn * NamedForm.ColumnsPerSectionColumn);
                                                    if (cell.LabelPosition == LabelPosition.Bottom)
                                                    {
                                                        // Label spans across 2 columns is label is at bottom
                                                        textBlock.SetValue(Grid.ColumnSpanProperty, 2);
                                                    }

                                                    sectionGrid.Children.Add(textBlock);
                                                }

                                                // Moves sectionRow to the cell's last row, plus one
                                                // for a bottom label, so the next cell starts below.
                                                // Example: RowSpan 3 starting at row 2 ends at row
                                                // 4, and the next cell starts at 5.
                                                sectionRow = sectionRow + rowSpan - 1;
                                                if (cell.LabelPosition == LabelPosition.Bottom)
                                                {
                                                    sectionRow++;
                                                }
                                            }
                                        }

                                        // Controls enter the grid only now, in the tab order
                                        // worked out above.
                                        tabIndexControls.ToList().ForEach(c =>
                                        {
                                            sectionGrid.Children.Add(c);
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Re-queries CanSave for the buttons, because IsReadOnly and the wrapper may have
            // changed during the rebuild.
            this.SaveAndCloseCommand.InvalidateCanExecute();
            this.SaveCommand.InvalidateCanExecute();
        }

        /// <summary>
        /// Sets the part's header from the form's Header: a binding when it starts with '=',
        /// otherwise the literal text. Without a header it uses the entity's localized friendly
        /// name.
        /// </summary>
        protected void BuildHeaderBinding()
        {
            if (this.Form != null)
            {
                string formHeader = this.Form.Header;
                if (!string.IsNullOrEmpty(formHeader))
                {
                    this.BuildBinding(formHeader, this, ApplicationPart.HeaderProperty);
                }
                else if (this.ModelEntity != null)
                {
                    this.Header = this.DataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(this.ModelEntity, Thread.CurrentThread.CurrentUICulture);
                }
            }
        }

        /// <summary>
        /// Called when the form property changes.
        /// </summary>
        /// <param name="e">Event args which were passed for the change.</param>
        protected virtual void OnFormChanged(DependencyPropertyChangedEventArgs e)
        {
            // Before templating the change is only stored; OnApplyTemplate builds from it later.
            if (this.TemplateApplied)
            {
                this.ReloadFormGrid();
            }
        }

        /// <summary>
        /// Keeps the tab header of the hosting DocumentView in step with this form when it sits
        /// inside a RadDockPanel; without one only the base handling runs.
        /// </summary>
        protected override void OnHeaderChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnHeaderChanged(e);
            RadDockPanel radDockPanel = this.ParentOfType<RadDockPanel>();
            if (radDockPanel != null)
            {
                DocumentView documentView = radDockPanel.ChildrenOfType<DocumentView>(NamedForm.childrenSearchExcludeTypes).FirstOrDefault(d => d.Content == this);
                if (documentView != null)
                {
                    documentView.Header = e.NewValue;
                }
            }
        }

        #region Callbacks

        /// <summary>
        /// After the rebuild, every LookupComboBox is marked as not loaded, so ReloadComboboxes
        /// counts it as pending again.
        /// </summary>
        private static void OnFormChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedForm namedForm = (NamedForm)d;
            namedForm.OnFormChanged(e);

            if (namedForm.TemplateApplied)
            {
                namedForm.ChildrenOfType<LookupComboBox>(childrenSearchExcludeTypes).ToList().ForEach(c =>
                {
                    c.DataLoaded = false;
                });

                // Lookup combobox dependencies are only calculated when all other comboboxes are loaded
                namedForm.ReloadComboboxes();
            }
        }

        /// <summary>
        /// FormName is fixed once templated; switching forms later goes through the Form property.
        /// </summary>
        private static void OnFormNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((NamedForm)d).TemplateApplied)
            {
                throw new InvalidOperationException("FormName must not be changed when template is already applied.");
            }
        }

        /// <summary>
        /// A FilterForm may change entity after templating; all other forms throw.
        /// </summary>
        private static void OnModelEntityNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedForm form = (NamedForm)d;
            if (form.TemplateApplied && !(form is FilterForm))
            {
                throw new InvalidOperationException("ModelEntityName must not be changed when template is already applied.");
            }
        }

        private static void OnModelEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((NamedForm)d).TemplateApplied)
            {
                throw new InvalidOperationException("ModelEntity must not be changed when template is already applied.");
            }
        }

        /// <summary>
        /// Once templated (and not a FilterForm), switching to an object of another entity throws.
        /// Setting null then is replaced by a new object of ModelEntityName, which runs this
        /// callback again before the outer call goes on. Each templated change builds a new
        /// DependencyEntityObject, which rebuilds the actions.
        /// </summary>
        private static void OnEntityObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedForm namedForm = (NamedForm)d;

            // Form sets this.Entity.IsNew to false after saving.
            // So a new form instance was created in this case
            if (namedForm.TemplateApplied && !(namedForm is FilterForm) && e.NewValue != null && e.OldValue != null && ((EntityObject)e.NewValue).ModelEntityName != ((EntityObject)e.OldValue).ModelEntityName)
            {
                throw new Exception("When template is already applied the type of the entity object cannot be changed.");
            }

            if (namedForm.TemplateApplied)
            {
                if (namedForm.EntityObject == null)
                {
                    namedForm.EntityObject = namedForm.DataContextConnection.DataContext.Model.Entities[namedForm.ModelEntityName].CreateEntityObject<EntityObject>(namedForm.DataContextConnection.DataContext.Environment);
                }

                namedForm.DependencyEntityObject = DependencyEntityObject.Create(namedForm.EntityObject, namedForm.DataContextConnection.DataContext);
            }

            // Saved means not new; SaveObject sets the flag again after saving, since the object's
            // IsNew changes then.
            if (namedForm.EntityObject != null)
            {
                // Form sets this.Entity.IsNew to false after saving.
                // So a new form instance was created in this case
                namedForm.IsEntityObjectSaved = !namedForm.EntityObject.IsNew;
            }
        }

        /// <summary>
        /// Actions are cleared first, so a null wrapper or a wrapper without an object leaves none.
        /// With an object, permissions are refreshed and IsReadOnly taken from it. PropertyChanged
        /// moves from the old wrapper to the new one, so only the current wrapper reports errors.
        /// </summary>
        private static void OnDependencyEntityObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedForm namedForm = (NamedForm)d;
            namedForm.Actions.Clear();
            namedForm.HasActions = false;
            if (e.OldValue != null)
            {
                ((DependencyEntityObject)e.OldValue).PropertyChanged -= namedForm.EntityObject_PropertyChanged;
            }

            if (e.NewValue != null)
            {
                DependencyEntityObject newEntityObject = e.NewValue as DependencyEntityObject;
                if (newEntityObject.EntityObject != null)
                {
                    PermissionEvaluator.RefreshPermissions(((DependencyEntityObject)e.NewValue).EntityObject, namedForm.DataContextConnection.DataContext.Environment);
                    namedForm.IsReadOnly = ((DependencyEntityObject)e.NewValue).EntityObject.IsReadOnly;
                    if (namedForm.ModelEntity != null)
                    {
                        // Actions without conditions, or with a condition for this entity, are
                        // candidates. Only those whose status is Executable are offered.
                        var actions = namedForm.DataContextConnection.DataContext.Model.Actions.Where(a => a.Conditions.Count == 0 || a.Conditions.OfType<ModelEntityTypeCondition>().Any(c => c.ModelEntityName == ((DependencyEntityObject)e.NewValue).EntityObject.Entity.Name)).Where(a =>
                        {
                            // Each candidate action is asked for its status with this form's data
                            // context and the object's entity; any status other than Executable
                            // drops it.
                            var context = new ModelActionContext { IDataContext = namedForm.DataContextConnection.DataContext, ModelEntity = ((DependencyEntityObject)e.NewValue).EntityObject.Entity };

                            Status availabilityStatus = a.GetStatus(context);
                            return availabilityStatus == Status.Executable;
                        }).ToList();

                        actions.ForEach(a => namedForm.Actions.Add(a));
                        namedForm.HasActions = actions.Count() > 0;
                    }
                }

                newEntityObject.PropertyChanged += namedForm.EntityObject_PropertyChanged;
            }

            // Runs even when the wrapper is null; Actions is empty then, so no ExecutableAction is
            // built.
            namedForm.UpdateExecutableActions();
        }

        private static void OnErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedForm namedForm = (NamedForm)d;
            namedForm.HasError = !string.IsNullOrEmpty((string)e.NewValue);

            // Only clearing the error re-queries the save commands; a new error leaves their state
            // unchanged.
            if (!namedForm.HasError)
            {
                // Only necessary for diretxt edit updates
                namedForm.SaveAndCloseCommand.InvalidateCanExecute();
                namedForm.SaveCommand.InvalidateCanExecute();
            }
        }

        #endregion

        /// <summary>
        /// An expression starting with '=' becomes a one-way binding to DependencyEntityObject.Me
        /// through the shared ExpressionConverter. The converter parameter is the encoded
        /// expression and the connection name, joined by ';'. Anything else, including null, is set
        /// as a literal. Example: =:FriendlyName('Order') is bound, while Details is set as plain
        /// text.
        /// </summary>
        private void BuildBinding(string expression, FrameworkElement control, DependencyProperty property)
        {
            if (!string.IsNullOrEmpty(expression) && expression.StartsWith("="))
            {
                string encodedExpressionParameterString = ExpressionConverter.EncodeExpressionParameterString(expression.Substring(1));
                Binding binding = new Binding("DependencyEntityObject.Me");
                binding.Source = this;
                binding.Mode = BindingMode.OneWay;
                binding.ConverterParameter = encodedExpressionParameterString + ";" + DataContextConnection.Name;
                // The converter instance is the one the constructor placed in application
                // resources through EnsureResource.
                binding.Converter = (IValueConverter)Application.Current.FindResource("ExpressionConverter");
                control.SetBinding(property, binding);
            }
            else
            {
                control.SetValue(property, expression);
            }
        }

        /// <summary>
        /// IsVisible may be an '=' expression, bound through BuildBinding, or a Visibility name
        /// parsed ignoring case; for example, "collapsed" hides the control. An unknown name is
        /// logged and leaves the current visibility, and a null IsVisible does nothing.
        /// </summary>
        private void SetVisibility(Cell cell, FrameworkElement control)
        {
            if (cell.IsVisible != null)
            {
                string visibilityString = cell.IsVisible.ToString();
                if (visibilityString.StartsWith("="))
                {
                    this.BuildBinding(visibilityString, control, ApplicationPart.VisibilityProperty);
                }
                else
                {
                    try
                    {
                        var visibility = (Visibility)Enum.Parse(typeof(Visibility), visibilityString, true);
                        control.Visibility = visibility;
                    }
                    catch
                    {
                        Logger.Write(LogLevel.Error, string.Format("Visibility '{0}' could not be set.", visibilityString));
                    }
                }
            }
        }

        /// <summary>
        /// Closes each back-reference list but does not clear the list; callers clear
        /// applicationParts right after.
        /// </summary>
        private void CloseApplicationParts()
        {
            foreach (ApplicationPart applicationPart in this.applicationParts)
            {
                applicationPart.OnClosed();
            }
        }

        /// <summary>
        /// Wraps each offered action, sorted by invariant friendly name, in an ExecutableAction
        /// that runs on the current wrapped object under a busy job. Validation errors, including
        /// ones re-created from server JSON, are shown as plain messages, other exceptions as error
        /// dialogs. When modified objects come back, the first one becomes EntityObject.
        /// </summary>
        private void UpdateExecutableActions()
        {
            this.executableActions.Clear();
            if (this.DataContextConnection != null)
            {
                foreach (var action in this.Actions.OrderBy(a => a.InvariantFriendlyName))
                {
                    // The update version is captured when the actions are built, so the check
                    // after running compares against the object's state at that time.
                    ulong updateVersion = this.DependencyEntityObject.EntityObject.LastUpdateVersion;
                    var executableAction = new ExecutableAction(action, this.DataContextConnection, () => { return new EntityObject[] { this.DependencyEntityObject.EntityObject }; }, ea =>
                    {
                        // Add a busy indicatior
                        this.AddJob();
                    }, (ea, actionResult) =>
                    {
                        if (actionResult.Exception != null)
                        {
                            // Special handling if an exception occures on the server and is deserialized on the client.
                            // In this case the type of the exception was lost so we cannot identify a validation exception.
                            if (actionResult.Exception is ValidationException)
                                ErrorDialog.ShowMessage(actionResult.Exception.Message);
                            else if (actionResult.Exception is JsonDeserializationException && ((JsonDeserializationException)actionResult.Exception).ServerExceptionType == typeof(ValidationException).FullName)
                                ErrorDialog.ShowMessage(((JsonDeserializationException)actionResult.Exception).ServerMessage);
                            else
                                ErrorDialog.ShowErrorMessage(actionResult.Exception);
                        }

                        if (actionResult.ModifiedInputSet != null && !actionResult.ModifiedInputSet.IsEmpty())
                        {
                            // Replacing EntityObject goes through OnEntityObjectChanged, which
                            // after templating builds a new wrapper and so a new set of actions.
                            this.EntityObject = actionResult.ModifiedInputSet.First();
                            // Example: captured version 5 and returned version 6 publish a
                            // data-updated event; an unchanged version 5 publishes nothing.
                            if (this.EntityObject.LastUpdateVersion > updateVersion)
                            {
                                EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Publish(new ModelEntityDataUpdatedEventArgs(this.ModelEntity, null, false, this.DataContextConnection.ConnectionType));
                            }
                        }

                        // remove busy indicator
                        this.RemoveJob();
                    }, ea =>
                    {
                        // remove busy indicator
                        this.RemoveJob();
                    }, true);

                    this.executableActions.Add(executableAction);
                }
            }
        }

        private bool CanExecuteAction(ModelAction a)
        {
            return this.ExecutableActions.Where(ec => ec.Action.Name == a.Name).SingleOrDefault().CanExecute(null);
        }

        /// <summary>
        /// Handled through the dispatcher. Error changes raise
        /// DependencyEntityObjectErrorPropertyChanged, which feeds the throttled LoadErrors; a
        /// replaced wrapped object gets its permissions refreshed.
        /// </summary>
        private void EntityObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                if (e.PropertyName == "Error")
                {
                    this.OnDependencyEntityObjectErrorPropertyChanged();
                }

                if (e.PropertyName == "EntityObject")
                {
                    PermissionEvaluator.RefreshPermissions(this.DependencyEntityObject.EntityObject, this.DataContextConnection.DataContext.Environment);
                }
            }));
        }

        /// <summary>
        /// Works out IsValid and Error in priority order: visual validation error, then the
        /// wrapper's own error, then localized missing-permission messages, then the generic insert
        /// or update text. A new object needs Insert permission and an existing one Update. It does
        /// nothing after a model change or before a wrapper exists; any exception becomes the error
        /// text.
        /// </summary>
        private void LoadErrors()
        {
            if (this.ModelHasChanged || this.DependencyEntityObject == null)
            {
                return;
            }

            try
            {
                // Get all errors of validated properties
                var validationError = Validator.Error(this, childrenSearchExcludeTypes);

                // If the user has to low permissions show an error message
                IEnumerable<Permission> missingPermissions = PermissionEvaluator.GetUnsatisfiedEntityCrudPermissions(this.DependencyEntityObject.EntityObject, this.DataContextConnection.DataContext.Environment);
                bool insertForbidden = !PermissionEvaluator.HasEntityPermission(this.DependencyEntityObject.EntityObject, PermissionType.Insert) && this.DependencyEntityObject.EntityObject.IsNew;
                bool updateForbidden = !PermissionEvaluator.HasEntityPermission(this.DependencyEntityObject.EntityObject, PermissionType.Update) && !this.DependencyEntityObject.EntityObject.IsNew;

                this.IsValid = this.DependencyEntityObject != null && this.DependencyEntityObject.IsValid && validationError == null && !insertForbidden && !updateForbidden;

                if (!this.IsValid)
                {
                    if (validationError != null)
                    {
                        this.Error = validationError.ErrorContent.ToString();
                    }
                    else if (!this.DependencyEntityObject.IsValid)
                    {
                        this.Error = this.DependencyEntityObject.Error;
                    }
                    else if ((insertForbidden || updateForbidden) && missingPermissions != null && missingPermissions.Count() > 0)
                    {
                        // Example: messages A, B and A become "A", a newline, the localized "or",
                        // a newline and "B"; Distinct removes the repeated A first.
                        this.Error = missingPermissions.Select(p => this.DataContextConnection.DataContext.Localizer.GetLocalizedMessage(p, Thread.CurrentThread.CurrentUICulture)).Distinct().Aggregate((message, next) => message + "\n" + Properties.Resources.NamedForm_Or + "\n" + next);
                    }
                    else if (insertForbidden)
                    {
                        this.Error = Properties.Resources.NamedForm_NoInsertPermission;
                    }
                    else if (updateForbidden)
                    {
                        this.Error = Properties.Resources.NamedForm_NoUpdatePermission;
                    }
                }
                else
                {
                    this.Error = string.Empty;
                }

                // CheckRelations runs after the error has been set, so an invalid relation
                // overrides an otherwise valid result.
                if (!this.CheckRelations())
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // If something is wrong set the error
                this.Error = ex.ToString();
            }
        }

        /// <summary>
        /// Check if relations is in the invalid relation state.
        /// </summary>
        /// <returns>If relation is valid.</returns>
        private bool CheckRelations()
        {
            // Set IsValid to false manually in the form to indicate a invalid relation if e.g. the cell content is
            // invalid.
            if (this.configuration != null && !string.IsNullOrEmpty(this.configuration.InvalidRelationName) && this.configuration.InvalidRelationGuid != null && this.configuration.InvalidRelationGuid != Guid.Empty && this.DependencyEntityObject.EntityObject.Entity.Relations.Contains(this.configuration.InvalidRelationName))
            {
                // The configuration may name a relation together with one uuid that counts as
                // invalid. When the wrapped object's relation points to that uuid, the form shows
                // the relation's localized name and the object, and becomes invalid. Example:
                // relation Customer with uuid U fails while Customer is U and passes for any other
                // value or when it is empty.
                Relation relation = this.DependencyEntityObject.EntityObject.Entity.Relations[this.configuration.InvalidRelationName];
                EntityObject foundObject = this.DependencyEntityObject.GetMember(this.configuration.InvalidRelationName) as EntityObject;
                if (foundObject != null)
                {
                    if (foundObject.ObjectUuid == this.configuration.InvalidRelationGuid.Value)
                    {
                        this.Error = string.Format(Properties.Resources.NamedForm_InvalidRelation, this.DataContextConnection.DataContext.Localizer.GetLocalizedFriendlyName(relation, Thread.CurrentThread.CurrentUICulture), foundObject);
                        this.IsValid = false;
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether OK button of form can be clicked.
        /// </summary>
        /// <returns>If the OK button can beclicked.</returns>
        private bool CanSave()
        {
            // Saving needs an object that is not read-only and, for a new object, Insert
            // permission or, for an existing one, Update permission. Before any wrapper exists it
            // returns true unless IsReadOnly is set, so the buttons are enabled before the grid is
            // built.
            return !this.IsReadOnly && (this.DependencyEntityObject == null || this.DependencyEntityObject != null && this.DependencyEntityObject.EntityObject != null && ((PermissionEvaluator.HasEntityPermission(this.DependencyEntityObject.EntityObject, PermissionType.Insert) && this.DependencyEntityObject.EntityObject.IsNew) || (PermissionEvaluator.HasEntityPermission(this.DependencyEntityObject.EntityObject, PermissionType.Update) && !this.DependencyEntityObject.EntityObject.IsNew)));
        }

        /// <summary>
        /// Saves the entity object and closes the form.
        /// </summary>
        /// <param name="close">If the form should be closed too.</param>
        private void Save(bool close)
        {
            // The busy job covers only the checks that run synchronously; SaveObject adds its own
            // "save" job for the write. The order is: model-change check, pushing the focused
            // TextBox's pending text into its binding, visual validation, wrapper validity,
            // invalid relation, then the SkipSave and read-only checks.
            this.AddJob();
            this.saveOnClose = close;
            // When CanSave is false nothing is saved or shown, but the job is still removed at the
            // end.
            if (this.CanSave())
            {
                try
                {
                    // Show the error if data model has changed during dialog display
                    if (this.ModelHasChanged)
                    {
                        ErrorDialog.ShowMessage(this.Error);
                    }
                    else
                    {
                        // If textbox has focus, make sure the binding is updated (required if user does not lost focus but directly clicks the OK button)
                        TextBox textbox = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as TextBox;
                        // A TextBox updates its source on focus loss by default, so clicking a
                        // button while typing would otherwise validate and save the old value.
                        if (textbox != null && textbox.Visibility == Visibility.Visible)
                        {
                            BindingExpression binding = textbox.GetBindingExpression(TextBox.TextProperty);
                            if (binding != null)
                            {
                                binding.UpdateSource();
                            }
                        }

                        ValidationError error = Validator.Error(this);
                        if (error == null)
                        {
                            // If the dependency entityObject has no error -> save object
                            if (this.DependencyEntityObject.IsValid)
                            {
                                // CheckRelations is manually called to detect invalid relations which could not be detected otherwise.
                                // This method checks if the relation cell content has valid content but the remote entry does not exist.
                                if (this.CheckRelations())
                                {
                                    if (this.SkipSave)
                                    {
                                        this.SetDialogResult(true);
                                    }
                                    else
                                    {
                                        if (this.DependencyEntityObject.EntityObject.IsReadOnly)
                                        {
                                            ErrorDialog.ShowMessage(Properties.Resources.NamedForm_EntityObjectIsReadOnly);
                                        }
                                        else
                                        {
                                            this.SaveObject();
                                        }
                                    }
                                }
                                else
                                {
                                    ErrorDialog.ShowMessage(this.Error);
                                }
                            }
                            else
                            {
                                // If dependency entityObject has error display this
                                ErrorDialog.ShowMessage(this.DependencyEntityObject.Error);
                            }
                        }
                        else
                        {
                            // If any error is displayed show it
                            ErrorDialog.ShowMessage(error.ErrorContent.ToString());
                        }
                    }
                }
                catch (ValidationException ve)
                {
                    // Validation and security failures become the form's error instead of a
                    // dialog, so they show where the other errors appear.
                    this.Error = ve.Message;
                    this.IsValid = false;
                }
                catch (SecurityException se)
                {
                    this.Error = se.Message;
                    this.IsValid = false;
                }
                catch (Exception ex)
                {
                    // Any other exception is logged as an error and its full text is shown to the
                    // user.
                    Logger.Write(LogLevel.Error, ex);

                    // If any unknown error occurs show error message
                    ErrorDialog.ShowMessage(ex.ToString());
                }
            }

            this.RemoveJob();
        }

        /// <summary>
        /// Saves the wrapped object asynchronously under a "save" job. Validation or security
        /// errors, also server ones re-created from JSON, become the form's error and set
        /// errorFromSave, so the next throttled LoadErrors keeps them. Other errors are logged and
        /// shown. On completion the edit-mode lists run their first view action on their items,
        /// then all form lists are saved together, and the combined success goes to FinishSave.
        /// </summary>
        private async void SaveObject()
        {
            TextBlock busyText = new TextBlock() { Text = Properties.Resources.NamedForm_Save };
            this.AddJob("save", busyText);
            this.DataContextConnection.DataContext.SaveObjectAsync(this.DependencyEntityObject.EntityObject)
                .ObserveOnDispatcher()
                .Subscribe(
                    _ =>
                    {
                    },
                    ex =>
                    {
                        // Set error if entity could not be saved by save command
                        if (ex is ValidationException || ex is SecurityException)
                        {
                            this.Error = ex.Message;
                            this.IsValid = false;
                            errorFromSave = true;
                        }
                        else if (ex is JsonDeserializationException && (((JsonDeserializationException)ex).ServerExceptionType == typeof(ValidationException).FullName || ((JsonDeserializationException)ex).ServerExceptionType == typeof(SecurityException).FullName))
                        {
                            this.Error = ((JsonDeserializationException)ex).ServerMessage;
                            this.IsValid = false;
                            errorFromSave = true;
                        }
                        else
                        {
                            Logger.Write(LogLevel.Error, ex, "Could not save object.");
                            ErrorDialog.ShowErrorMessage(ex);
                        }

                        this.RemoveJob("save");
                    },
                    () =>
                    {
                        // After a successful save IsNew has changed, so back-reference tabs and
                        // lists bound to this flag become enabled.
                        this.IsEntityObjectSaved = !this.EntityObject.IsNew;

                        // Save all editable lists
                        bool allActionsSucceeded = true;
                        foreach (NamedList editableList in this.editableLists)
                        {
                            if (editableList.ViewActions.Count > 0)
                            {
                                try
                                {
                                    this.AddJob();
                                    // A list whose items report an error is not saved, but this
                                    // does not count as a failure when deciding whether to close.
                                    string errorMessage = editableList.GetViewActionItemsError();
                                    if (!string.IsNullOrEmpty(errorMessage))
                                    {
                                        ErrorDialog.ShowMessage(errorMessage);
                                        this.RemoveJob();
                                    }
                                    else
                                    {
                                        // The view action runs synchronously on the dispatcher
                                        // thread; a failed result sets allActionsSucceeded to
                                        // false, which keeps the dialog open.
                                        ActionResult actionResult = this.DataContextConnection.DataContext.ExecuteAction(editableList.ViewActions.First().Value, editableList.GetItems());
                                        if (actionResult.Exception != null)
                                        {
                                            allActionsSucceeded = false;
                                            if (actionResult.Exception != null)
                                            {
                                                // Special handling if an exception occures on the server and is deserialized on the client.
                                                // In this case the type of the exception was lost so we cannot identify a validation exception.
                                                if (actionResult.Exception is ValidationException)
                                                    ErrorDialog.ShowMessage(actionResult.Exception.Message);
                                                else
                                                    ErrorDialog.ShowErrorMessage(actionResult.Exception);
                                            }

                                            Logger.Write(LogLevel.Error, actionResult.Exception, "Could not execute view action {0}.", editableList.ViewActions.First().Value.Name);
                                        }

                                        this.RemoveJob();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    allActionsSucceeded = false;
                                    string errorString = "Could not save editable list " + editableList.ViewActions.First().Value.Name + ": " + ex.ToString();
                                    Logger.Write(LogLevel.Error, errorString);
                                    ErrorDialog.ShowErrorMessage("Could not save editable list", errorString);
#pragma warning disable 618
                                    this.RemoveJob();
#pragma warning restore 618
                                }
                            }
                        }

                        // Without form lists the save finishes at once with the editable lists'
                        // result.
                        if (this.formLists.Count == 0)
                        {
                            this.FinishSave(allActionsSucceeded);
                            return;
                        }

                        // Save all form lists
                        List<Task<bool>> saveFormListsTasks = new List<Task<bool>>();
                        foreach (var formList in this.formLists)
                        {
                            // A form list whose Save throws synchronously is reported and left out
                            // of the tasks that are awaited.
                            try
                            {
                                saveFormListsTasks.Add(formList.Save());
                            }
                            catch (Exception ex)
                            {
                                allActionsSucceeded = false;
                                string errorString = "Could not save form list " + formList.ModelEntityName + ": " + ex.ToString();
                                Logger.Write(LogLevel.Error, errorString);
                                ErrorDialog.ShowErrorMessage("Could not save form list", errorString);
                            }
                        }

                        // Waits for all form list saves and continues on the dispatcher; any false
                        // result keeps the dialog open.
                        Task.WhenAll(saveFormListsTasks.ToArray()).ToObservable().ObserveOnDispatcher().Subscribe(result =>
                        {
                            bool succeeded = !result.Contains(false) && allActionsSucceeded;
                            this.FinishSave(succeeded);
                        });
                    });
        }

        /// <summary>
        /// Closes with a true result only when closing was requested and everything succeeded; the
        /// non-short-circuit &amp; gives the same result as &amp;&amp; for two bools. Otherwise
        /// each edit list reloads its data. Saving the current user's own detail record first
        /// refreshes the environment.
        /// </summary>
        private void FinishSave(bool succeeded)
        {
            // close dialog only if everything could be saved
            if (this.saveOnClose & succeeded)
            {
                this.SetDialogResult(true);
            }
            else
            {
                foreach (NamedList editableList in this.editableLists)
                {
                    editableList.ForceReloadData();
                }
            }

            if (this.DependencyEntityObject.EntityObject.ModelEntityName == NamedForm.UserDetailEntityName && this.DependencyEntityObject.EntityObject.ObjectUuid == this.DataContextConnection.DataContext.Environment.CurrentUser.ObjectUuid)
            {
                // Special handling with UserDetail: Refresh environment
                this.DataContextConnection.DataContext.RefreshEnvironment();

                // Remove busy indicator before doing a mass publish which destroys otherwise possibly created views
                this.RemoveJob("save");

                // The values are read into locals before the background task starts, because these
                // dependency properties may only be read on the UI thread. The "save" job is
                // removed before publishing in both branches.
                var updatedModelEntity = this.ModelEntity;
                var updatedEntity = this.DependencyEntityObject.EntityObject;
                var connectionType = this.DataContextConnection.ConnectionType;
                Task.Factory.StartNewWithCulture(() => EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Publish(new ModelEntityDataUpdatedEventArgs(updatedModelEntity, updatedEntity, false, connectionType)));
            }
            else
            {
                this.RemoveJob("save");

                var updatedModelEntity = this.ModelEntity;
                var updatedEntity = this.DependencyEntityObject.EntityObject;
                var connectionType = this.DataContextConnection.ConnectionType;
                Task.Factory.StartNewWithCulture(() => EventAggregator.Instance.GetEvent<ModelEntityDataUpdatedEvent>().Publish(new ModelEntityDataUpdatedEventArgs(updatedModelEntity, updatedEntity, false, connectionType)));
            }
        }

        /// <summary>
        /// Raised from EntityObject_PropertyChanged; the constructor's throttled subscription
        /// listens for it by name.
        /// </summary>
        private void OnDependencyEntityObjectErrorPropertyChanged()
        {
            if (this.DependencyEntityObjectErrorPropertyChanged != null)
            {
                this.DependencyEntityObjectErrorPropertyChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Picks the Form when none is set yet or an earlier default-form expression was put off.
        /// Without FormName it takes the entity's DefaultFormName: an '=' expression is evaluated
        /// against the wrapped object when one exists and put off when not, and a name found among
        /// the entity views becomes FormName. Form is then that view's configuration or
        /// BuildDefaultForm's generated layout.
        /// </summary>
        private void SetForm()
        {
            if (this.Form == null || this.formNotEvaluated)
            {
                if (string.IsNullOrEmpty(this.FormName))
                {
                    string formName = this.ModelEntity.DefaultFormName;
                    if (!string.IsNullOrEmpty(formName) && formName.StartsWith("="))
                    {
                        if (this.Form != null && this.formNotEvaluated)
                        {
                            // If ModelEntityName is set, form will be evaluated in OnApplyTemplate if DefaultFormName is an Expression
                            // because EntityObject is set after the form template is applied.
                            // But in the case FormName is Set the form is evaluated here and so we have to call OnApplyTemplate again to reevaluate the form
                            // This only occurs in the case of inheritance and child entities which want to use the default form of the base entity
                            this.TemplateApplied = false;
                        }

                        if (this.DependencyEntityObject == null)
                        {
                            // If no DependencyEntityObject is set formName is evaluated later in OnApplyTemplate if Form is not set
                            this.formNotEvaluated = true;
                        }
                        else
                        {
                            try
                            {
                                formName = NamedForm.GetDefaultForm(this.DataContextConnection, this.DependencyEntityObject.EntityObject);
                                this.formNotEvaluated = false;
                            }
                            catch (Exception ex)
                            {
                                Logger.Write(LogLevel.Debug, ex, "The default form expression {0} could not be evaluated.", this.ModelEntity.DefaultFormName);
                                ErrorDialog.ShowErrorMessage(new Exception(string.Format("The default form expression {0} could not be evaluated.", this.ModelEntity.DefaultFormName), ex));
                            }
                        }
                    }

                    // A name that matches no entity view is logged and leaves FormName empty,
                    // which selects the generated default form below.
                    if (!string.IsNullOrEmpty(formName) && this.DataContextConnection.DataContext.Model.EntityViews.Contains(formName))
                    {
                        var view = this.DataContextConnection.DataContext.Model.EntityViews[formName];
                        this.FormName = formName;
                    }
                    else
                    {
                        Logger.Write(LogLevel.Debug, @"There is no form with the name {0} defined.", this.ModelEntity.DefaultFormName);
                    }
                }

                // Setting Form here goes through OnFormChanged, which rebuilds only when the
                // template is already applied.
                if (string.IsNullOrEmpty(this.FormName))
                {
                    this.Form = NamedForm.BuildDefaultForm(this.ModelEntity, this.DataContextConnection);
                }
                else
                {
                    EntityView view = this.DataContextConnection.DataContext.Model.EntityViews[this.FormName];
                    this.Form = (Form)view.Configuration;
                }

                // Marks the form as chosen, which turns off OnApplyTemplate's consistency checks
                // for the values SetForm filled in.
                this.formNameEvaluated = true;
            }
        }

        /// <summary>
        /// Variant for lookup combobox without busy indicator while loading items.
        /// </summary>
        /// <param name="sender"> Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ComboBox_ErrorOccured(object sender, ErrorEventArgs e)
        {
            this.ComboBox_ErrorOccured(sender, e, false);
        }

        /// <summary>
        /// Variant for lookup combobox with busy indicator while loading items.
        /// </summary>
        /// <param name="sender"> Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ComboBox_ErrorOccuredRemoveBusyIndicator(object sender, ErrorEventArgs e)
        {
            this.ComboBox_ErrorOccured(sender, e, true);
        }

        /// <summary>
        /// For busy-indicating selectors, the job and count added in ComboBox_ItemsLoading are
        /// released. The error is always shown, while senders that are not selectors are ignored.
        /// </summary>
        private void ComboBox_ErrorOccured(object sender, ErrorEventArgs e, bool removeBusyIndicator)
        {
            if (sender is ISelector)
            {
                if (removeBusyIndicator)
                {
                    this.RemoveJob();
#pragma warning disable 618
                    this.comboboxCounter--;
#pragma warning restore 618
                }

                ErrorDialog.ShowErrorMessage(Properties.Resources.ErrorDialog_Title, e.Error);
            }
        }

        /// <summary>
        /// Variant for lookup combobox without busy indicator while loading items.
        /// </summary>
        /// <param name="sender"> Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ComboBox_ItemsLoaded(object sender, EventArgs e)
        {
            this.ComboBox_ItemsLoaded(sender, e, false);
        }

        /// <summary>
        /// Variant for lookup combobox with busy indicator while loading items.
        /// </summary>
        /// <param name="sender"> Sender of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void ComboBox_ItemsLoadedRemoveBusyIndicator(object sender, EventArgs e)
        {
            this.ComboBox_ItemsLoaded(sender, e, true);
        }

        /// <summary>
        /// Central step of the combobox sequence: it releases the busy job and count, switches on
        /// AutoLoad and records the selector's Target as loaded. On a lookup error it stops there.
        /// Otherwise it loads every parked selector whose comma-separated Dependencies are all
        /// loaded targets. If none qualify and nothing is counting, all parked selectors load at
        /// once, and with none parked the form is marked loaded.
        /// </summary>
        private void ComboBox_ItemsLoaded(object sender, EventArgs e, bool removeBusyIndicator)
        {
            ISelector cb = sender as ISelector;
            if (cb != null)
            {
                if (removeBusyIndicator)
                {
                    this.RemoveJob();
#pragma warning disable 618
                    this.comboboxCounter--;
#pragma warning restore 618
                }

                // Set AutoLoad to true now that ReloadItems has been called once. Before binding updates would directly call ReloadItems for the child.
                cb.AutoLoad = true;

                // A selector without a Target records nothing, so no other selector can wait on
                // it.
                if (!string.IsNullOrEmpty(cb.Target))
                {
                    // Add combobox to list of already loaded dependencies
                    this.loadedDependencies.Add(cb.Target);
                }

                // A lookup execution error is shown and logged, and the method returns early, so
                // parked selectors that depend on this one are not loaded from here.
                if (cb is LookupComboBox)
                {
                    string lookupErrorMessage = ((LookupComboBox)cb).GetExecutionError();
                    if (!string.IsNullOrEmpty(lookupErrorMessage))
                    {
                        ErrorDialog.ShowErrorMessage(Properties.Resources.ErrorDialog_Title, lookupErrorMessage);
                        string folderName = string.Empty;
                        if (cb.Target != null)
                        {
                            folderName = cb.Target;
                        }

                        Logger.Write(LogLevel.Debug, "Could not load combobox " + folderName + ": " + lookupErrorMessage);
                        return;
                    }
                }

                // Example: Dependencies "Country,Region" qualify once both Country and Region have
                // been recorded in loadedDependencies.
                var newCbsToLoad = this.unloadedComboboxes.Where(c =>
                {
                    var dependencies = c.Dependencies.Split(',');
                    return dependencies.Length == dependencies.Intersect(this.loadedDependencies).Count();
                }).ToList();

                if (newCbsToLoad.Count() > 0)
                {
                    // Some comboboxes can be reloaded now
                    newCbsToLoad.ForEach(c =>
                    {
                        // A failing reload is ignored; the finally block still takes the selector
                        // out of unloadedComboboxes.
                        try
                        {
                            c.ReloadItems();
                        }
                        catch (Exception)
                        {
                            // ignore, because the filter form's combobox with dependacy list contains the first dependancy after opening the form.
                        }
                        finally
                        {
                            this.RegisteredLookupComboBoxes.Add(cb);
                            this.unloadedComboboxes.Remove(c);
                        }
                    });
                }
                else
                {
                    // No parked selector qualifies yet and none is counting, so no further load
                    // event is due; the parked ones are loaded without waiting for their
                    // dependencies.
                    if (this.comboboxCounter == 0 && this.unloadedComboboxes.Count > 0)
                    {
                        // Some comboboxes are blocking but no busy indicator is shown so load them now
                        this.unloadedComboboxes.ForEach(c =>
                        {
                            c.ReloadItems();
                            this.RegisteredLookupComboBoxes.Add(cb);
                        });

                        this.unloadedComboboxes.Clear();
                    }
                    else
                    {
                        // No busy-indicating selector is left and nothing is parked, so the
                        // combobox job added in ReloadComboboxes is removed and the form counts as
                        // loaded.
                        if (!this.FormIsLoaded && this.comboboxCounter == 0)
                        {
                            // No combobox with a busy indicator is left to be loaded but form is still busy
                            this.RemoveJob();
                            this.FormIsLoaded = true;
                            this.OnFormLoaded();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each start of loading adds a job and increments comboboxCounter; the RemoveBusyIndicator
        /// load and error handlers undo both.
        /// </summary>
        private void ComboBox_ItemsLoading(object sender, EventArgs e)
        {
            this.AddJob();
#pragma warning disable 618
            this.comboboxCounter++;
#pragma warning restore 618
        }

        /// <summary>
        /// Attached to SizeChanged of cells that were collapsed when loaded. It triggers
        /// ReloadComboboxes when the cell now contains a list, and detaches itself once the cell
        /// contains any Control.
        /// </summary>
        private void HandleLayoutUpdated(object sender, EventArgs e)
        {
            Control cc = sender as Control;
            if (cc != null)
            {
                if (cc.ChildrenOfType<ListBase>(childrenSearchExcludeTypes).Count() > 0)
                {
                    // List is loaded -> reload comboboxes (if every other combobox is loaded)
                    this.ReloadComboboxes();
                }

                // Form is loaded if all child controls are loaded
                if (cc.ChildrenOfType<Control>(childrenSearchExcludeTypes).Count() > 0)
                {
                    cc.SizeChanged -= this.HandleLayoutUpdated;
                }
            }
        }

        /// <summary>
        /// Saves and closes when HandleEnterKey accepts the key, and marks the key handled so it
        /// goes no further.
        /// </summary>
        private void SaveOnEnterKey(object sender, KeyEventArgs e)
        {
            if (this.HandleEnterKey(sender, e))
            {
                this.Save(true);
                e.Handled = true;
            }
        }
    }
}
#pragma warning restore 1591
