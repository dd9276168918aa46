using System.ComponentModel;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.View
{
    /// <summary>
    /// Binds a cell to a nullable <see cref="bool"/> property.
    /// The visual represantation is a 2x2 Radiobutton
    /// </summary>
    [DataContract]
    public class BooleanRadioButtonCell : BooleanCell
    {
        /// <summary>
        /// The three texts label the true, false and null choices; null leaves the label to
        /// whatever renders the cell.
        /// </summary>
        private string trueText;
        private string falseText;
        private string nullText;

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanRadioButtonCell" /> class.
        /// </summary>
        public BooleanRadioButtonCell()
        {
            // Sets the same type as the base constructor, which has already run, so the result is
            // typeof(bool) either way.
            DataType = typeof(bool);
        }

        /// <summary>
        /// Gets or sets the true text.
        /// </summary>
        /// <value>
        /// The true text.
        /// </value>
        [DefaultValue(null)]
        public string TrueText
        {
            get { return trueText; }
            set
            {
                trueText = value;
                OnPropertyChanged("TrueText");
            }
        }

        /// <summary>
        /// Gets or sets the false text.
        /// </summary>
        /// <value>
        /// The false text.
        /// </value>
        [DefaultValue(null)]
        public string FalseText
        {
            get { return falseText; }
            set
            {
                falseText = value;
                OnPropertyChanged("FalseText");
            }
        }

        /// <summary>
        /// Gets or sets the null text.
        /// </summary>
        /// <value>The null text.</value>
        [DefaultValue(null)]
        public string NullText
        {
            get { return nullText; }
            set
            {
                nullText = value;
                OnPropertyChanged("NullText");
            }
        }
    }
}
