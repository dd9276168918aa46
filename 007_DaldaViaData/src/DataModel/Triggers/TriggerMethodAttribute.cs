namespace DaldaVia.Data.DataModel.Triggers
{
    using System;

    /// <summary>
    /// Specifies a method as being a ModelTrigger method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class TriggerMethodAttribute : Attribute
    {
        /// <summary>
        /// Creates a new <see cref="TriggerMethodAttribute"/>.
        /// </summary>
        public TriggerMethodAttribute()
            : base()
        {
        }
    }
}
