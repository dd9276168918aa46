using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{

    /// <summary>
    /// Binds a cell to a nullable <see cref="bool"/> property.
    /// The visual represantation is a checkbox.
    /// </summary>
    [DataContract]
    public class BooleanCell : BoundCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanCell" /> class.
        /// </summary>
        public BooleanCell()
        {
            // The bound property may be nullable, yet DataType is still typeof(bool).
            DataType = typeof(bool);
        }
    }
}
