using System;
using System.Collections.Generic;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.Data
{
    /// <summary>
    /// Execute Action helper class.
    /// </summary>
    public class ActionResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionResult"/> class.
        /// </summary>
        /// <param name="output">The output.</param>
        /// <param name="modifiedInputSet">The modified input set.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="result">The result.</param>
        public ActionResult(string output, IEnumerable<EntityObject> modifiedInputSet, Exception exception = null, IActionResult result = null)
        {
            // All four values are stored as given; a null modifiedInputSet is not rejected.
            this.Output = output;
            this.ModifiedInputSet = modifiedInputSet;
            this.Exception = exception;
            this.Result = result;
        }
        /// <summary>
        /// Gets the output.
        /// </summary>
        /// <value>
        /// The output.
        /// </value>
        public string Output { get; private set; }
        /// <summary>
        /// Gets the modified input set.
        /// </summary>
        /// <value>
        /// The modified input set.
        /// </value>
        public IEnumerable<EntityObject> ModifiedInputSet { get; private set; }
        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception { get; private set; }
        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public IActionResult Result { get; private set; }
        /// <summary>
        /// Successes this instance.
        /// </summary>
        /// <returns></returns>
        public bool Succeeded()
        {
            // A validation failure still counts as success, but a ScriptingException does not,
            // even when it is also a ValidationException. Null means no error at all.
            return Exception == null || (Exception is ValidationException && !(Exception is ScriptingException));
        }
    }
}
