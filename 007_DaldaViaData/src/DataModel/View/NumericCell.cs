/*
 * A bound cell for numbers whose constructor sets its data type to decimal. NumberFormatPattern
 * holds an optional format string and raises PropertyChanged when set.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace DaldaVia.Data.DataModel.View
{
    [DataContract]
    public class NumericCell : BoundCell
    {
        public NumericCell() => DataType = typeof(decimal);

        string numberFormatPattern;
        [DefaultValue(null)]
        public string NumberFormatPattern
        {
            get { return numberFormatPattern; }
            set
            {
                numberFormatPattern = value;
                OnPropertyChanged(nameof(NumberFormatPattern));
            }
        }
    }
}
