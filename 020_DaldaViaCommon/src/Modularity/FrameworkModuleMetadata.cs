using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DaldaVia.Common.Modularity
{
    /// <summary>
    /// Exports a <see cref="FrameworkModule"/> with its name and type, and is the view of this
    /// metadata on the lazy exports.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class FrameworkModuleMetadata : ExportAttribute
    {
        public FrameworkModuleMetadata()
            : base(typeof(FrameworkModule))
        {
        }

        public FrameworkModuleMetadata(IDictionary<string, object> metadata)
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
        }

        public string InvariantFriendlyName { get; set; }

        public Type Type { get; set; }
    }
}
