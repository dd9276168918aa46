using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
 
    /// <summary>
    /// Binds a cell to a relation property. A radiobutton list is used as visual representation.
    /// </summary>
    [DataContract]
    public class RadioButtonCell : RelationCellBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RadioButtonCell" /> class.
        /// </summary>
        public RadioButtonCell()
        {
            // Repeats the type set by RelationCellBase, so a radio list binds to a relation like
            // the other relation cells.
            DataType = typeof(Relation);
        }
    }
}
