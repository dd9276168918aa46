/*
 * Provides two UI pieces for model-entity filters and forms. ModelEntityFilterValueControl shows
 * an editor for the right-hand value of a filter item. It builds a BoundCell bound to
 * "=Current.RightValue" and asks CellTemplateBuilder.Create for a builder matching the left-hand
 * property's type, then uses the resulting edit template. NamedFormConfiguration is a serializable
 * configuration view model that targets either a model entity or a named form. Setting FormName
 * switches the ModelEntityNameSelected flag. HasPermission checks list permissions for whichever
 * of the two is chosen, and the Load methods fill the selectable name lists from a Model.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.RoutingService;
using DaldaVia.Data.DataModel;
using System.Runtime.Serialization;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls.Properties;
using DaldaVia.UI.Common;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using DaldaVia.Data;
using System.Reactive.Linq;
using DefaultValueAttribute = System.ComponentModel.DefaultValueAttribute;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    public class ModelEntityFilterValueControl : ContentControl
    {
        /// <summary>
        /// The stored value itself is never read; any change only triggers UpdateTemplate, so
        /// binding this to something that changes forces the editor to be rebuilt.
        /// </summary>
        public static readonly DependencyProperty ObservedValueProperty =
            DependencyProperty.Register(
                "ObservedValue",
                typeof(object),
                typeof(ModelEntityFilterValueControl),
                new PropertyMetadata(null, OnObservedValueChanged));

        static ModelEntityFilterValueControl()
        {
            // Makes the control look up its default style by its own type instead of inheriting
            // the ContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ModelEntityFilterValueControl), new FrameworkPropertyMetadata(typeof(ModelEntityFilterValueControl)));
        }

        public ModelEntityFilterValueControl()
        { }

        public object ObservedValue
        {
            get { return this.GetValue(ModelEntityFilterValueControl.ObservedValueProperty); }
            set { this.SetValue(ModelEntityFilterValueControl.ObservedValueProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template is rebuilt once the control template is applied, so Content set before
            // that point is also handled.
            this.UpdateTemplate();
        }

        private static void OnObservedValueChanged(object source, DependencyPropertyChangedEventArgs args)
        {
            // Changes on any other kind of object are ignored.
            var filterValueControl = source as ModelEntityFilterValueControl;
            if (filterValueControl != null)
            {
                filterValueControl.UpdateTemplate();
            }
        }

        /// <summary>
        /// Leaves the template null unless Content is a filter item whose left side is a member
        /// access to a ModelEntityFilterProperty. A bool, bool? or byte[] property also produces no
        /// editor. Example: a filter on a string property gets the builder's edit template, while a
        /// filter on a bool property gets null and the control collapses.
        /// </summary>
        private void UpdateTemplate()
        {
            DataTemplate template = null;
            var filterItem = this.Content as ModelEntityFilterItem;
            if (filterItem != null && filterItem.LeftTreeType == ModelEntityFilterType.MemberAccess)
            {
                var filterValue = filterItem.LeftValue as ModelEntityFilterProperty;
                if (filterValue != null)
                {
                    ModelProperty modelProperty = filterValue.Property as ModelProperty;
                    Relation relation = filterValue.Property as Relation;
                    // A null modelProperty means the property is not a ModelProperty, for example
                    // a Relation. Such properties still get an editor, built from the relation.
                    if (modelProperty == null || (modelProperty.DataType != typeof(bool) && modelProperty.DataType != typeof(bool?) && modelProperty.DataType != typeof(byte[])))
                    {
                        BoundCell cell = new BoundCell();
                        // Binds the editor to the filter item's RightValue, so the user's input is
                        // stored as the filter's comparison value.
                        cell.Content = "=Current.RightValue";
                        CellTemplateBuilder templateBuilder = null;
                        templateBuilder = CellTemplateBuilder.Create(
                            cell: cell,
                            modelEntity: filterValue.Property.Parent as ModelEntityBase,
                            modelProperty: modelProperty,
                            relation: relation,
                            dataContext: null,
                            setHorizontalAlignment: false,
                            defaultReadOnly: false,
                            dataContextConnectionName: null);

                        // Forces an editable, auto-loading editor whatever the cell defaults would
                        // give, since the filter value must always be typed in or chosen.
                        templateBuilder.ReadOnly = false;
                        templateBuilder.AutoLoadValues = true;
                        // Date editors are right-aligned by their builder constructors; in the
                        // filter they are moved to the left.
                        if (templateBuilder is DateTimePropertyCellTemplateBuilder || templateBuilder is DatePropertyCellTemplateBuilder)
                        {
                            templateBuilder.HorizontalAlignment = "Left";
                        }
                        template = templateBuilder.BuildEditTemplate();
                    }
                }
            }

            // When both templates are null, nothing is assigned.
            if (this.ContentTemplate != template)
            {
                this.ContentTemplate = template;
            }

            // Hides the control whenever no editor applies, so unsupported property types leave no
            // empty space.
            this.Visibility = this.ContentTemplate == null ? Visibility.Collapsed : Visibility.Visible;
        }
    }

    #region Configuration View Model Classes
    /// <summary>
    /// With NonShared creation, MEF gives every import its own instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DataContract]
    public class NamedFormConfiguration : ConfigurationViewModel
    {
        /// <summary>
        /// Backing list for ModelEntityNames, created on first access and refilled by
        /// LoadAvailableModelEntityNames.
        /// </summary>
        private ObservableCollection<string> modelEntityNames;

        /// <summary>
        /// Backing list for FormNames, created on first access and refilled by
        /// LoadAvailableFormNames.
        /// </summary>
        private ObservableCollection<string> formNames;

        public NamedFormConfiguration()
        {
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<string> ModelEntityNames
        {
            get
            {
                if (this.modelEntityNames == null)
                {
                    this.modelEntityNames = new ObservableCollection<string>();
                }
                return this.modelEntityNames;
            }
        } 

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<string> FormNames
        {
            get
            {
                if (this.formNames == null)
                {
                    this.formNames = new ObservableCollection<string>();
                }
                return this.formNames;
            }
        } 

        /// <summary>
        /// Registered without a change callback, so setting ModelEntityName does not change
        /// FormName or ModelEntityNameSelected.
        /// </summary>
        public static readonly DependencyProperty ModelEntityNameProperty = DependencyProperty.Register("ModelEntityName", typeof(string), typeof(NamedFormConfiguration), new PropertyMetadata(null));

        internal static readonly DependencyProperty InvalidRelationNameProperty = DependencyProperty.Register(
            "InvalidRelationName",
            typeof(string),
            typeof(NamedFormConfiguration),
            new PropertyMetadata(null));

        internal static readonly DependencyProperty InvalidRelationGuidProperty = DependencyProperty.Register(
            "InvalidRelationGuid",
            typeof(Guid?),
            typeof(NamedFormConfiguration),
            new PropertyMetadata(null));

        public static readonly DependencyProperty EntityObjectUuidProperty = DependencyProperty.Register("EntityObjectUuid", typeof(string), typeof(NamedFormConfiguration), new PropertyMetadata(null));

        public static readonly DependencyProperty QueryProperty = DependencyProperty.Register("Query", typeof(string), typeof(NamedFormConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// This is the only registration here with a change callback, which keeps
        /// ModelEntityNameSelected in step with FormName; the default value is null.
        /// </summary>
        public static readonly DependencyProperty FormNameProperty = DependencyProperty.Register("FormName", typeof(string), typeof(NamedFormConfiguration), new PropertyMetadata(OnFormNameChanged));

        /// <summary>
        /// Defaults to true, so a new configuration starts in model-entity mode until a form name
        /// is set.
        /// </summary>
        public static readonly DependencyProperty ModelEntityNameSelectedProperty = DependencyProperty.Register("ModelEntityNameSelected", typeof(bool), typeof(NamedFormConfiguration), new PropertyMetadata(true));

        [DataMember]
        [DefaultValue(null)]
        public string ModelEntityName
        {
            get { return (string)this.GetValue(NamedFormConfiguration.ModelEntityNameProperty); }
            set
            {
                this.SetValue(NamedFormConfiguration.ModelEntityNameProperty, value);
                // Each setter raises PropertyChanged after SetValue, even when the value has not
                // changed.
                OnPropertyChanged("ModelEntityName");
            }
        }

        [DataMember]
        [DefaultValue(null)]
        public string EntityObjectUuid
        {
            get { return (string)this.GetValue(NamedFormConfiguration.EntityObjectUuidProperty); }
            set
            {
                this.SetValue(NamedFormConfiguration.EntityObjectUuidProperty, value);
                OnPropertyChanged("EntityObjectUuid");
            }
        }

        [DataMember]
        [DefaultValue(null)]
        public string Query
        {
            get { return (string)this.GetValue(NamedFormConfiguration.QueryProperty); }
            set
            {
                this.SetValue(NamedFormConfiguration.QueryProperty, value);
                OnPropertyChanged("Query");
            }
        }

        [DataMember]
        [DefaultValue(null)]
        public string FormName
        {
            get { return (string)this.GetValue(NamedFormConfiguration.FormNameProperty); }
            set
            {
                this.SetValue(NamedFormConfiguration.FormNameProperty, value);
                OnPropertyChanged("FormName");
            }
        }

        [DataMember]
        [DefaultValue(true)]
        public bool ModelEntityNameSelected
        {
            get { return (bool)this.GetValue(NamedFormConfiguration.ModelEntityNameSelectedProperty); }
            set
            {
                this.SetValue(NamedFormConfiguration.ModelEntityNameSelectedProperty, value);
                OnPropertyChanged("ModelEntityNameSelected");
            }
        }
        [DataMember]
        [DefaultValue(null)]
        public string InvalidRelationName
        {
            get { return (string)this.GetValue(NamedFormConfiguration.InvalidRelationNameProperty); }
            set
            {
                this.SetValue(NamedFormConfiguration.InvalidRelationNameProperty, value);
                OnPropertyChanged("InvalidRelationName");
            }
        }
        [DataMember]
        [DefaultValue(null)]
        public Guid? InvalidRelationGuid
        {
            get { return (Guid?)this.GetValue(NamedFormConfiguration.InvalidRelationGuidProperty); }
            set
            {
                this.SetValue(NamedFormConfiguration.InvalidRelationGuidProperty, value);
                OnPropertyChanged("InvalidRelationGuid");
            }
        }
        public override void Save()
        {
        }

        /// <summary>
        /// In entity mode, permission is granted when no entity name is set, when the entity is not
        /// in the model, or when its default list name is empty. Otherwise the caller needs
        /// permission for that list. In form mode, a form name is required and needs permission.
        /// Example: "Orders" missing from the model gives true; FormName empty in form mode gives
        /// false.
        /// </summary>
        public override bool HasPermission(IDataContext dataContext)
        {
            if (this.ModelEntityNameSelected)
            {
                String entityName = null;
                if (!string.IsNullOrEmpty(ModelEntityName))
                {
                    // An unknown entity name is treated like no name, which ends in permission
                    // being granted.
                    if (dataContext.Model.Entities.Contains(this.ModelEntityName))
                        entityName = dataContext.Model.Entities[this.ModelEntityName].DefaultListName;
                    else
                        entityName = null;
                }
                return string.IsNullOrEmpty(entityName) || NamedList.HasPermission(dataContext, entityName);
            }
            else
                return !string.IsNullOrEmpty(this.FormName) && NamedList.HasPermission(dataContext, this.FormName);
        }

        /// <summary>
        /// Replaces the list with the names of entity views whose type name equals the full name of
        /// Form, sorted by name.
        /// </summary>
        public void LoadAvailableFormNames(Model model)
        {
            this.FormNames.Clear();
            model.EntityViews.Where(ev => ev.TypeName.Equals(typeof(Form).FullName)).OrderBy(ev => ev.Name).ToList().ForEach(v => this.FormNames.Add(v.Name));
        }

        public void LoadAvailableModelEntityNames(Model model)
        {
            this.ModelEntityNames.Clear();
            // Offers only entities with full persistence and data-only sync, sorted by name; all
            // other entities cannot be picked.
            model.Entities.Where(en => en.PersistBehavior == PersistBehavior.Full && en.SyncBehavior == Data.Sync.SyncContent.DataOnly).OrderBy(en => en.Name).ToList().ForEach(e => this.ModelEntityNames.Add(e.Name));
        }

        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
        }

        /// <summary>
        /// A non-empty FormName turns entity mode off and clears ModelEntityName. An empty one
        /// turns entity mode back on and keeps any existing entity name.
        /// </summary>
        private static void OnFormNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var config = d as NamedFormConfiguration;
            config.ModelEntityNameSelected = string.IsNullOrEmpty(config.FormName);
            if (!config.ModelEntityNameSelected)
                config.ModelEntityName = null;
        }

        private static void OnModelEntityNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var config = d as NamedFormConfiguration;
            config.ModelEntityNameSelected = !string.IsNullOrEmpty(config.ModelEntityName);
            if (config.ModelEntityNameSelected)
                config.FormName = null;
        }
    }
    #endregion
}
