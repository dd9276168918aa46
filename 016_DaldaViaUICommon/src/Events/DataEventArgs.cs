/*
 * Wraps a single value of any type in an EventArgs, so an event can carry data without a dedicated
 * args class for each payload type.
 */
using System;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This is a generic event args that can be used for publishing and subscriott to events that don't carry any data than the event.
    /// <para>
    /// Instead of creating e.g.
    /// <code>
    /// public event EventHandler&lt;StringEventArgs&gt; MessageReceived;
    /// </code>
    /// </para>
    /// <para>
    /// The Event can be created with:
    /// <code>
    /// public event EventHandler&lt;DataEventArgs&lt;string&gt;&gt; MessageReceived;
    /// </code>
    /// </para>
    /// </summary>
    /// <typeparam name="TData">The Type of data being sent or received</typeparam>
    public class DataEventArgs<TData> : EventArgs
    {
        /// <summary>
        /// Readonly and assigned only in the constructor, so the carried value cannot be swapped
        /// after the args are created, although a mutable object held here can still change.
        /// </summary>
        private readonly TData value;

        public DataEventArgs(TData value)
        {
            this.value = value;
        }

        public TData Value
        {
            get { return value; }
        }
    }
}
