using System;

namespace DaldaVia.Data
{
    /// <summary>
    /// Contains state information about an asynchronous operation.
    /// </summary>
    internal class AsyncState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncState"/> class.
        /// </summary>
        /// <param name="callback">The callback that will be called after the operation is completed.</param>
        /// <param name="state">The outer state, which will be passed to the callback.</param>
        internal AsyncState(AsyncCallback callback, object state)
        {
            // Both values may be null; no check is made here.
            this.Callback = callback;
            // Kept so the caller's original state object can be handed back to the callback once
            // the operation completes.
            this.State = state;
        }

        /// <summary>
        /// Gets or sets the callback that will be called when the asynchronous operation is completed.
        /// </summary>
        internal AsyncCallback Callback { get; set; }

        /// <summary>
        /// Gets or sets the outer state, which will be passed to the callback.
        /// </summary>
        internal object State { get; set; }
    }
}
