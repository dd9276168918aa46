namespace DaldaVia.Windows.Controls
{
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Formatting group
    /// </summary>
    public class FormattingGroup
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FormattingGroup" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public FormattingGroup(string name)
        {
            this.Name = name;
            // The list starts empty, so the indexer returns null until properties are added.
            this.Properties = new ObservableCollection<FormattingProperty>();
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>
        /// The properties.
        /// </value>
        public ObservableCollection<FormattingProperty> Properties { get; private set; }

        /// <summary>
        /// Gets the <see cref="Windows.Controls.FormattingProperty" /> with the specified property.
        /// </summary>
        /// <value>
        /// The <see cref="Windows.Controls.FormattingProperty" />.
        /// </value>
        /// <param name="property">The property.</param>
        /// <returns>Formatting property</returns>
        public FormattingProperty this[FormattingProperties property]
        {
            get
            {
                // Returns the first property of that kind, or null if none exists. Later
                // duplicates are never reached through the indexer.
                return this.Properties.FirstOrDefault(p => p.Property == property);
            }
        }
    }
}
