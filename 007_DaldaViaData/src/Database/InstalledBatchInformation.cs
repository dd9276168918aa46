namespace DaldaVia.Data.Database {
    using System;

    /// <summary>
    /// Class contains the information if and when a specific installation component has been installed and wether it is mandatory.
    /// </summary>
    public class InstalledBatchInformation {
        /// <summary>
        /// Gets or sets the UUID of the component.
        /// </summary>
        /// <value>The component UUID.</value>
        public Guid ComponentUuid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the component is mandatory.
        /// </summary>
        /// <value><c>true</c> if mandatory; otherwise, <c>false</c>.</value>
        public bool Mandatory { get; set; }

        /// <summary>
        /// Gets or sets the feature GUID of the feature this component is 
        /// part of. Or <c>null</c> if this component has been installed
        /// directly.
        /// </summary>
        /// <value>The feature GUID.</value>
        public Guid? FeatureGuid { get; set; }
    }
}
