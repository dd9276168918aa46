using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// A date field that can also show the time of day.
    /// </summary>
    [DataContract]
    public class DateTimeCell : DateCell
    {
        bool? showTime;
        [DefaultValue(null)]
        public bool? ShowTime
        {
            get { return showTime; }
            set
            {
                showTime = value;
                OnPropertyChanged(nameof(ShowTime));
            }
        }
    }
}
