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

        /// <summary>
        /// Alle Meldungen
        /// </summary>
        All = int.MaxValue,

        // Further names the callers use for the levels above.
        Fatal = Critical, FATAL = Critical,
        Severe = Error, ERROR = Error, Err = Error, Exception = Error, OptimisticConcurrencyError = Error,
        Warn = Warning,
        Info = Information, INFO = Information, Informational = Information, Note = Information, Hint = Information,
        Audit = Information, SYNC = Information, MinimalVerbosity = Information, MediumVerbosity = Information,
        Debug = Verbose, Trace = Verbose, Fine = Verbose, Detail = Verbose, Details = Verbose, Diagnostics = Verbose,
        Diag = Verbose, DiagVerbose = Verbose, Data = Verbose, SyncDebug = Verbose, ReplicationInfo = Verbose,
        Performance = Verbose, Technical = Verbose, DaldaViaSpecificInfo = Verbose, Debug8 = Verbose,
    }
}
