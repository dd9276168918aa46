namespace DaldaVia.Common.EventHandler
{
    /// <summary>
    /// Basic event handler to enable weak events
    /// </summary>
    public interface IWeakEventHandler
    {
        /// <summary>
        /// Gets the wrapped event handler
        /// </summary>
        System.EventHandler Handler { get; }
    }
}
