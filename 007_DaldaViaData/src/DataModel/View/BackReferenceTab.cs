using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A form tab listing the objects that refer to the form's object through a relation, named by its back
    /// reference; List names the list view to use.
    /// </summary>
    [DataContract]
    public class BackReferenceTab : Tab
    {
        string backReference;
        [DefaultValue(null)]
        public string BackReference
        {
            get { return backReference; }
            set
            {
                backReference = value;
                OnPropertyChanged(nameof(BackReference));
            }
        }

        string list;
        [DefaultValue(null)]
        public string List
        {
            get { return list; }
            set
            {
                list = value;
                OnPropertyChanged(nameof(List));
            }
        }
    }
}
