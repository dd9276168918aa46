/*
 * Holds the stored settings of a named form list: entity name, form name, condition and sort
 * order. Each is a dependency property so an editor can bind to it, and each is a DataMember so
 * the DataContract serializer persists it. NamedFormList.LoadConfiguration copies the non-empty
 * values into the list. Export with NonShared lets composition create a fresh instance for each
 * request.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using DaldaVia.UI.Common.Modularity;
using System.Windows;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    [Export]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [DataContract]
    public class NamedFormListConfiguration : ConfigurationViewModel
    {
        public NamedFormListConfiguration()
        {               
        }
        private ObservableCollection<string> listNames;
        private ObservableCollection<string> modelEntityNames;
        public static readonly DependencyProperty ModelEntityNameProperty = DependencyProperty.Register("ModelEntityName", typeof(string), typeof(NamedFormListConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// DefaultValue(null) matches the null default registered for each of these properties.
        /// </summary>
        [DataMember]
        [DefaultValue(null)]
        public string ModelEntityName
        {
            get
            {
                return (string)GetValue(ModelEntityNameProperty);
            }
            set
            {
                SetValue(ModelEntityNameProperty, value);
            }
        }
        public static readonly DependencyProperty FormNameProperty = DependencyProperty.Register("FormName", typeof(string), typeof(NamedFormListConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// FormName is stored and copied to the list like the other settings, but its query does
        /// not use it.
        /// </summary>
        [DataMember]
        [DefaultValue(null)]
        public string FormName
        {
            get
            {
                return (string)GetValue(FormNameProperty);
            }
            set
            {
                SetValue(FormNameProperty, value);
            }
        }

        /// <summary>
        /// Text that the list places after Where in its query; leaving it empty adds no filter.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register("Condition", typeof(string), typeof(NamedFormListConfiguration), new PropertyMetadata(null));

        [DataMember]
        [DefaultValue(null)]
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
        /// <summary>
        /// Text that the list places after Order By in its query; leaving it empty keeps the query
        /// unsorted.
        /// </summary>
        public static readonly DependencyProperty SortOrderProperty = DependencyProperty.Register("SortOrder", typeof(string), typeof(NamedFormListConfiguration), new PropertyMetadata(null));

        [DataMember]
        [DefaultValue(null)]
        public string SortOrder
        {
            get
            {
                return (string)GetValue(SortOrderProperty);
            }
            set
            {
                SetValue(SortOrderProperty, value);
            }
        }

        /// <summary>
        /// The override has an empty body, so the configuration keeps its values only in the
        /// properties above.
        /// </summary>
        public override void Save()
        {
        }
    }
}
