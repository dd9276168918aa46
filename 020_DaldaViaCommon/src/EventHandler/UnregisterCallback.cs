namespace DaldaVia.Common.EventHandler
{
    /// <summary>
    /// Delegate to unregister a weak event handler
    /// </summary>
    /// <param name="eventHandler">Event handler</param>
    public delegate void UnregisterCallback(System.EventHandler eventHandler);

    /// <summary>
    /// Delegate to unregister a weak generic event handler
    /// </summary>
    /// <typeparam name="TEvent">Generic event arguments</typeparam>
    /// <param name="eventHandler">Event handler</param>
    public delegate void UnregisterCallback<TEvent>(System.EventHandler<TEvent> eventHandler)
        where TEvent : System.EventArgs;
}
