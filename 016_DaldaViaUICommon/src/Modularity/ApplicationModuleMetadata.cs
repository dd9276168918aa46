using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Exports an <see cref="ApplicationModule"/> with its name, type and configuration types, and is
    /// the view of this metadata on the lazy exports (the shell matches Type against the UIModule row).
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ApplicationModuleMetadata : ExportAttribute
    {
        public ApplicationModuleMetadata()
            : base(typeof(ApplicationModule))
        {
        }

        public ApplicationModuleMetadata(IDictionary<string, object> metadata)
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

            if (metadata.TryGetValue("ApplicationModuleConfigurationType", out value))
            {
                this.ApplicationModuleConfigurationType = (Type)value;
            }

            if (metadata.TryGetValue("ApplicationModuleConfigurationViewType", out value))
            {
                this.ApplicationModuleConfigurationViewType = (Type)value;
            }
        }

        public string InvariantFriendlyName { get; set; }

        public Type Type { get; set; }

        public Type ApplicationModuleConfigurationType { get; set; }

        public Type ApplicationModuleConfigurationViewType { get; set; }
    }
}
