/*
 * Parses administrator-written Python to confirm it defines exactly one top-level function with a
 * single expected parameter, then runs that function through a DataContextScriptHost and returns
 * whatever the host writes to a memory stream as text. VerifySourceCode supplies the function
 * name, and both ExecuteScript and Execute turn it into a call expression such as
 * "f(actionContext)" that runs against a scope where the argument is bound under the same name.
 * Leading "# key value" comment lines are read as directives. The directive AsyncCompatibility set
 * to WrapTask runs the call on a separate task while the caller blocks until it finishes. Execute
 * verifies only once, caching the call text in ActionCall and setting IsVerified.
 */
using System.IO;
using System.Runtime.Serialization;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Hosting.Providers;
using Microsoft.Scripting.Runtime;
using Newtonsoft.Json;
using IronPython.Compiler.Ast;
using IronPython.Runtime;
using IronPython.Compiler;
using IronPython;
using Microsoft.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DaldaVia.Data.Scripting;
using System.Globalization;
using DaldaVia.Common;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class IronPythonBinding : SourceCodeBinding
    {
        public static string VerifySourceCode(ExecutionInfo script, string parameterName)
        {
            // Builds a standalone runtime with only the py language registered, used here only to
            // get an engine for parsing; the script is not run.
            var setup = new ScriptRuntimeSetup();
            var languageSetup = new LanguageSetup("py");
            languageSetup.Names.Add("py");
            languageSetup.DisplayName = "IronPython";
            languageSetup.TypeName = typeof(PythonContext).AssemblyQualifiedName;
            setup.LanguageSetups.Add(languageSetup);

            var runtime = new ScriptRuntime(setup);
            ScriptScope scope = runtime.CreateScope();

            var engine = runtime.GetEngine("py");

            // ErrorSink.Null discards parse errors instead of reporting them.
            CompilerContext ctx = new CompilerContext(HostingHelpers.GetSourceUnit(engine.CreateScriptSourceFromString(script.Script, SourceCodeKind.Statements)), new PythonCompilerOptions(), ErrorSink.Null);
            PythonOptions po = new PythonOptions();

            Parser p = Parser.CreateParser(ctx, po);
            SuiteStatement body = p.ParseFile(false).Body as SuiteStatement;

            // Only top-level statements are counted, so functions nested in classes or other defs
            // do not count, while a helper def next to the main one makes the count 2 and fails.
            var defs = body.Statements.OfType<FunctionDefinition>();
            if (defs.Count() != 1)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Source code must contain exactly one def"));
            }

            FunctionDefinition func = defs.ElementAt(0);
            IList<Parameter> para = func.Parameters;
            // Example: "def run(actionContext):" passes for parameterName "actionContext", but
            // "def run(ctx):" and "def run(actionContext, x):" both throw.
            if (para.Count() != 1 || para.ElementAt(0).Name.ToString() != parameterName)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The signature of a def must exectly provide one parameter with name '" + parameterName + "'"));
            }
            return func.Name.ToString();
        }

        public static string ExecuteScript(DataContext dataContext, ExecutionInfo sourceCode, string parameterName, object parameter)
        {
            // A fresh host and scope are created on every call, so no variables carry over between
            // executions.
            var scriptHost = new DataContextScriptHost(null);
            var scope = scriptHost.CreateScope();
            string result = string.Empty;

            // The argument must be bound under parameterName because the call text built below
            // refers to it by that name.
            scope.SetVariable(parameterName, parameter);

            // Verification runs on every call and throws before anything executes if the script
            // has the wrong shape.
            string function = VerifySourceCode(sourceCode, parameterName);
            var directives = GetDirectives(sourceCode.Script);
            string value;
            // A script starting with the line "# AsyncCompatibility WrapTask" takes this branch.
            if (directives != null && directives.TryGetValue("AsyncCompatibility", out value) && value == "WrapTask")
            {
                Task.Factory.StartNewWithCulture(() => InvokeScriptHost()).GetAwaiter().GetResult();
            }
            else
            {
                InvokeScriptHost();
            }

            // The local function writes into the captured result variable, so the returned text is
            // whatever the last invocation read.
            void InvokeScriptHost()
            {
                using MemoryStream resultStream = new();
                scriptHost.ExecuteScript(dataContext, sourceCode, $"{function}({parameterName})", true, scope, resultStream);
                // Rewinds so reading starts at the first byte the host wrote; otherwise ReadToEnd
                // would start from wherever writing left the position.
                resultStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new(resultStream);
                result = reader.ReadToEnd();
            }

            return result;
        }

        public Dictionary<string, string> GetDirectives()
        {
            return GetDirectives(SourceCode);
        }

        /// <summary>
        /// Scans only the leading run of lines that begin with "# " and stops at the first line
        /// that does not. Each line is split at its first space, so "# AsyncCompatibility WrapTask"
        /// gives key "AsyncCompatibility" and value "WrapTask". A line with no space after the
        /// prefix is skipped, and if a key repeats, the first value is kept. Null or empty source
        /// gives an empty dictionary, never null.
        /// </summary>
        static Dictionary<string, string> GetDirectives(string sourceCode)
        {
            Dictionary<string, string> directives = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(sourceCode))
            {
                using (var codereader = new StringReader(sourceCode))
                {
                    string line = codereader.ReadLine();
                    while (line != null && line.StartsWith("# "))
                    {
                        line = line.Substring(2);
                        if (line.Contains(" "))
                        {
                            string key = line.Substring(0, line.IndexOf(' '));
                            string value = line.Substring(line.IndexOf(' ') + 1);
                            if (!directives.ContainsKey(key))
                            {
                                directives.Add(key, value);
                            }
                        }
                        line = codereader.ReadLine();
                    }
                }
            }

            return directives;
        }

        /// <summary>
        /// IsVerified and ActionCall are not copied, so the clone verifies again on its first
        /// Execute.
        /// </summary>
        public override ModelActionBinding Clone()
        {
            return new IronPythonBinding()
            {
                Name = Name,
                Description = Description,
                SourceCode = SourceCode,
                ModelElementPath = ModelElementPath
            };
        }

        /// <summary>
        /// Verifies the source code.
        /// </summary>
        /// <param name="sourceCode">The source code.</param>
        internal override void Verify(ExecutionInfo sourceCode)
        {
            // Actions always take a parameter named actionContext, matching the scope variable
            // that Execute binds.
            string function = VerifySourceCode(sourceCode, "actionContext");
            IsVerified = true;
            // Cached call text that Execute passes to the host.
            ActionCall = $"{function}(actionContext)";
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

            var executionInfo = new ExecutionInfo()
            {
                Script = SourceCode,
                ModelElementPath = ModelElementPath
            };

            // Verification runs only while IsVerified is false, so later calls reuse the stored
            // ActionCall.
            if (!IsVerified)
            {
                Verify(executionInfo);
            }

            // Directives come from this binding's SourceCode property, the same text placed in
            // executionInfo.
            var directives = this.GetDirectives();
            string value;
            if (directives != null && directives.TryGetValue("AsyncCompatibility", out value) && value == "WrapTask")
            {
                Task.Factory.StartNewWithCulture(() => InvokeScriptHost()).GetAwaiter().GetResult();
            }
            else
            {
                InvokeScriptHost();
            }

            void InvokeScriptHost()
            {
                using MemoryStream resultStream = new();
                scriptHost.ExecuteScript(context.DataContext, executionInfo, ActionCall, true, scope, resultStream);
                resultStream.Seek(0, SeekOrigin.Begin);
                StreamReader reader = new(resultStream);
                // Script output is handed back through the context rather than returned.
                context.ScriptOutput = reader.ReadToEnd();
            }
        }
    }
}
