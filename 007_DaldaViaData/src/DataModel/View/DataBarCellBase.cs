using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Base class for Bullet Chart and Databar
    /// </summary>
    [DataContract]
    public class DataBarCellBase : Cell
    {
        /// <summary>
        /// Minimum and maximum are kept as text and default to null; nothing here checks
        /// that the minimum is below the maximum.
        /// </summary>
        private string minimum;
        private string maximum;
        /// <summary>
        /// Null leaves the formatting of the number to the code that renders the bar.
        /// </summary>
        private string numberFormatPattern;

        /// <summary>
        /// Gets or sets the minimum value allowed.
        /// </summary>
        [DefaultValue(null)]
        public string Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                minimum = value;
                OnPropertyChanged("Minimum");
            }
        }

        /// <summary>
        /// Gets or sets the maximum value allowed.
        /// </summary>
        [DefaultValue(null)]
        public string Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
                OnPropertyChanged("Maximum");
            }
        }

        /// <summary>
        /// Gets or sets the number format pattern.
        /// </summary>
        [DefaultValue(null)]
        public string NumberFormatPattern
        {
            get
            {
                return numberFormatPattern;
            }
            set
            {
                numberFormatPattern = value;
                OnPropertyChanged("NumberFormatPattern");
            }
        }
    }
}
