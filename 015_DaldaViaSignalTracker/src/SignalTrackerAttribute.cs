/*
 * Marks a tracker class with the identifier under which it is known and its settings are stored.
 */
using System;

namespace DaldaVia.SignalTracker
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class SignalTrackerAttribute : Attribute
    {
        public SignalTrackerAttribute(string id)
        {
            Id = new Guid(id);
        }

        public Guid Id { get; private set; }
    }
}
