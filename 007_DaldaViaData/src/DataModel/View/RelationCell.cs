/*
 * A relation cell whose constructor sets its data type to Relation. Its lookup condition and its
 * ShowListAllowed value are both kept as strings.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace DaldaVia.Data.DataModel.View
{
    [DataContract]
    public class RelationCell : RelationCellBase
    {
        public RelationCell() => DataType = typeof(Relation);

        string lookupCondition;
        [DefaultValue(null)]
        public string LookupCondition
        {
            get { return lookupCondition; }
            set
            {
                lookupCondition = value;
                OnPropertyChanged(nameof(LookupCondition));
            }
        }

        string showListAllowed;
        [DefaultValue(null)]
        public string ShowListAllowed
        {
            get { return showListAllowed; }
            set
            {
                showListAllowed = value;
                // Raises the change with a literal name, which must stay equal to the property
                // name if either is renamed.
                OnPropertyChanged("ShowListAllowed");
            }
        }
    }
}
