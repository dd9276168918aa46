namespace DaldaVia.Data.Scripting
{
    /// <summary>
    /// Debugging settings to consume by the debugger host service
    /// </summary>
    public class DebugSettings
    {
        /// <summary>
        /// Flag indicating debugging is enabled
        /// </summary>
        public bool EnableDebugging { get; set; }

        /// <summary>
        /// Flag indicating to break on startup
        /// </summary>
        public bool BreakOnStartup { get; set; }

        /// <summary>
        /// Path to the model scripts in the file system (used for debugging)
        /// </summary>
        public string ModelScriptBasePath { get; set; }
    }
}
