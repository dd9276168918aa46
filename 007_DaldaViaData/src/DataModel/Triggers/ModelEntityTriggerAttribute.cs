namespace DaldaVia.Data.DataModel.Triggers
{
    using System;

    /// <summary>
    /// Indicates that a class is a ModelEntityTrigger.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ModelEntityTriggerAttribute : Attribute
    {
        /// <summary>
        /// Creates a new <see cref="ModelEntityTriggerAttribute"/>.
        /// </summary>
        public ModelEntityTriggerAttribute()
            : base()
        {
        }
    }

}
