/*
 * Runs IronPython action scripts that consist of one top-level function taking one named argument.
 * VerifySourceCode parses the script with its own runtime and returns the function name. Verify
 * caches a call expression built from that name. Execute verifies on demand, then runs the source
 * plus that call through a DataContextScriptHost, with the ExecutionContext bound as
 * "actionContext". Whatever the host writes to the stream becomes the output. GetDirectives reads
 * key/value settings from the script's leading comment lines.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using IronPython.Compiler;
using IronPython.Compiler.Ast;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using Newtonsoft.Json;
using Microsoft.Scripting.Hosting.Providers;
using DaldaVia.Data.Scripting;
using IronPython;
using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;

namespace DaldaVia.Data.DataModel.Actions
{
	[DataContract, JsonObject(MemberSerialization.OptIn)]
	public class IronPythonBinding : SourceCodeBinding
	{
		public static string VerifySourceCode(ExecutionInfo script, string parameterName)
		{

			// A separate runtime is built here only to get a Python engine for parsing, and no
			// script code is run.
			ScriptRuntimeSetup s = new ScriptRuntimeSetup();
			LanguageSetup pythonSetup = new LanguageSetup("py") { DisplayName = "IronPython", TypeName = typeof(PythonContext).AssemblyQualifiedName };
            pythonSetup.Names.Add("py");
            s.LanguageSetups.Add(pythonSetup);
            ScriptRuntime r = new ScriptRuntime(s);
            ScriptScope scope = r.CreateScope();
            ScriptEngine engine = r.GetEngine("py");

			ScriptSource source = engine.CreateScriptSourceFromString(script.Script, Microsoft.Scripting.SourceCodeKind.File);
			SourceUnit sourceUnit = HostingHelpers.GetSourceUnit(source);
			// Parse errors go to ErrorSink.Null, so none are collected, and the checks below work
			// on the tree the parser returns.
			CompilerContext context = new CompilerContext(sourceUnit, new PythonCompilerOptions(), Microsoft.Scripting.ErrorSink.Null);
			Parser parser = Parser.CreateParser(context, new PythonOptions());
			SuiteStatement code = parser.ParseFile(false).Body as SuiteStatement;
			// Only top-level defs count, so a script with a helper def next to the action def
			// fails the one-def check.
			IEnumerable<FunctionDefinition> defs = code.Statements.OfType<FunctionDefinition>();
			if (defs.Count() != 1)
			{
				throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture, "Source code must contain exactly one def"));
			}
			FunctionDefinition def = defs.ElementAt(0);
			IList<Parameter> p = def.Parameters;
			// With parameterName "actionContext", "def run(actionContext):" passes and returns
			// "run", while "def run(ctx):" or "def run(actionContext, x):" throws.
			if (p.Count() != 1 || p.ElementAt(0).Name.ToString() != parameterName)
			{
				throw new InvalidOperationException(String.Format(CultureInfo.InvariantCulture,
					"The signature of a def must exectly provide one parameter with name '" + parameterName + "'"));
			}

			return def.Name.ToString();
		}

		public static string ExecuteScript(DataContext dataContext, ExecutionInfo sourceCode, string parameterName, object parameter)
		{
			DataContextScriptHost host = new DataContextScriptHost();
			ScriptScope scope = host.CreateScope();
			String result = String.Empty;
			// The argument is bound before verification, but if verification throws nothing runs,
			// and the call becomes e.g. "run(item)".
			scope.SetVariable(parameterName, parameter);
			String functionName = VerifySourceCode(sourceCode, parameterName);
			using (MemoryStream stream = new MemoryStream())
			{
				host.ExecuteScript(dataContext, sourceCode, String.Format("{0}({1})", functionName, parameterName), true, scope, stream);
				// Writing leaves the position at the end, so without this rewind ReadToEnd would
				// return an empty string.
				stream.Seek(0, SeekOrigin.Begin);
				result = new StreamReader(stream).ReadToEnd();
			}
			return result;
		}

		/// <summary>
		/// Only the leading block of lines starting with "# " is read, stopping at the first other
		/// line. "# IncludeClause .Include(*)" gives the key "IncludeClause" and the value
		/// ".Include(*)". Lines with no space after the key are skipped, and for a duplicate key
		/// the first occurrence wins.
		/// </summary>
		public Dictionary<String, String> GetDirectives()
		{
			Dictionary<String, String> directives = new Dictionary<String,String>();
			if (!String.IsNullOrEmpty(this.SourceCode))
			{
				using (StringReader reader = new StringReader(this.SourceCode))
				{
					String line;
					while ((line = reader.ReadLine()) != null && line.StartsWith("# "))
					{
						line = line.Substring(2);

						if (line.Contains(' '))
						{
							String key = line.Substring(0, line.IndexOf(' '));
							String value = line.Substring(line.IndexOf(' ') + 1);
							if (!directives.ContainsKey(key))
							{
								directives.Add(key, value);
							}
						}
					}
				}
			}
			return directives;
		}

		public override ModelActionBinding Clone()
		{
			return new IronPythonBinding()
			{
				Name = this.Name,
				Description = this.Description,
				SourceCode = this.SourceCode,
                ModelElementPath = this.ModelElementPath
			};
		}

        internal override void Verify(ExecutionInfo sourceCode)
        {
            // ActionCall, e.g. "run(actionContext)", is what Execute later appends to the source,
            // so Execute depends on this having run.
            String name = VerifySourceCode(sourceCode, "actionContext");
            this.IsVerified = true;
            this.ActionCall = String.Format("{0}({1})", name, "actionContext");
        }

        protected internal override void Execute(ExecutionContext context)
        {
			// Create the host
			DataContextScriptHost host = new DataContextScriptHost();
			ScriptScope scope = host.CreateScope();

			// Make actionContext available
			scope.SetVariable("actionContext", context);
            ExecutionInfo info = new ExecutionInfo { Script = this.SourceCode, ModelElementPath = this.ModelElementPath };

			// Verification runs lazily, so a script that fails it throws here before the host
			// executes anything.
			if (!this.IsVerified)
			{
				this.Verify(info);
			}

			using (MemoryStream stream = new MemoryStream())
			{
				host.ExecuteScript(context.DataContext, info, this.ActionCall, true, scope, stream);

				stream.Seek(0, SeekOrigin.Begin);
				StreamReader reader = new StreamReader(stream);
				
				context.ScriptOutput = reader.ReadToEnd();
			}
		}
	}
}
