namespace DaldaVia.Common
{
    /// <summary>
    /// Log-Level
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Critical-Priorität
        /// </summary>
        Critical = 1,

        /// <summary>
        /// Error-Priorität
        /// </summary>
        Error = 1 << 1,

        /// <summary>
        /// Information-Priorität
        /// </summary>
        Information = 1 << 3,

        /// <summary>
        /// Resume-Priorität
        /// </summary>
        Resume = 1 << 11,

        /// <summary>
        /// Start-Priorität
        /// </summary>
        Start = 1 << 8,

        /// <summary>
        /// Stop-Priorität
        /// </summary>
        Stop = 1 << 9,

        /// <summary>
        /// Suspend-Priorität
        /// </summary>
        Suspend = 1 << 10,

        /// <summary>
        /// Transfer-Priorität
        /// </summary>
        Transfer = 1 << 12,

        /// <summary>
        /// Verbose-Priorität
        /// </summary>
        Verbose = 1 << 4,

        /// <summary>
        /// Warning-Priorität
        /// </summary>
        Warning = 1 << 2,
    }
}
