/*
 * A bound cell for text with an optional Height and MaxLength, where null leaves either one unset.
 * Each setter raises PropertyChanged even when the value does not change.
 */
using System.Runtime.Serialization;
using System.ComponentModel;

namespace DaldaVia.Data.DataModel.View
{
    [DataContract]
    public class TextCell : BoundCell
    {
        int? height;
        [DefaultValue(null)]
        public int? Height
        {
            get { return height; }
            set
            {
                height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        int? maxLength;
        [DefaultValue(null)]
        public int? MaxLength
        {
            get { return maxLength; }
            set
            {
                maxLength = value;
                OnPropertyChanged(nameof(MaxLength));
            }
        }
    }
}
