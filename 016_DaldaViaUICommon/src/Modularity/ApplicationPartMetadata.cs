using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Exports an <see cref="ApplicationPart"/> with its name, type and configuration types, and is
    /// the view of this metadata on the lazy exports (the open-part handler and the navigation match Type against the configured part).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ApplicationPartMetadata : ExportAttribute
    {
        public ApplicationPartMetadata()
            : base(typeof(ApplicationPart))
        {
        }

        public ApplicationPartMetadata(IDictionary<string, object> metadata)
            : this()
        {
            object value;
            if (metadata.TryGetValue("InvariantFriendlyName", out value))
            {
                this.InvariantFriendlyName = (string)value;
            }

            if (metadata.TryGetValue("Type", out value))
            {
                this.Type = (Type)value;
            }

            if (metadata.TryGetValue("ApplicationPartConfigurationType", out value))
            {
                this.ApplicationPartConfigurationType = (Type)value;
            }

            if (metadata.TryGetValue("ApplicationPartConfigurationViewType", out value))
            {
                this.ApplicationPartConfigurationViewType = (Type)value;
            }
        }

        public string InvariantFriendlyName { get; set; }

        public Type Type { get; set; }

        public Type ApplicationPartConfigurationType { get; set; }

        public Type ApplicationPartConfigurationViewType { get; set; }
    }
}
