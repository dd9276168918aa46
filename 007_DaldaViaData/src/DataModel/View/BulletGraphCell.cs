using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Bullet Chart control used to display nullable <see cref="System.Decimal"/> property value as a bullet chart.
    /// </summary>
    [DataContract]
    public class BulletGraphCell : DataBarCellBase
    {
        /// <summary>
        /// All values are property paths or color texts stored as strings.
        /// </summary>
        private string value;
        private string projectedValue;
        private string comparativeValue;
        private string projectedValueBackgroundColor;
        private string backgroundColor;

       
        /// <summary>
        /// (Required) Gets or sets the property path for the value.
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
                // The "this." prefix is required because the parameter named value hides the field
                // of the same name; without it the setter would assign the parameter to itself.
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Gets or sets the property path for projected value
        /// </summary>
        [DefaultValue(null)]
        public string ProjectedValue
        {
            get
            {
                return projectedValue;
            }
            set
            {
                projectedValue = value;
                OnPropertyChanged("ProjectedValue");
            }
        }

        /// <summary>
        /// Gets or sets the property path for comparative value
        /// </summary>
        [DefaultValue(null)]
        public string ComparativeValue
        {
            get
            {
                return comparativeValue;
            }
            set
            {
                comparativeValue = value;
                OnPropertyChanged("ComparativeValue");
            }
        }

        /// <summary>
        /// Gets or sets the color of the background of the projected value.
        /// </summary>
        [DefaultValue(null)]
        public string ProjectedValueBackgroundColor
        {
            get
            {
                return projectedValueBackgroundColor;
            }
            set
            {
                projectedValueBackgroundColor = value;
                // The notification is raised as "ProjectedValueBrush", not under the property
                // name, so bindings that watch the brush name are refreshed.
                OnPropertyChanged("ProjectedValueBrush");
            }
        }

        /// <summary>
        /// Gets or sets the color of the background of the comparative value.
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
                // Raised as "ComparativeValueBrush", so a listener watching "BackgroundColor" on
                // this class gets no notification.
                OnPropertyChanged("ComparativeValueBrush");
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BulletGraphCell"/> class.
        /// </summary>
        public BulletGraphCell()
        {
        }
    }
}
