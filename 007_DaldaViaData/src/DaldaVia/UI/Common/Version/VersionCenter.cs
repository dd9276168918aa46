using System;

namespace DaldaVia.UI.Common.Version
{
    /// <summary>
    /// This attribute indicates that the feature needs a specific batch to run before or after install/uninstall.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class BatchAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchAttribute"/>. 
        /// </summary>
        /// <param name="batchGuid">Guid of the script.(string)</param>
        /// <param name="mode">Install or Uninstall</param>
        /// <param name="mandatory">True: if fails installation/uninstallation stops. False: if fails continue.</param>
        public BatchAttribute(string batchGuid, BatchMode mode = BatchMode.Install, bool mandatory = true)
        {
            // Guid.Parse throws for a null or malformed string, so an invalid batch id fails when
            // the attribute is read through reflection, not when it is compiled.
            this.BatchGuid = Guid.Parse(batchGuid);
            // Defaults to Install when no mode is given; only one BatchAttribute is allowed per
            // method, so one method maps to one script and one mode.
            this.BatchMode = mode;
            // Defaults to true, so a failing script stops the install or uninstall unless it is
            // explicitly marked optional.
            this.Mandatory = mandatory;
        }
        /// <summary>
        /// Guid of the script.
        /// </summary>
        public Guid BatchGuid { get; private set; }
        /// <summary>
        /// Install or Uninstall
        /// </summary>
        public BatchMode BatchMode { get; private set; }
        /// <summary>
        /// True: if fails installation/uninstallation stops. False: if fails continue.
        /// </summary>
        public bool Mandatory { get; private set; }
    }

    /// <summary>
    /// This attribute indicates that this tagged class represents a feature in DaldaVia.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class FeatureAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureAttribute"/> class. 
        /// </summary>
        /// <param name="featureGuid">Unique identifier of the feature.</param>
        /// <param name="invariantFriendlyName">Invariant friendly name.</param>
        /// <param name="mandatory">True: if setup fails, whole installation stops. False: if fails continue.</param>
        public FeatureAttribute(string featureGuid, string invariantFriendlyName, bool mandatory = true)
        {
            // Guid.Parse throws for a null or malformed string, so an invalid feature id surfaces
            // only when the attribute is instantiated via reflection.
            this.FeatureGuid = Guid.Parse(featureGuid);
            // Stored as given with no null or empty check.
            this.InvariantFriendlyName = invariantFriendlyName;
            // Defaults to true, so any feature not marked otherwise stops the whole installation
            // when its setup fails.
            this.Mandatory = mandatory;
        }

        /// <summary>
        /// Unique guid of the feature.
        /// </summary>
        public Guid FeatureGuid { get; private set; }
        /// <summary>
        /// Audit friendly name (invariant).
        /// </summary>
        public string InvariantFriendlyName { get; private set; }
        /// <summary>
        /// True: if setup fails, whole installation stops. False: if fails continue.
        /// </summary>
        public bool Mandatory { get; private set; }
    }
}
