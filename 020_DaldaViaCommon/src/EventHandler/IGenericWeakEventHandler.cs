namespace DaldaVia.Common.EventHandler
{
    /// <summary>
    /// Generic event handler to enable weak events
    /// </summary>
    /// <typeparam name="TEventArgs">Event arguments</typeparam>
    public interface IGenericWeakEventHandler<TEventArgs>
        where TEventArgs : System.EventArgs
    {
        /// <summary>
        /// Gets the wrapped event handler
        /// </summary>
        System.EventHandler<TEventArgs> Handler { get; }
    }
}
