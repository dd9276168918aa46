namespace DaldaVia.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// Holds the result of a populate or a command.
    /// </summary>
    public class ScriptResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptResult"/> class.
        /// </summary>
        public ScriptResult()
        {
            // The dictionary starts empty, so callers can add variables without a null check.
            this.Variables = new Dictionary<string, IEnumerable<EntityObject>>();
        }

        /// <summary>
        /// Gets the variables with their contents.
        /// </summary>
        public IDictionary<string, IEnumerable<EntityObject>> Variables { get; internal set; }
    }
}
