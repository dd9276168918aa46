/*
 * Holds the saved settings for a list view that shows either the default list of a model entity or
 * a list chosen by name, plus a condition string. ModelEntityName and ListName have change
 * callbacks that keep them mutually exclusive and set ModelEntityNameSelected. HasPermission and
 * FailingPermission use that flag to decide which list name to check with NamedList. The ListNames
 * and ModelEntityNames collections are filled from a Model by the two Load methods, for the view's
 * pickers. Two static helpers read item limits from global settings and fall back to fixed
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Windows;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.Docking;
using DaldaVia.Data;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Commands;
using System.Windows.Controls;
using DefaultValueAttribute = System.ComponentModel.DefaultValueAttribute;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    /// <summary>
    /// With NonShared, each MEF import gets a new instance. Under the data contract only
    /// ModelEntityName, ListName and Condition are serialized, because they are the only members
    /// marked DataMember.
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    [DataContract]
    public class NamedListConfiguration : ConfigurationViewModel
    {
        public NamedListConfiguration()
        {
        }

        // Using a DependencyProperty as the backing store for ModelEntityName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ModelEntityNameProperty =
            DependencyProperty.Register("ModelEntityName", typeof(string), typeof(NamedListConfiguration), new PropertyMetadata(null, OnModelEntityNameChanged));

        // Using a DependencyProperty as the backing store for ListName.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ListNameProperty =
            DependencyProperty.Register("ListName", typeof(string), typeof(NamedListConfiguration), new PropertyMetadata(null, OnListNameChanged));
        
        // Using a DependencyProperty as the backing store for Condition.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register("Condition", typeof(string), typeof(NamedListConfiguration));

        // Using a DependencyProperty as the backing store for ModelEntityNameSelected.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ModelEntityNameSelectedProperty =
            DependencyProperty.Register("ModelEntityNameSelected", typeof(bool), typeof(NamedListConfiguration), new PropertyMetadata(true));

        // Using a DependencyProperty as the backing store for IsFilterExpanded.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsFilterExpandedProperty =
            DependencyProperty.Register("IsFilterExpanded", typeof(bool), typeof(NamedListConfiguration), new PropertyMetadata(true));

        /// <summary>
        /// Setting a non-empty value runs OnModelEntityNameChanged, which switches to entity mode
        /// and clears ListName.
        /// </summary>
        [DataMember]
        [DefaultValue(null)]
        public string ModelEntityName
        {
            get { return (string)GetValue(ModelEntityNameProperty); }
            set { SetValue(ModelEntityNameProperty, value); }
        }

        /// <summary>
        /// Setting a non-empty value switches to list mode and clears ModelEntityName. Setting null
        /// or empty switches back to entity mode.
        /// </summary>
        [DataMember]
        [DefaultValue(null)]
        public string ListName
        {
            get { return (string)GetValue(ListNameProperty); }
            set { SetValue(ListNameProperty, value); }
        }

        /// <summary>
        /// Has no change callback and is not read by the permission checks in this class.
        /// </summary>
        [DataMember]
        [DefaultValue(null)]
        public string Condition
        {
            get { return (string)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        /// <summary>
        /// Not part of the data contract; its value comes from the change callbacks of
        /// ModelEntityName and ListName, and it is true until one of them runs.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ModelEntityNameSelected
        {
            get { return (bool)GetValue(ModelEntityNameSelectedProperty); }
            set { SetValue(ModelEntityNameSelectedProperty, value); }
        }

        /// <summary>
        /// Defaults to true and is not a DataMember, so it is not part of the serialized contract.
        /// </summary>
        [DefaultValue(true)]
        public bool IsFilterExpanded
        {
            get { return (bool)GetValue(IsFilterExpandedProperty); }
            set { SetValue(IsFilterExpandedProperty, value); }
        }

        /// <summary>
        /// Created on first access, so the getter never returns null. It is filled only by
        /// LoadAvailableListNames.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<string> ListNames
        {
            get
            {
                if (listNames == null)
                {
                    listNames = new ObservableCollection<string>();
                }

                return listNames;
            }
        }
        private ObservableCollection<string> listNames;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObservableCollection<string> ModelEntityNames
        {
            get
            {
                if (modelEntityNames == null)
                {
                    modelEntityNames = new ObservableCollection<string>();
                }

                return modelEntityNames;
            }
        }
        private ObservableCollection<string> modelEntityNames;
        
        /// <summary>
        /// Example: no connection, an uninitialized connection or no APP_NumberOfItemsInLists
        /// property gives 500. A stored decimal 250.9 gives 250, because Decimal.ToInt32 truncates.
        /// A value that is not a decimal gives Int32.MaxValue, which means no practical limit. A
        /// decimal outside the Int32 range throws OverflowException.
        /// </summary>
        public static int GetNumberOfItemsInLists(DataContextConnection dcc)
        {
            int result;
            // The checks short-circuit, so DataContext is read only once dcc is non-null and
            // initialized.
            if (dcc != null
                && dcc.Initialized == true
                && dcc.DataContext.Environment.GlobalSettings != null
                && dcc.DataContext.Environment.GlobalSettings.Entity.Properties.Contains("APP_NumberOfItemsInLists") == true)
            {
                // The "as decimal?" conversion yields null for a missing value and also for a
                // value of any other boxed type, such as int.
                decimal? numberOfElements = dcc.DataContext.Environment.GlobalSettings.GetMember("APP_NumberOfItemsInLists") as decimal?;
                if (numberOfElements != null)
                {
                    result = Decimal.ToInt32(numberOfElements.Value);
                }
                else
                {
                    result = Int32.MaxValue;
                }
            }
            else
            {
                result = 500;
            }

            return result;
        }

        /// <summary>
        /// Works the same way as GetNumberOfItemsInLists, but reads
        /// APP_NumberOfItemsInRelationCells and falls back to 100.
        /// </summary>
        public static int GetNumberOfItemsInRelationCells(DataContextConnection dcc)
        {            
            int result;
            if (dcc != null
                && dcc.Initialized == true
                && dcc.DataContext.Environment.GlobalSettings != null
                && dcc.DataContext.Environment.GlobalSettings.Entity.Properties.Contains("APP_NumberOfItemsInRelationCells") == true)
            {
                decimal? numberOfElements = dcc.DataContext.Environment.GlobalSettings.GetMember("APP_NumberOfItemsInRelationCells") as decimal?;
                if (numberOfElements != null) 
		        {
                    result = Decimal.ToInt32(numberOfElements.Value);
		        }
                else
                {
                    result = Int32.MaxValue;
                }
            }
            else
            {
                result = 100;
            }

            return result;
        }

        public override void Save()
        {
        }

        /// <summary>
        /// In entity mode, permission is granted when no list can be resolved: ModelEntityName is
        /// empty, it is not in the model, or the entity has no DefaultListName. In list mode an
        /// empty ListName denies permission. Example: entity mode with an unknown entity name
        /// returns true without calling NamedList.
        /// </summary>
        public override bool HasPermission(IDataContext dataContext)
        {
            if (ModelEntityNameSelected)
            {
                string listNameOfModelEntity = null;
                if (!string.IsNullOrEmpty(ModelEntityName))
                {
                    if (dataContext.Model.Entities.Contains(ModelEntityName))
                    {
                        listNameOfModelEntity = dataContext.Model.Entities[ModelEntityName].DefaultListName;
                    }
                    else
                    {
                        listNameOfModelEntity = null;
                    }
                }
                return string.IsNullOrEmpty(listNameOfModelEntity) || NamedList.HasPermission(dataContext, listNameOfModelEntity);
            }
            else
            {
                return !string.IsNullOrEmpty(ListName) && NamedList.HasPermission(dataContext, ListName);
            }
        }

        /// <summary>
        /// Picks the list name with the same branches as HasPermission. It returns null whenever no
        /// list name is found, in either mode, and otherwise returns what
        /// NamedList.FailingPermission reports.
        /// </summary>
        public override DaldaVia.Data.Security.Permission FailingPermission(IDataContext dataContext)
        {
            if (ModelEntityNameSelected)
            {
                string listNameOfModelEntity = null;
                if (!string.IsNullOrEmpty(ModelEntityName))
                {
                    if (dataContext.Model.Entities.Contains(ModelEntityName))
                    {
                        listNameOfModelEntity = dataContext.Model.Entities[ModelEntityName].DefaultListName;
                    }
                    else
                    {
                        listNameOfModelEntity = null;
                    }
                }
                return string.IsNullOrEmpty(listNameOfModelEntity) ? null : NamedList.FailingPermission(dataContext, listNameOfModelEntity);
            }
            else
            {
                return string.IsNullOrEmpty(ListName) ? null : NamedList.FailingPermission(dataContext, ListName);
            }
        }

        /// <summary>
        /// Clears the collection first, so repeated calls replace the names instead of adding
        /// duplicates. It keeps only entity views whose TypeName equals the full name of the
        /// View.List type, sorted by name.
        /// </summary>
        public void LoadAvailableListNames(Model model)
        {
            ListNames.Clear();
            model.EntityViews.Where(ev => ev.TypeName.Equals(typeof(DaldaVia.Data.DataModel.View.List).FullName)).OrderBy(ev => ev.Name).ToList().ForEach(v =>
            {
                ListNames.Add(v.Name);
            });
        }

        /// <summary>
        /// Offers only entities with full persistence and data-only sync, sorted by name, and
        /// replaces any names loaded before.
        /// </summary>
        public void LoadAvailableModelEntityNames(Model model)
        {
            ModelEntityNames.Clear();
            model.Entities.Where(en => en.PersistBehavior == PersistBehavior.Full && en.SyncBehavior == Data.Sync.SyncContent.DataOnly).OrderBy(en => en.Name).ToList().ForEach(e =>
            {
                ModelEntityNames.Add(e.Name);
            });
        }

        /// <summary>
        /// Freezable cloning needs a blank instance and then copies dependency property values into
        /// it. The two name collections are plain fields, so a clone starts with empty ones.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new NamedListConfiguration();
        }

        private static void OnListNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedListConfiguration listConfiguration = d as NamedListConfiguration;
            // Example: setting ListName to "Orders" sets the flag to false and clears
            // ModelEntityName. That re-enters OnModelEntityNameChanged, which computes false again
            // from the empty name and leaves ListName as it is.
            listConfiguration.ModelEntityNameSelected = string.IsNullOrEmpty(listConfiguration.ListName);
            if (!listConfiguration.ModelEntityNameSelected) {
                listConfiguration.ModelEntityName = null;
            }
        }

        private static void OnModelEntityNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NamedListConfiguration listConfiguration = d as NamedListConfiguration;
            // Example: setting ModelEntityName to "Customer" sets the flag to true and clears
            // ListName, and OnListNameChanged then confirms true. Clearing ModelEntityName sets
            // the flag to false, which is list mode with an empty ListName, so HasPermission
            // returns false.
            listConfiguration.ModelEntityNameSelected = !string.IsNullOrEmpty(listConfiguration.ModelEntityName);
            if (listConfiguration.ModelEntityNameSelected) {
                listConfiguration.ListName = null;
            }
        }

    }
}
