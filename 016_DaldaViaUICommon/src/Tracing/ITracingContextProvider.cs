namespace DaldaVia.UI.Common.Tracing
{
    /// <summary>
    /// Provides the tracing context being the current activity.
    /// </summary>
    public interface ITracingContextProvider
    {
        /// <summary>
        /// Gets the tracing context.
        /// </summary>
        /// <value>The tracing context.</value>
        string TracingContext { get; }
    }
}
