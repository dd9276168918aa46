#region Usings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using IronPython.Hosting;
using IronPython.Runtime;
using IronPython.Runtime.Operations;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.Properties;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Scripting;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Hosting.Providers;
using Microsoft.Scripting.Runtime;
using Microsoft.Scripting.Utils;
using DateTime = System.DateTime;
using Guid = System.Guid;
using BitConverter = System.BitConverter;

#endregion

namespace DaldaVia.Data
{
	/// <summary>
	/// Executes dynamic scripts within a data context.
	/// </summary>
	public class DataContextScriptHost
	{
		private readonly ScriptEngine scriptEngine;
		private readonly ScriptSource preambleSource;

		private readonly DebugSettings debugSettings;

		/// <summary>
		/// Gets or sets the debug settings used when no settings are passed to the constructor.
		/// </summary>
		public static DebugSettings DefaultDebugSettings { get; set; }

		/// <summary>
		/// Runs once per AppDomain, so hosts built without settings share one DebugSettings
		/// instance; changing it affects later hosts only.
		/// </summary>
		static DataContextScriptHost()
		{
			DefaultDebugSettings = new DebugSettings();
		}

		/// <summary>
		/// Initializes the script host for data context scripts.
		/// </summary>
		/// <param name="settings">The settings that are used to configure the IronPython hosting</param>
		public DataContextScriptHost(DebugSettings settings = null)
		{
			// Prepare engine for this data context
			this.debugSettings = settings ?? DefaultDebugSettings;

			// The engine's Debug option is fixed here; toggling EnableDebugging later does not
			// change an existing host.
			var options = new Dictionary<string, object>
			{
				{"Debug", this.debugSettings.EnableDebugging}
			};

			this.scriptEngine = Python.CreateEngine(options);
			// This default sink throws away everything scripts print. ExecuteScript swaps it when
			// a stream is given, and restores this sink for runs without one.
			this.scriptEngine.Runtime.IO.SetOutput(new OutputToDebuggerStream(), Encoding.UTF8);

			// Import App assembly
			this.scriptEngine.Runtime.LoadAssembly(Assembly.GetExecutingAssembly());

			// Remove zip importer
			try
			{
				// Failures here are only logged, so a host is still built when the path_hooks list
				// cannot be reached.
				var pyc = HostingHelpers.GetLanguageContext(this.scriptEngine) as PythonContext;
				if (pyc != null)
				{
					// The list is cleared only when it holds exactly one hook; other counts are
					// left as they are.
					var pathHooks = pyc.SystemState.Get__dict__()["path_hooks"] as PythonList;
					if (pathHooks != null && pathHooks.Count == 1)
						pathHooks.Clear();
					else if (pathHooks.Count > 0)
						Logger.Write(LogLevel.Warning, "Unexpected number of IronPython path_hooks: {0}", pathHooks.Count);
				}
			}
			catch (Exception ex)
			{
				Logger.Write(LogLevel.Error, ex, "Could not handle zip-importer removal.");
			}

			// Preparse
			var preamble = new StringBuilder();

			// Imports

			// Core objects
			preamble.AppendLine("import clr");
			// The preamble is plain Python text that runs in every new scope, so it must stay
			// valid script on its own.
			preamble.AppendLine("clr.AddReference(\"DaldaVia.Data\")");
			preamble.AppendLine("clr.AddReference(\"mscorlib\")");

			// The following was needed, because System.DateTime was not know to the used IronPython version
			// It worked whith IronPython upgraded version. see http://ironpython.codeplex.com/WorkItem/273?ProjectName=ironpython
			// and http://www.codeplex.com/ironpython/release/ProjectReleases.aspx?ReleaseId=14624
			// In IronPython 2.7 the following lines fix the issue:
			this.scriptEngine.Runtime.LoadAssembly(typeof(DateTime).Assembly);
			// These loads let the clr imports in the preamble resolve the System and DaldaVia
			// types by name.
			this.scriptEngine.Runtime.LoadAssembly(typeof(Guid).Assembly);
			this.scriptEngine.Runtime.LoadAssembly(typeof(Sync.SyncContent).Assembly);
			this.scriptEngine.Runtime.LoadAssembly(typeof(BitConverter).Assembly);
			this.scriptEngine.Runtime.LoadAssembly(typeof(DataContextType).Assembly);
			this.scriptEngine.Runtime.LoadAssembly(typeof(DataContext).Assembly);
			this.scriptEngine.Runtime.LoadAssembly(typeof(DataModel.Actions.ModelAction).Assembly);

			// Namespaces
			preamble.AppendLine("from System import *");
			// These import the named types explicitly, so they stay bound even though the wildcard
			// import above also brings in the System namespace.
			preamble.AppendLine("from System import DateTime");
			preamble.AppendLine("from System import Guid");
			preamble.AppendLine("from System import BitConverter");

			// This explicit list is imported before the wildcard imports further down, which may
			// rebind the same names.
			preamble.AppendLine("from DaldaVia.Data.DataModel import ModelElement, ModelEntity, Relation, TextProperty, DateTimeProperty, NumericProperty, BooleanProperty, CalculatedProperty, ValidationRule, BinaryProperty, GuidProperty, PersistBehavior, ModelProperty, Ownership, EntityView, FileProperty");

			preamble.AppendLine("from DaldaVia.Data.Sync import SyncContent");

			// Required by custom TypeDescriptors in Clr.cs
			preamble.AppendLine("from DaldaVia.Data import DataContextType");
			preamble.AppendLine("from DaldaVia.Data import DataContext");
			preamble.AppendLine("from DaldaVia.Data.Database import DbClient");

			preamble.AppendLine("from DaldaVia.Data.Database import BlobStorageType");

			// Actions
			preamble.AppendLine("from DaldaVia.Data.DataModel.Actions import *");

			// Add triggers
			preamble.AppendLine("from DaldaVia.Data.DataModel.Triggers import *");

			// The wildcard imports run in this order, so a name exported by two namespaces ends up
			// bound to the later one.
			preamble.AppendLine("from DaldaVia.Data import *");
			preamble.AppendLine("from DaldaVia.Data.Database import *");
			preamble.AppendLine("from DaldaVia.Data.DataModel import *");
			preamble.AppendLine("from DaldaVia.Data.DataModel.View import *");
			preamble.AppendLine("from DaldaVia.Data.Security import *");
			preamble.AppendLine("from DaldaVia.Data.Localization import *");
			preamble.AppendLine("from DaldaVia.Data.AuditTrail import *");

			// daldaViaDebug is only defined when debugging is on. ExecuteScript prepends a call
			// to it under the same flag, so the two checks must stay in step.
			if (this.debugSettings.EnableDebugging)
			{
				preamble.AppendLine("def daldaViaDebug():");
				// With BreakOnStartup the script stops before its first line, either by launching
				// a debugger or by breaking into one that is already attached.
				if (this.debugSettings.BreakOnStartup)
				{
					preamble.AppendLine("\tfrom System.Diagnostics import Debugger");
					preamble.AppendLine("\tif not Debugger.IsAttached:");
					preamble.AppendLine("\t\tDebugger.Launch()");
					preamble.AppendLine("\telse:");
					preamble.AppendLine("\t\tDebugger.Break()");
				}
				else
				{
					preamble.AppendLine("\tpass");
				}
			}

			// The preamble is compiled once per host and executed again for each new scope.
			this.preambleSource = this.scriptEngine.CreateScriptSourceFromString(preamble.ToString());
		}

		/// <summary>
		/// Create a new <see cref="Microsoft.Scripting.Hosting.ScriptScope"/> which loads all commonly run preamble code into the module.
		/// </summary>
		/// <returns>The created ScriptScope</returns>
		public ScriptScope CreateScope()
		{
			// Each scope gets its own copy of the preamble bindings, so variables left by one
			// script do not leak into another scope.
			var scope = this.scriptEngine.CreateScope();
			this.preambleSource.Execute(scope);
			return scope;
		}

		/// <summary>
		/// Executes a script within the context of the given data context.
		/// </summary>
		/// <param name="dataContext">The data context to execute the script within.</param>
		/// <param name="script">The script to execute.</param>
		/// <param name="outputStream">The stream that shall be used to write out the script's output.</param>
		public void ExecuteScript(DataContext dataContext, ExecutionInfo script, Stream outputStream)
		{
			// Passing false means the caller must hold the admin role.
			this.ExecuteScript(dataContext, script, false, outputStream);
		}

		/// <summary>
		/// Executes a script and return the value of a python function defined within the script.
		/// Function may or may not have arguments.
		/// </summary>
		/// <typeparam name="T">Return type of python function defined within the script</typeparam>
		/// <param name="dataContext">The data context to execute the script within.</param>
		/// <param name="script">The script to execute.</param>
		/// <param name="functionName">Name of python function defined within the sript</param>
		/// <param name="parameters">parameters of python function</param>
		/// <param name="scope">ScriptScope</param>
		/// <param name="outputStream">The stream that shall be used to write out the script's output.</param>
		/// <returns>Return Value</returns>
		public T GetFunctionScriptResult<T>(DataContext dataContext, ExecutionInfo script, string functionName, object[] parameters, ScriptScope scope, Stream outputStream) where T : class
		{
			return this.GetFunctionScriptResult<T>(dataContext, script, functionName, parameters, scope, outputStream, false);
		}

		/// <summary>
		/// Executes a script and returns all EntityObject variables defined with the script.
		/// Variable name should startswith "result" and have a return value of EntityObject or IEnumerable{EntityObject}.
		/// Other variable is ignored. Names of variable that meet the above conditions will be Keys of ScriptResultVariable.
		/// </summary>
		/// <param name="dataContext">The data context to execute the script within.</param>
		/// <param name="script">The script to execute.</param>
		/// <param name="scope">ScriptScope</param>
		/// <param name="outputStream">The stream that shall be used to write out the script's output.</param>
		/// <returns>ScriptResult</returns>
		public ScriptResult GetScriptResult(DataContext dataContext, ExecutionInfo script, ScriptScope scope, Stream outputStream)
		{
			this.ExecuteScript(dataContext, script, false, scope, outputStream);

			// The prefix match is ordinal and case-sensitive. For example, "result" and
			// "resultItems" match, but "Result" does not.
			var variableNames = scope.GetVariableNames().Where(v => v.StartsWith("result", StringComparison.Ordinal));

			var result = new ScriptResult();

			foreach (var name in variableNames)
			{
				var variable = scope.GetVariable(name);

				var entityVariable = variable as EntityObject;
				var enumerableVariable = variable as IEnumerable<EntityObject>;

				// A single entity is wrapped in a one-item list, so callers always get a list.
				// Values of any other type are dropped.
				if (entityVariable != null)
				{
					result.Variables.Add(name, new List<EntityObject> { entityVariable });
				}
				else if (enumerableVariable != null)
				{
					result.Variables.Add(name, enumerableVariable.ToList());
				}

				//Remove
				scope.RemoveVariable(name);
			}

			return result;
		}

		/// <summary>
		/// Executes a script from a resources.
		/// </summary>
		/// <param name="dataContext">The data context to execute the script within.</param>
		/// <param name="assembly">Assembray which have resource</param>
		/// <param name="resourceName">Resource Name to execute</param>
		/// <param name="outputStream">The stream that shall be used to write out the script's output.</param>
		public void ExecuteScriptFromResource(DataContext dataContext, Assembly assembly, string resourceName, Stream outputStream)
		{
			// The role check runs before the resource is read, so an unauthorized caller gets no
			// content read.
			dataContext.CheckHasAdminRole();

			if (assembly.GetManifestResourceInfo(resourceName) != null)
			{
				var content = new StringBuilder();

				using (var stream = assembly.GetManifestResourceStream(resourceName))
				{
					using (var reader = new StreamReader(stream))
					{
						string line = reader.ReadToEnd();
						reader.Close();

						content.Append(line);
					}
				}

				// The non-empty ModelElementPath means that, with debugging on, this script is
				// written to a file named after "Resource" plus the resource name.
				var script = new ExecutionInfo
				{
					Script = content.ToString(),
					ModelElementPath = Path.Combine("Resource", resourceName)
				};

				this.ExecuteScript(dataContext, script, outputStream);
			}
			else
			{
				var message = string.Format(
					System.Globalization.CultureInfo.InvariantCulture,
					"The specified resource is not available: {0}",
					resourceName);

				Logger.Write(LogLevel.Error, message);

				// The resource name is passed as the parameter name of the exception.
				throw new ArgumentException(message, resourceName);
			}
		}

		/// <summary>
		/// Executes a script within the context of the given data context.
		/// </summary>
		/// <param name="dataContext">The data context to execute the script within.</param>
		/// <param name="script">The script to execute.</param>
		/// <param name="inModelActionContext">A value indicating whether this method is executed within the context of a model action which requires admin priviledeges or not.</param>
		/// <param name="outputStream">The stream that shall be used to write out the script's output.</param>
		public void ExecuteScript(DataContext dataContext, ExecutionInfo script, bool inModelActionContext, Stream outputStream)
		{
			var scope = this.CreateScope();
			this.ExecuteScript(dataContext, script, inModelActionContext, scope, outputStream);
		}

		/// <summary>
		/// Executes a script within the context of the given data context.
		/// </summary>
		/// <param name="dataContext">The data context to execute the script within.</param>
		/// <param name="script">The script to execute.</param>
		/// <param name="inModelActionContext">A value indicating whether this method is executed within the context of a model action which requires admin priviledeges or not.</param>
		/// <param name="scriptScope">ScriptScope object which is needed to execute the script</param>
		/// <param name="outputStream">The stream that shall be used to write out the script's output.</param>
		public void ExecuteScript(DataContext dataContext, ExecutionInfo script, bool inModelActionContext, ScriptScope scriptScope, Stream outputStream)
		{
			this.ExecuteScript(dataContext, script, null, inModelActionContext, scriptScope, outputStream);
		}

		/// <summary>
		/// Executes a script within the context of the given data context.
		/// </summary>
		/// <param name="dataContext">The data context to execute the script within.</param>
		/// <param name="script">The script to execute.</param>
		/// <param name="suffix">The code to add to the end of the actual script.</param>
		/// <param name="inModelActionContext">A value indicating whether this method is executed within the context of a model action which requires admin priviledeges or not.</param>
		/// <param name="scriptScope">The python module.</param>
		/// <param name="outputStream">The stream that shall be used to write out the script's output.</param>
		internal void ExecuteScript(DataContext dataContext, ExecutionInfo script, string suffix, bool inModelActionContext, ScriptScope scriptScope, Stream outputStream)
		{
			// Inline text takes precedence over the file. File text is stored back into the
			// caller's ExecutionInfo.
			if (script.Script == null && script.ScriptFilePath != null)
			{
				script.Script = File.ReadAllText(script.ScriptFilePath);
			}

			// The signature is checked on the script text before any suffix is added, so the
			// suffix is not covered by it. The check is skipped when unsigned scripts are allowed
			// or the model is in system mode.
			if (!dataContext.AllowUnsignedScripts && !dataContext.Model.IsSystemMode && !CertificateHelper.IsValidSignedPythonScriptMultipleCerts(script.Script, dataContext.Certificates))
			{
				throw new SecurityException(Resource.DataContextScriptHost_HashNotVerified);
			}

			// This rewrites script.Script in place on the caller's object.
			if (!string.IsNullOrEmpty(suffix))
			{
				var sb = new System.Text.StringBuilder();
				sb.AppendLine(script.Script);
				sb.AppendLine(suffix);
				script.Script = sb.ToString();
			}

			// Model actions skip the admin check; every other path requires the admin role.
			if (!inModelActionContext)
			{
				dataContext.CheckHasAdminRole();
			}

			// Scripts reach the data context through the global name "Context".
			scriptScope.SetVariable("Context", dataContext);

			// Without the byte order mark, the output stream does not start with encoding bytes
			// ahead of the script's text.
			UTF8Encoding noBomEncoding = new System.Text.UTF8Encoding(false);

			if (outputStream != null)
			{
				this.scriptEngine.Runtime.IO.SetOutput(outputStream, noBomEncoding);
			}
			else
			{
				this.scriptEngine.Runtime.IO.SetOutput(new OutputToDebuggerStream(), Encoding.UTF8);
			}

			//------------------------
			try
			{
				string scriptSource = script.Script;

				if (this.debugSettings.EnableDebugging)
				{
					// insert debugging preamble
					var sb = new StringBuilder();

					// The extra first line shifts every reported line number by one compared with
					// the original script.
					sb.Append("daldaViaDebug()\n");
					sb.Append(script.Script);

					scriptSource = sb.ToString();

					// This runs scriptSource, with the debug call and any suffix, under the
					// script file's path.
					if (!string.IsNullOrEmpty(script.ScriptFilePath))
					{
						// we've got a dedicated script file, execute the text under its path
						this.scriptEngine.CreateScriptSourceFromString(scriptSource, script.ScriptFilePath, SourceCodeKind.Statements).Execute(scriptScope);
					}
					else if (string.IsNullOrEmpty(script.ModelElementPath))
					{
						// we do not have an actual source path, that means we're probably
						// executing from a database model - just save it to the script base path
						// using the script sha1 as the filename...

						SHA1 sha1 = new SHA1Managed();

						// This is the SHA-1 as 40 lowercase hex characters, so identical source
						// always maps to the same file name.
						var hashStr = string.Join(
							string.Empty,
							sha1
								.ComputeHash(Encoding.UTF8.GetBytes(scriptSource))
								.Select(b => b.ToString("x2"))
								.ToArray());

						// The file is placed under the "div" subfolder of ModelScriptBasePath.
						var filePath = UpdateScriptFile(Path.Combine("div", hashStr + ".py"), scriptSource);

						this.scriptEngine.CreateScriptSourceFromFile(filePath, System.Text.Encoding.UTF8, SourceCodeKind.Statements).Execute(scriptScope);
					}
					else
					{
						// we've got something which could be considered as a source path, but
						// may not be, i.e. InstallScript / InstallScript generates this on
						// DataContext operations, however, serializing it to a file would cause
						// issues, as an ExtensionFile's ExecutionInfo->ModelElementPath consists of
						// `ExtensionAssemblyName/ResourceName`, which is a valid virtual name within
						// the model, however, in the Python import handling, this would try to load an
						// 'in-project' file, which does not exist.
						//
						// workaround for now, write script files to {ModelScriptBasePath}\div\{sha1(_MODEL_SCRIPT.PY)}.py on each DataContext.ModelRebuild()

						var filePath = UpdateScriptFile(script.ModelElementPath + ".py", scriptSource);

						// Running from a real file lets an attached debugger map breakpoints to
						// source lines.
						this.scriptEngine.CreateScriptSourceFromFile(filePath, System.Text.Encoding.UTF8, SourceCodeKind.Statements).Execute(scriptScope);
					}
				}
				else
				{
					// Without debugging, the text runs from memory, so no file is written.
					this.scriptEngine.CreateScriptSourceFromString(scriptSource, SourceCodeKind.Statements).Execute(scriptScope);
				}
			}
			catch (Data.DataModel.ValidationException)
			{
				// Validation errors pass through unchanged so callers can handle them by type.
				throw;
			}
			catch (SyntaxErrorException syntaxException)
			{
				var errorMessage = new StringBuilder(syntaxException.Message);

				var rawSpan = syntaxException.RawSpan;

				errorMessage.AppendLine();
				// Positions come from RawSpan as start line, start column, end line, end column.
				errorMessage.AppendFormat("position: {0}, {1} - {2}, {3}", syntaxException.RawSpan.Start.Line, syntaxException.RawSpan.Start.Column, syntaxException.RawSpan.End.Line, syntaxException.RawSpan.End.Column);

				try
				{
					if (syntaxException.SourceCode != null)
					{
						using (var sourceCode = new StringReader(syntaxException.SourceCode))
						{
							// Only the lines from the start line to the end line of the span are
							// echoed. For example, a span from line 3 to line 4 adds two lines.
							for (int i = 1; i <= rawSpan.End.Line; i++)
							{
								string line = sourceCode.ReadLine();

								if (i >= rawSpan.Start.Line)
								{
									errorMessage.AppendLine();
									errorMessage.AppendLine(line);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// A failure while echoing source is logged, so the syntax error is still
					// raised.
					Logger.Write(LogLevel.Error, ex, (string)null);
				}

				throw new Exception(errorMessage.ToString(), syntaxException);
			}
			catch (Exception ex)
			{
				var errorMessage = new StringBuilder(ex.Message);

				errorMessage.AppendLine();
				errorMessage.AppendLine("python stack trace:");
				// Each dynamic frame contributes its file, method and line, which points into the
				// debug file when one was written.
				foreach (var frame in PythonOps.GetDynamicStackFrames(ex))
					errorMessage.AppendFormat("file: {0} method: {1} : line {2}\n", frame.GetFileName(), frame.GetMethodName(), frame.GetFileLineNumber());
				errorMessage.AppendLine();
				
				throw new Exception(errorMessage.ToString(), ex);
			}
		}

		/// <summary>
		/// Passing true here skips the admin role check.
		/// </summary>
		internal T GetFunctionScriptResultWithoutAdminPermission<T>(DataContext dataContext, ExecutionInfo script, string functionName, object[] parameters, ScriptScope scope, Stream outputStream) where T : class
		{
			return this.GetFunctionScriptResult<T>(dataContext, script, functionName, parameters, scope, outputStream, true);
		}

		internal T GetFunctionScriptResultWithoutAdminPermission<T>(DataContext dataContext, ExecutionInfo script, string functionName, IEnumerable<QueryParameter> queryParameters, string condition,
			ScriptScope scope, Stream outputStream) where T : class
		{
			// The Python function receives these arguments in this order: context, query
			// parameters, condition.
			var parameters = new object[] { dataContext, queryParameters, condition };

			return this.GetFunctionScriptResult<T>(dataContext, script, functionName, parameters, scope, outputStream, true);
		}

		private string UpdateScriptFile(string localPath, string script)
		{
			// ModelScriptBasePath is combined with localPath, so localPath may contain subfolders.
			var filePath = Path.Combine(this.debugSettings.ModelScriptBasePath, localPath);
			var scriptFileExisted = File.Exists(filePath);

			var scriptChanged = false;

			if (scriptFileExisted)
			{
				// The comparison is exact and ordinal. A changed file is kept under a timestamp
				// suffix instead of being overwritten.
				scriptChanged = !File.ReadAllText(filePath, Encoding.UTF8).Equals(script);
				if (scriptChanged)
				{
					//Move the former file
					File.Move(filePath, string.Format("{0}.{1}", filePath, DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss")));
				}
			}
			else
			{
				// create the directory first
				var directoryName = Path.GetDirectoryName(filePath);

				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName);
				}
			}

			// An unchanged file is not rewritten, so debugger breakpoints and timestamps on it
			// survive.
			if (!scriptFileExisted || scriptChanged)
			{
				//Save the new file
				File.WriteAllText(filePath, script, Encoding.UTF8);
			}

			return filePath;
		}

		private T GetFunctionScriptResult<T>(DataContext dataContext, ExecutionInfo script, string functionName, object[] parameters, ScriptScope scope, Stream outputStream, bool doNotCheckAdminPermission) where T : class
		{
			// The first run defines the function in the scope so it can be looked up.
			this.ExecuteScript(dataContext, script, doNotCheckAdminPermission, scope, outputStream);

			object functionScript;
			if (!scope.TryGetVariable(functionName, out functionScript))
			{
				throw new System.InvalidOperationException($"Could not find fuction '{functionName}' in script.");
			}

			PythonFunction function = functionScript as PythonFunction;
			if (function == null)
			{
				throw new System.InvalidOperationException($"Could not cast '{functionName}' to PythonFunction.");
			}
			// execute the script once again, this time also executing the 
			// module code at the end of the script.
			// this is needed, because some debugging IDEs (as Pydev and WingIDE) will
			// rely on setting the file to be debugged by **executing the script
			// file** - trying to execute a compiled delegate function will fail,
			// as neither Pydev nor WingIDE support self-compiled source code
			// (and thus, not having a base reference to a source-file)...
			this.ExecuteScript(dataContext, script, doNotCheckAdminPermission, scope, outputStream);

			// Only positional parameters are counted. A function that needs more arguments than
			// are supplied is rejected.
			if (function.__code__.co_argcount > parameters.Length)
			{
				throw new System.InvalidOperationException($"Function '{functionName}' takes unsupported number of arguments: {function.__code__.co_argcount}, expected {parameters.Length}.");
			}

			Logger.Write(LogLevel.Debug, "Invoking function '{0}' with {1} arguments of {2}.", functionName, function.__code__.co_argcount, parameters.Length);

			// call the function with a supported number of arguments - if defined functions
			// expects less arguments it'll take them; use a Take()/ToArray() to accomodate
			if (function.__code__.co_argcount < parameters.Length)
			{
				parameters = parameters.Take(function.__code__.co_argcount).ToArray();
			}

			// invoke the actual function
			var functionResult = scope.Engine.Operations.Invoke(function, parameters);

			return functionResult;
		}

		/// <summary>
		/// Stream that discards the script output written to it.
		/// </summary>
		private class OutputToDebuggerStream : MemoryStream
		{
			/// <summary>
			/// The bytes are decoded but never kept, so the memory stream stays empty.
			/// </summary>
			public override void Write(byte[] buffer, int offset, int count)
			{
				Encoding.UTF8.GetString(buffer, offset, count);
			}
		}
	}
}
