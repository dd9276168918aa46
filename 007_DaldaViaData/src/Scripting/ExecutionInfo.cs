namespace DaldaVia.Data.Scripting
{
    /// <summary>
    /// Scripting execution information of a debug script request
    /// </summary>
    public class ExecutionInfo
    {
        /// <summary>
        /// Path of the model element on which the script is called
        /// </summary>
        /// <example>Domain.Job.Entities.Job.Events.EntityLoaded</example>
        public string ModelElementPath { get; set; }

        /// <summary>
        /// The script to debug
        /// </summary>
        public string Script { get; set; }

        /// <summary>
        /// The backing script file (used by the debugger host to execute)
        /// </summary>
        public string ScriptFilePath { get; set; }

        /// <summary>
        /// Creates a new <see cref="ExecutionInfo"/> from the specified script only
        /// </summary>
        /// <param name="script">The script to create the execution information from</param>
        /// <returns>The newly created <see cref="ExecutionInfo"/></returns>
        public static ExecutionInfo FromString(string script)
        {
            // Only Script is set. ModelElementPath and ScriptFilePath remain null until the caller
            // assigns them.
            return new ExecutionInfo
            {
                Script = script
            };
        }
    }
}
