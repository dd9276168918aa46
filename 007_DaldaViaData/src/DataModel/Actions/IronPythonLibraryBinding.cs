/*
 * Binding for shared script code rather than a single-function action. Verify accepts any source
 * without parsing it. Execute runs the whole script through a fresh DataContextScriptHost with the
 * execution context bound as actionContext.
 */
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    public class IronPythonLibraryBinding : SourceCodeBinding
    {
        public override ModelActionBinding Clone()
        {
            return new IronPythonLibraryBinding()
            {
                Name = Name,
                Description = Description,
                SourceCode = SourceCode
            };
        }

        /// <summary>
        /// Verifies the source code.
        /// </summary>
        /// <param name="sourceCode">The source code.</param>
        internal override void Verify(DaldaVia.Data.Scripting.ExecutionInfo sourceCode)
        {
            // No def or parameter check is made, so any source, including empty, counts as
            // verified.
            IsVerified = true;
        }

        /// <summary>
        /// Actually executes this Action in the context of the current action
        /// </summary>
        /// <param name="context"></param>
        protected internal override void Execute(ExecutionContext context)
        {
            var scriptHost = new DataContextScriptHost(null);
            var scope = scriptHost.CreateScope();
            scope.SetVariable("actionContext", context);

            // No function call text or output stream is passed, and the returned result is
            // discarded, so ScriptOutput on the context is not set here.
            scriptHost.GetScriptResult(context.DataContext, DaldaVia.Data.Scripting.ExecutionInfo.FromString(SourceCode), scope, null);
        }
    }
}
