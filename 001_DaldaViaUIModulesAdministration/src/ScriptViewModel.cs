/*
 * Editor for scripts that run against the current data context connection, with output shown in a
 * console stream and named result variables in a collection. Running uses the editor text when
 * there are unsaved edits or a selection is run. Otherwise it uses the saved file path, which is
 * also where a debugger may be launched on startup. Execution is either synchronous on the UI
 * dispatcher or a background task whose continuations report results, errors and completion on the
 * calling synchronization context. Scripts are saved as Python files through a save dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Microsoft.Scripting;
using System.IO;

using DaldaVia.Data;
using DaldaVia.Data.Scripting;

using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using System.Collections.ObjectModel;
using DaldaVia.Windows.Controls;
using System.ComponentModel.Composition;
using ICSharpCode.AvalonEdit.Document;

namespace DaldaVia.UI.Modules.Administration
{
	[Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class ScriptViewModel : SaveableScriptViewModel
	{
        private bool runOnUIThread;
        private bool executingScript;

        /// <summary>
        /// Receives both the script's own output and any error text written by ExecuteScript.
        /// </summary>
        private ConsoleOutputStream scriptOutput = new ConsoleOutputStream();
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptViewModel"/> class.
        /// </summary>
        public ScriptViewModel() 
        {
            // Each entry pairs a script variable name with the entities it held after the run.
            ScriptResults = new ObservableCollection<KeyValuePair<string,IEnumerable<EntityObject>>>();

            Title = Properties.Resources.Script_Title;

            // Clearing is enabled only while the output stream reports itself dirty.
            ClearOutputCommandBinding = new CommandBinding(DaldaViaCommands.ClearOutput, (o, e) => Clear(), (o, e) => e.CanExecute = CanClearOutput);
        }

        public CommandBinding ExecuteCommandBinding { get; internal set; }

        public CommandBinding ClearOutputCommandBinding { get; private set; }

        public ObservableCollection<KeyValuePair<string, IEnumerable<EntityObject>>> ScriptResults { get; private set; }
        
        public bool RunOnUIThread { get { return runOnUIThread; } set { runOnUIThread = value; OnPropertyChanged("RunOnUIThread"); } }

        public bool ExecutingScript { get { return executingScript; } set { executingScript = value; OnPropertyChanged("ExecutingScript"); } }

        public ConsoleOutputStream ScriptOutput { get { return scriptOutput; } set { scriptOutput = value; OnPropertyChanged("ScriptOutput"); } }

        public virtual bool CanClearOutput { get { return scriptOutput.Dirty; } }

        public bool CanExecuteScript()
        {
            return !string.IsNullOrEmpty(ScriptDocument.Text);
        }

        public void ExecuteScript()
        {
            // Runs the whole document, not a selection.
            ExecuteScript(ScriptDocument.Text, false);
        }

        /// <summary>
        /// Executes the script.
        /// </summary>
        public void ExecuteScript(string script, bool isSelection)
        {
            // Output and results from the previous run are cleared before the text is checked, so
            // an empty script still leaves both empty.
            ScriptOutput.Clear();
            ScriptResults.Clear();
                        
            if (!string.IsNullOrEmpty(script))
            {
                if (RunOnUIThread)
                    Dispatcher.Invoke(new Action(() => 
                    {
                        try
                        {
                            ExecutionInfo executionInfo = null;
                            // Unsaved edits or a selection must run from the given text; for
                            // example, a saved, unedited file runs from FileName instead.
                            if (HasChanges || isSelection)
                                executionInfo = new ExecutionInfo { Script = script };
                            else
                            {                                
                                executionInfo = new ExecutionInfo { ScriptFilePath = FileName };
                                if (DataContextScriptHost.DefaultDebugSettings.BreakOnStartup && !Debugger.IsAttached)
                                {
                                    // Launching the debugger applies only to file-based runs and
                                    // only when none is attached yet.
                                    Debugger.Launch();
                                }
                            }
                            var scriptResult = DataContextConnection.FullDataContext.GetScriptResult(executionInfo, ScriptOutput);
                            scriptResult.Variables.ToList().ForEach(l => ScriptResults.Add(new KeyValuePair<string, IEnumerable<EntityObject>>(l.Key, l.Value)));
                        }
                        catch (SyntaxErrorException ex)
                        {
                            var writer = new StreamWriter(ScriptOutput);

                            // Syntax errors are written as "message at line L, column C" rather
                            // than as a full stack trace.
                            writer.Write(string.Format("{0} at line {1}, column {2}", ex.Message, ex.Line, ex.Column));
                            writer.Flush();
                        }
                        catch (Exception ex)
                        {
                            var writer = new StreamWriter(ScriptOutput);

                            writer.WriteLine(ex.ToString());
                            writer.Flush();
                        }
                    }));
                else
                {
                    // Set before the task starts and cleared by the last continuation, whatever
                    // the task's outcome.
                    ExecutingScript = true;
                    var cancellationToken = new CancellationToken();
                    ExecutionInfo executionInfo = null;
                    if (HasChanges || isSelection)
                        executionInfo = new ExecutionInfo { Script = script };
                    else
                    {
                        executionInfo = new ExecutionInfo { ScriptFilePath = FileName };
                        if (DataContextScriptHost.DefaultDebugSettings.BreakOnStartup && !Debugger.IsAttached)
                        {
                            Debugger.Launch();
                        }  
                    }
                    // The script runs on a task scheduler thread, so results and errors are
                    // handled in the continuations below.
                    var task = Task<ScriptResult>.Factory.StartNew(() => DataContextConnection.FullDataContext.GetScriptResult(executionInfo, ScriptOutput));
                    
                    task.ContinueWith((Task<ScriptResult> t) => { 
                        // Runs only on success and on the synchronization context of the caller,
                        // so the observable collection is filled there.
                        t.Result.Variables.ToList().ForEach(l => ScriptResults.Add(new KeyValuePair<string, IEnumerable<EntityObject>>(l.Key, l.Value))); }, 
                        cancellationToken, 
                        TaskContinuationOptions.OnlyOnRanToCompletion, 
                        TaskScheduler.FromCurrentSynchronizationContext());
                    task.ContinueWith((Task<ScriptResult> t) => {
                        if (t.Exception != null)
                        {
                            // The syntax-error text gathered here is written when present; otherwise
                            // the full exception goes to the output.
                            var syntaxErrors = t.Exception.InnerExceptions.OfType<SyntaxErrorException>();
                            var sb = new StringBuilder();
                            foreach (var exception in syntaxErrors)
                                sb.Append(string.Format("{0} at line {1}, column {2}", exception.Message, exception.Line, exception.Column));
                            var writer = new StreamWriter(ScriptOutput);

                            // With several syntax errors their texts are joined without a
                            // separator; with none the whole aggregate exception is written.
                            writer.WriteLine(sb.Length > 0 ? sb.ToString() : t.Exception.ToString());
                            writer.Flush();
                        }
                    }, cancellationToken, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                    // Has no continuation condition, so it runs after success, fault or
                    // cancellation alike.
                    task.ContinueWith((t) => ExecutingScript = false, TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            else
                ScriptOutput.Clear();
        }

        public override void SaveAs()
        {
            var dialog = new SaveFileDialog()
                             {
                                 AddExtension = true,
                                 DefaultExt = ".py",
                                 Filter = Properties.Resources.Script_SavePythonFilter,
                                 Title = Properties.Resources.Script_SavePythonTitle,
                             };
            dialog.FileOk += (sender, e) =>
                                 {
                                 };
            // ShowDialog returns a nullable bool; only an explicit true means the user confirmed a
            // file name.
            var result = dialog.ShowDialog();
            var fileName = dialog.FileName;
            if (result.HasValue && result.Value)
                Save(fileName);
        }

        protected virtual void Clear()
        {
            // Only the output is cleared; ScriptResults keeps the last run's variables.
            ScriptOutput.Clear();
        }
    }
}
