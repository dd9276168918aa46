/*
 * Stores, as strings, the member paths of a time span's begin and end and its edit setting; each
 * setter stores the value and then raises PropertyChanged with the property's name. It derives
 * from Cell, not BoundCell, so the CellUtils methods that take a BoundCell do not accept it.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Shows and edits a time span given by the member paths of its begin and end.
    /// </summary>
    [DataContract]
    public class DurationCell : Cell
    {
        /// <summary>
        /// All three fields start null, matching their DefaultValue(null) attributes.
        /// </summary>
        string beginTime;
        [DefaultValue(null)]
        public string BeginTime
        {
            get { return beginTime; }
            set
            {
                beginTime = value;
                OnPropertyChanged(nameof(BeginTime));
            }
        }

        string endTime;
        [DefaultValue(null)]
        public string EndTime
        {
            get { return endTime; }
            set
            {
                endTime = value;
                OnPropertyChanged(nameof(EndTime));
            }
        }

        string editDuration;
        [DefaultValue(null)]
        public string EditDuration
        {
            get { return editDuration; }
            set
            {
                editDuration = value;
                OnPropertyChanged(nameof(EditDuration));
            }
        }
    }
}
