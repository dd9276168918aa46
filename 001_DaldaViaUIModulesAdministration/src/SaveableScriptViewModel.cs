/*
 * Base for script editors backed by a text document and an optional file on disk. A new instance
 * starts with an empty document marked as changed. Open and Save keep FileName, the window title
 * and a file system watcher in step. The watcher reloads the document when the file changes
 * outside the editor, but only while there are no unsaved edits. Subclasses supply SaveAs, which
 * picks a file name and then calls the protected Save(string).
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Commands;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public abstract class SaveableScriptViewModel : DocumentViewModel
    {
        /// <summary>
        /// Setting it through the property also hooks TextChanged, so every edit marks the view
        /// model as changed.
        /// </summary>
        private TextDocument scriptDocument;
        private string fileName;
        private string selectedScript = string.Empty;
        /// <summary>
        /// Guards creation, retargeting and disposal of the watcher.
        /// </summary>
        private object watcherLock = new object();
        private string watchedFileName;
        /// <summary>
        /// Created once and then retargeted on each file name change; disposed when the name is
        /// cleared or the view closes.
        /// </summary>
        private FileSystemWatcher fileSystemWatcher;
        private ICommand changeConnectionCommand;

        public SaveableScriptViewModel()
        {
            // Without a file name the Save command falls back to SaveAs; it is enabled only while
            // the document has text.
            SaveCommandBinding = new CommandBinding(ApplicationCommands.Save,
                                            (o, e) =>
                                            {
                                                if (fileName != null)
                                                    Save(fileName);
                                                else
                                                    SaveAs();
                                            },
                                            (o, e) => { e.CanExecute = (ScriptDocument != null && !string.IsNullOrEmpty(ScriptDocument.Text)); });
            SaveAsCommandBinding = new CommandBinding(ApplicationCommands.SaveAs,
                                                      (o, e) => SaveAs(),
                                                      (o, e) => { e.CanExecute = true; });
            // The connection command is disabled for the connection already in use, so choosing it
            // again is a no-op.
            ChangeConnectionCommand = new DelegateCommand<DataContextConnection>((DataContextConnection connection) =>
                                                                                 {
                                                                                     return DataContextConnection != connection;
                                                                                 },
                                                                                 (DataContextConnection connection) =>
                                                                                 {
                                                                                     DataContextConnection = connection;
                                                                                 });
            // Goes through the setter, so a new script starts with HasChanges true.
            ScriptDocument = new TextDocument();
        }

        public CommandBinding SaveCommandBinding { get; private set; }

        public CommandBinding SaveAsCommandBinding { get; private set; }

        public TextDocument ScriptDocument
        {
            get { return scriptDocument; }

            set
            {
                scriptDocument = value;
                // Each assigned document gets its own handler, so edits in whichever document is
                // current set HasChanges.
                scriptDocument.TextChanged += (o, e) => { HasChanges = true; };

                HasChanges = true;
                OnPropertyChanged("ScriptDocument");
            }
        }

        public string SelectedScript
        {
            get { return selectedScript; }

            set { selectedScript = value; OnPropertyChanged("SelectedScript"); }
        }

        public string FileName
        {
            get { return fileName; }
            protected set
            {
                // The watcher is updated before Title, so the watched file and the window title
                // always show the same path.
                fileName = value;
                UpdateFileWatcher();
                Title = fileName;
                OnPropertyChanged("FileName");
            }
        }

        public ICommand ChangeConnectionCommand
        {
            get { return changeConnectionCommand; }
            private set
            {
                changeConnectionCommand = value;
                OnPropertyChanged("ChangeConnectionCommand");
            }
        }

        /// <summary>
        /// Sets the connection the script will run against.
        /// </summary>
        public void Prepare(DataContextConnection dcc)
        {
            DataContextConnection = dcc;
        }

        public void OpenFile(string fileName)
        {
            try
            {
                // Assigning the document sets HasChanges true, so the reset to false below must
                // come after it and after FileName.
                ScriptDocument = new TextDocument(File.ReadAllText(fileName));
                FileName = fileName;

                HasChanges = false;
            }
            catch (Exception ex)
            {
                // A read failure leaves the current document and file name unchanged and shows the
                // exception text.
                ErrorDialog.ShowMessage(string.Format(Properties.Resources.SaveableScript_ScriptCouldNotBeOpened, ex), null);
            }
        }

        public override void OnClosed()
        {
            // Passing true drops the watcher before closing, so no reload can run against a closed
            // view.
            UpdateFileWatcher(true);
            base.OnClosed();
        }

        public override void Save()
        {
            // A null or empty FileName means the script was never saved or opened, so a file name
            // is asked for first.
            if (string.IsNullOrEmpty(FileName))
                SaveAs();
            else
                Save(FileName);
        }

        protected void Save(string fileName)
        {
            try
            {
                // The text is written to a temporary file first, so a failed write leaves the existing file intact.
                string tempFileName = fileName + ".tmp";
                File.WriteAllText(tempFileName, ScriptDocument.Text);
                // File.Replace needs an existing target, so a new file is moved into place
                // instead; for example "a.py" is written as "a.py.tmp" and then renamed.
                if (File.Exists(fileName))
                    File.Replace(tempFileName, fileName, null);
                else
                    File.Move(tempFileName, fileName);
                // Setting FileName here retargets the watcher and title when saving under a new
                // name.
                FileName = fileName;

                HasChanges = false;
            }
            catch (Exception ex)
            {
                ErrorDialog.ShowMessage(string.Format(Properties.Resources.SaveableScript_ScriptCouldNotBeSaved, ex), null);
            }
        }

        private void UpdateFileWatcher(bool remove = false)
        {
            lock (watcherLock)
            {
                string toWatch = this.FileName;

                // The watcher is touched only on removal or when the file name differs from the
                // watched one.
                if (remove || toWatch != watchedFileName)
                {
                    if (remove || string.IsNullOrEmpty(toWatch))
                    {
                        if (fileSystemWatcher != null)
                        {
                            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Trace, "Removing file system watcher. ({0})", toWatch);

                            // Events are switched off and the handler detached before disposal, so
                            // no late event reaches this view model.
                            fileSystemWatcher.EnableRaisingEvents = false;
                            fileSystemWatcher.Changed -= FileSystemWatcher_Changed;
                            fileSystemWatcher.Dispose();
                            fileSystemWatcher = null;
                        }
                    }
                    else
                    {
                        string dir = System.IO.Path.GetDirectoryName(toWatch);
                        string file = System.IO.Path.GetFileName(toWatch);
                        DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Trace, "Setting up file system watcher. ({0})", toWatch);
                        if (fileSystemWatcher == null)
                        {
                            fileSystemWatcher = new System.IO.FileSystemWatcher();
                            fileSystemWatcher.Changed += FileSystemWatcher_Changed;
                        }
                        else
                        {
                            // An existing watcher is paused while Path and Filter change, then
                            // enabled again below.
                            fileSystemWatcher.EnableRaisingEvents = false;
                        }
                        fileSystemWatcher.Path = dir;
                        // The filter is the bare file name, so only that one file in its directory
                        // raises events.
                        fileSystemWatcher.Filter = file;
                        fileSystemWatcher.EnableRaisingEvents = true;
                    }
                }
            }
        }

        public abstract void SaveAs();

        /// <summary>
        /// Runs on a watcher thread: the file is read here, and the document is touched only inside
        /// Dispatcher.Invoke on the UI thread.
        /// </summary>
        private void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                string newContent = File.ReadAllText(e.FullPath);
                Dispatcher.Invoke(() => {
                    // in the TCQL case, the file change event is triggered after "ExecuteTCQLStatement" is called by simply updating the
                    // Query property. Thus, we must avoid re-loading the file and thus updating the TextDocument with false contents in this case.
                    if (!HasChanges && newContent != ScriptDocument.Text) {
                        try
                        {
                            // Setting Text raises TextChanged, which sets HasChanges, so it is
                            // reset straight after to keep the reload from counting as an edit.
                            ScriptDocument.Text = File.ReadAllText(fileName);
                            HasChanges = false;
                        }
                        catch (Exception ex)
                        {
                            DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Error, ex, "Could not handle file changes.");
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // Read failures, for example while another program still holds the file, are
                // logged and the event is dropped.
                DaldaVia.Common.Logger.Write(DaldaVia.Common.LogLevel.Error, ex, "Could not handle file changes.");
            }
        }
    }
}
