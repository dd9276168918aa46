/*
 * A column holding a fixed Text string, which raises PropertyChanged whenever it is set.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace DaldaVia.Data.DataModel.View
{
    [DataContract]
    public class StaticTextColumn : ColumnBase
    {
        string text;
        [DefaultValue(null)]
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }
    }
}
