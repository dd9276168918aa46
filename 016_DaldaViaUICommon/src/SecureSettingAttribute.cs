namespace DaldaVia.UI.Common
{
    using System;
    using System.Configuration;
    using System.Runtime;

    /// <summary>
    /// An attribute class for specifying a secure setting.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SecureSettingAttribute : SettingAttribute
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the SecureSettingAttribute class.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public SecureSettingAttribute()
        {
        }

        #endregion
    }
}
