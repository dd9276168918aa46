/*
 * Runs an IronPython script as a whole rather than calling one function in it. Verify only marks
 * the binding verified without reading the source. Execute binds the ExecutionContext as
 * "actionContext" in a fresh host scope and evaluates the entire source, ignoring the result.
 */
using System.Runtime.Serialization;
using Microsoft.Scripting.Hosting;
using DaldaVia.Data.Scripting;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    public class IronPythonLibraryBinding : SourceCodeBinding
    {
        public override ModelActionBinding Clone()
        {
            // Unlike IronPythonBinding.Clone, ModelElementPath is not copied.
            return new IronPythonLibraryBinding()
            {
                Name = this.Name,
                Description = this.Description,
                SourceCode = this.SourceCode
            };
        }

        internal override void Verify(ExecutionInfo sourceCode)
        {
            this.IsVerified = true;
        }

        protected internal override void Execute(ExecutionContext context)
        {
            // Create the host
            DataContextScriptHost host = new DataContextScriptHost();
            ScriptScope scope = host.CreateScope();

            // Make actionContext available
            scope.SetVariable("actionContext", context);

            host.GetScriptResult(context.DataContext, ExecutionInfo.FromString(this.SourceCode), scope);
        }
    }
}
