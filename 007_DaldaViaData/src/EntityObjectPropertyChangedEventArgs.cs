namespace DaldaVia.Data
{
    using System.ComponentModel;

    /// <summary>
    /// Raised by an <see cref="EntityObject"/> when a member or CRUD flag changes, with the previous and current value.
    /// </summary>
    public class EntityObjectPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public EntityObjectPropertyChangedEventArgs(string propertyName, object previousValue, object currentValue)
            : base(propertyName)
        {
            this.PreviousValue = previousValue;
            this.CurrentValue = currentValue;
        }

        public object PreviousValue { get; private set; }

        public object CurrentValue { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this event repeats a change under the member's non-prefixed name.
        /// </summary>
        public bool IsNonPrefixedName { get; internal set; }
    }
}
