using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Binds a cell to a binary property and provide file download/upload capabilities.
    /// </summary>
    [DataContract]
    public class BinaryCell : BoundCell
    {
        /// <summary>
        /// Null means no height has been set; no range check is done on values that are set.
        /// </summary>
        private int? height;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryCell"/> class.
        /// </summary>
        public BinaryCell()
        {
            // Replaces the string type from the Cell constructor, so the cell binds to raw bytes.
            DataType = typeof(byte[]);
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        [DefaultValue(null)]
        public int? Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
                OnPropertyChanged("Height");
            }
        }
    }
}
