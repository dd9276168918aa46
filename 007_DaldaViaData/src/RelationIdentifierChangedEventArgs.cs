namespace DaldaVia.Data
{
    using System;

    /// <summary>
    /// Provides data for the <see cref="RelationIdentifiers.Changed"/> event.
    /// </summary>
    public sealed class RelationIdentifierChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the name of the changed relation.
        /// </summary>
        public string RelationName { get; set; }
    }
}
