/*
 * Holds the dashboard's saved settings: the name of the list that supplies the shared filter, and
 * the lists shown as panes, each with an optional header. Both are data members, so the object
 * round-trips through the base class's module configuration serialization. Save writes it back
 * against Parent. Validate checks both settings before deferring to the base rules.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using Telerik.Windows.Controls;
using DaldaVia.Data;

namespace DaldaVia.UI.Modules.ListDashboard
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DataContract]
    public class ListDashboardConfiguration : ConfigurationViewModel
    {
        // --- fields ---
        private string filterList;
        [DataMember]
        public string FilterList
        {
            get
            {
                return this.filterList;
            }
            set
            {
                this.filterList = value;
                // The notification lets bound editors and validation react to each edit.
                OnPropertyChanged("FilterList");
            }
        }

        private List[] lists;
        [DataMember]
        public List[] Lists
        {
            get
            {
                return this.lists;
            }
            set
            {
                this.lists = value;
                OnPropertyChanged("Lists");
            }
        }

        // --- constructors ---
        public ListDashboardConfiguration()
            : base()
        {
        }

        // --- methods ---
        public override void Save()
        {
            ConfigurationViewModel.SerializeUIModuleConfiguration(Parent, this);
        }

        /// <summary>
        /// A null or empty property name runs every rule in order and returns the first failure. So
        /// with both settings missing, only the filter-list message is reported.
        /// </summary>
        protected override string Validate(string property)
        {
            if (string.IsNullOrEmpty(property) || property == "FilterList")
            {
                if (string.IsNullOrEmpty(FilterList))
                {
                    return DaldaVia.UI.Modules.ListDashboard.Properties.Resources.ListDashboardConfiguration_FilterListRequired;
                }
            }
            if (string.IsNullOrEmpty(property) || property == "Lists")
            {
                // A null array and a zero-length array are rejected alike, so a saved
                // configuration has at least one pane entry.
                if (Lists == null || Lists.Length == 0)
                {
                    return DaldaVia.UI.Modules.ListDashboard.Properties.Resources.ListDashboardConfiguration_ListsRequired;
                }
            }
            return base.Validate(property);
        }
    }

    /// <summary>
    /// One pane entry. The content view uses Header when set and ListName otherwise, and it
    /// evaluates a header starting with "=" as an expression.
    /// </summary>
    [DataContract]
    public class List
    {
        [DataMember]
        public string ListName { get; set; }
        [DataMember]
        public string Header { get; set; }
    }
}
