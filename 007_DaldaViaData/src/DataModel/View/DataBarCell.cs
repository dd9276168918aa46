using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Databar control used to display nullable <see cref="System.Decimal"/> property value as a data bar.
    /// By overriding the control, we are defining custom commands to the control.
    /// These custom commands will be used in Edit and Read only scenario.
    /// </summary>
    [DataContract]
    public class DataBarCell : DataBarCellBase
    {
        /// <summary>
        /// Shares the Minimum, Maximum and NumberFormatPattern settings of DataBarCellBase with
        /// BulletGraphCell.
        /// </summary>
        private string value;
        private string backgroundColor;
        private string negativeValueBackgroundColor;
        private string tooltip;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [DefaultValue(null)]
        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                // The "this." prefix tells the field apart from the setter parameter, which has
                // the same name.
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        [DefaultValue(null)]
        public string BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                backgroundColor = value;
                // Raised as "ValueBrush" rather than the property name, so brush bindings are
                // refreshed; "BackgroundColor" itself is never reported.
                OnPropertyChanged("ValueBrush");
            }
        }
 
        /// <summary>
        /// Gets or sets the color of the negative value background.
        /// </summary>
        [DefaultValue(null)]
        public string NegativeValueBackgroundColor
        {
            get
            {
                return negativeValueBackgroundColor;
            }
            set
            {
                negativeValueBackgroundColor = value;
                // Raised as "NegativeValueBrush", so a listener on "NegativeValueBackgroundColor"
                // gets no notification.
                OnPropertyChanged("NegativeValueBrush");
            }
        }
     
        /// <summary>
        /// Gets or sets the tooltip.
        /// </summary>
        [DefaultValue(null)]
        public string Tooltip
        {
            get
            {
                return tooltip;
            }
            set
            {
                tooltip = value;
                OnPropertyChanged("Tooltip");
            }
        }
     
        /// <summary>
        /// Initializes a new instance of the <see cref="DataBarCell" /> class.
        /// </summary>
        public DataBarCell()
        {
            
        }
    }
}
