/*
 * Edits a binary file held in bindable properties: the user picks a file through an open dialog,
 * its bytes, name, size and detected MIME type are loaded into the control, and it can be cleared
 * or opened in an external program. The three commands are built per instance in the constructor
 * and exposed as dependency properties for the control template to bind. Loading reads the file
 * asynchronously and writes the results back on the UI thread through the Dispatcher, with
 * IsReadingFile true while the read runs. Changes to FileContent keep HasContent in step and make
 * the clear command re-check whether it can run. A true IsReadOnly blocks both changing and
 * clearing.
 */
namespace DaldaVia.Windows.Controls.ModelEntityControls
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Win32;
    using Telerik.Windows.Controls;
    using DaldaVia.Data;
    using DaldaVia.Windows.Controls.Mime;
    using DaldaVia.Windows.Controls.Properties;

    #endregion

    public class FileContentControl : Control
    {
        static FileContentControl()
        {
            // Makes WPF look up the default style keyed by this type rather than by Control, so
            // the control's look comes from its own theme template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileContentControl), new FrameworkPropertyMetadata(typeof(FileContentControl)));
        }

        public FileContentControl()
        {
            // The command parameter is cast to FileContentControl, so the template must pass the
            // control itself as the parameter; any other parameter makes the cast fail.
            ChangeContentCommand = new DelegateCommand(o => ((FileContentControl)o).ChangeContent());
            ViewExternalCommand = new DelegateCommand(o => ViewExternal());
            // Can-execute is re-queried from OnFileContentChanged, so the clear command follows
            // FileContent being set or cleared.
            ClearContentCommand = new DelegateCommand(o => ClearContent(), o => CanClearContent());
        }

        #region Properties

        /// <summary>
        /// After a load this holds Path.GetFileName of the chosen path, with no directory; its
        /// extension also gives the temp file its extension in ViewExternal.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty =
            DependencyProperty.Register("FileName", typeof(string), typeof(FileContentControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty FileContentProperty =
            DependencyProperty.Register("FileContent", typeof(Byte[]), typeof(FileContentControl), new PropertyMetadata(null, OnFileContentChanged));

        /// <summary>
        /// After a load this is the byte array length, stored as decimal; ClearContent resets it to
        /// zero.
        /// </summary>
        public static readonly DependencyProperty FileSizeProperty =
            DependencyProperty.Register("FileSize", typeof(decimal), typeof(FileContentControl), new PropertyMetadata(decimal.Zero, OnFileSizeChanged));

        public static readonly DependencyProperty MimeTypeProperty =
            DependencyProperty.Register("MimeType", typeof(string), typeof(FileContentControl), new PropertyMetadata(string.Empty, OnMimeTypeChanged));

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(FileContentControl), new PropertyMetadata(false));

        /// <summary>
        /// Kept equal to FileContent != null by OnFileContentChanged rather than computed when
        /// read.
        /// </summary>
        public static readonly DependencyProperty HasContentProperty =
            DependencyProperty.Register("HasContent", typeof(bool), typeof(FileContentControl), new PropertyMetadata(false));

        public static readonly DependencyProperty ChangeContentCommandProperty =
            DependencyProperty.Register("ChangeContentCommand", typeof(ICommand), typeof(FileContentControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ViewExternalCommandProperty =
            DependencyProperty.Register("ViewExternalCommand", typeof(ICommand), typeof(FileContentControl), new PropertyMetadata(null));

        /// <summary>
        /// Registered as DelegateCommand rather than ICommand so OnFileContentChanged can call
        /// InvalidateCanExecute on it.
        /// </summary>
        public static readonly DependencyProperty ClearContentCommandProperty =
            DependencyProperty.Register("ClearContentCommand", typeof(DelegateCommand), typeof(FileContentControl), new PropertyMetadata(null));

        /// <summary>
        /// When null, MIME types add no extensions to the dialog filter; otherwise each type's
        /// extensions may be added by the rule in ChangeContent.
        /// </summary>
        public static readonly DependencyProperty AcceptedMimeTypesProperty =
            DependencyProperty.Register("AcceptedMimeTypes", typeof(IEnumerable<string>), typeof(FileContentControl), new PropertyMetadata(null));

        /// <summary>
        /// When null, the dialog filter starts from the wildcard extension ".*" instead.
        /// </summary>
        public static readonly DependencyProperty AcceptedExtensionsProperty =
            DependencyProperty.Register("AcceptedExtensions", typeof(IEnumerable<string>), typeof(FileContentControl), new PropertyMetadata(null));

        /// <summary>
        /// Upper size limit for chosen files in KB; a value of 0 or less disables both size checks.
        /// </summary>
        public static readonly DependencyProperty MaxFileSizeInKBProperty =
            DependencyProperty.Register("MaxFileSizeInKB", typeof(int), typeof(FileContentControl), new PropertyMetadata(0));

        /// <summary>
        /// True from just before the asynchronous read starts until its success or fault
        /// continuation runs on the UI thread.
        /// </summary>
        public static readonly DependencyProperty IsReadingFileProperty =
            DependencyProperty.Register("IsReadingFile", typeof(bool), typeof(FileContentControl), new PropertyMetadata(false));

        /// <summary>
        /// ContentExpression, MimeTypeExpression and FileNameExpression receive the raw binding
        /// path text that FilePropertyCellTemplateBuilder writes into the XAML.
        /// </summary>
        public static readonly DependencyProperty ContentExpressionProperty =
            DependencyProperty.Register("ContentExpression", typeof(string), typeof(FileContentControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty MimeTypeExpressionProperty =
            DependencyProperty.Register("MimeTypeExpression", typeof(string), typeof(FileContentControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty FileNameExpressionProperty =
            DependencyProperty.Register("FileNameExpression", typeof(string), typeof(FileContentControl), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ShowFileSizeProperty =
            DependencyProperty.Register("ShowFileSize", typeof(bool), typeof(FileContentControl), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowFileNameProperty =
            DependencyProperty.Register("ShowFileName", typeof(bool), typeof(FileContentControl), new PropertyMetadata(true));
        
        public static readonly DependencyProperty ShowIconProperty =
            DependencyProperty.Register("ShowIcon", typeof(bool), typeof(FileContentControl), new PropertyMetadata(true));

        public string FileName
        {
            get { return (string)GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public byte[] FileContent
        {
            get { return (byte[])GetValue(FileContentProperty); }
            set { SetValue(FileContentProperty, value); }
        }

        public decimal FileSize
        {
            get { return (decimal)GetValue(FileSizeProperty); }
            set { SetValue(FileSizeProperty, value); }
        }

        public string MimeType
        {
            get { return (string)GetValue(MimeTypeProperty); }
            set { SetValue(MimeTypeProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public bool HasContent
        {
            get { return (bool)GetValue(HasContentProperty); }
            set { SetValue(HasContentProperty, value); }
        }

        public ICommand ChangeContentCommand
        {
            get { return (ICommand)GetValue(ChangeContentCommandProperty); }
            set { SetValue(ChangeContentCommandProperty, value); }
        }

        public ICommand ViewExternalCommand
        {
            get { return (ICommand)GetValue(ViewExternalCommandProperty); }
            set { SetValue(ViewExternalCommandProperty, value); }
        }

        public DelegateCommand ClearContentCommand
        {
            get { return (DelegateCommand)GetValue(ClearContentCommandProperty); }
            set { SetValue(ClearContentCommandProperty, value); }
        }

        public IEnumerable<string> AcceptedMimeTypes
        {
            get { return (IEnumerable<string>)GetValue(AcceptedMimeTypesProperty); }
            set { SetValue(AcceptedMimeTypesProperty, value); }
        }

        public IEnumerable<string> AcceptedExtensions
        {
            get { return (IEnumerable<string>)GetValue(AcceptedExtensionsProperty); }
            set { SetValue(AcceptedExtensionsProperty, value); }
        }

        public int MaxFileSizeInKB
        {
            get { return (int)GetValue(MaxFileSizeInKBProperty); }
            set { SetValue(MaxFileSizeInKBProperty, value); }
        }

        public bool IsReadingFile
        {
            get { return (bool)GetValue(IsReadingFileProperty); }
            set { SetValue(IsReadingFileProperty, value); }
        }

        public string ContentExpression
        {
            get { return (string) GetValue(ContentExpressionProperty); }
            set { SetValue(ContentExpressionProperty, value); }
        }

        public string MimeTypeExpression
        {
            get { return (string) GetValue(MimeTypeExpressionProperty); }
            set { SetValue(MimeTypeExpressionProperty, value); }
        }

        public string FileNameExpression
        {
            get { return (string) GetValue(FileNameExpressionProperty); }
            set{ SetValue(FileNameExpressionProperty, value);}
        }

        public bool ShowFileSize
        {
            get { return (bool) GetValue(ShowFileSizeProperty); }
            set{ SetValue(ShowFileSizeProperty, value);}
        }

        public bool ShowFileName
        {
            get { return (bool)GetValue(ShowFileNameProperty); }
            set { SetValue(ShowFileNameProperty, value); }
        }

        public bool ShowIcon
        {
            get { return (bool) GetValue(ShowIconProperty); }
            set { SetValue(ShowIconProperty, value); }
        }

        #endregion Properties

        #region Overridden properties

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #endregion Overridden properties

        #region Methods

        private static void OnMimeTypeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
        }

        private static void OnFileSizeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Runs whenever FileContent changes, whether from a load, ClearContent or a binding, so
        /// HasContent and the clear command's enabled state follow the bytes.
        /// </summary>
        private static void OnFileContentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            FileContentControl fileContentControl = dependencyObject as FileContentControl;
            if (fileContentControl != null)
            {
                fileContentControl.HasContent = args.NewValue != null;
                fileContentControl.ClearContentCommand.InvalidateCanExecute();
            }
        }

        /// <summary>
        /// Resets all four file properties; setting FileContent to null also drops HasContent
        /// through the change callback.
        /// </summary>
        private void ClearContent()
        {
            // Checked here as well as in CanClearContent, so running the command directly while
            // read-only changes nothing.
            if (!IsReadOnly)
            {
                FileContent = null;
                FileName = String.Empty;
                FileSize = decimal.Zero;
                MimeType = String.Empty;
            }
        }

        private bool CanClearContent()
        {
            return !IsReadOnly && FileContent != null;
        }

        /// <summary>
        /// Builds an open-file filter from the accepted extensions and MIME types, lets the user
        /// pick one file, rejects it if it exceeds MaxFileSizeInKB, and otherwise loads it
        /// asynchronously.
        /// </summary>
        private void ChangeContent()
        {
            if (!IsReadOnly)
            {
                HashSet<String> mimeExtensions;

                IEnumerable<string> supportedExtensions =
                    new[] { ".*" };

                if (AcceptedExtensions != null)
                    supportedExtensions = AcceptedExtensions;

                // The set removes duplicate extensions before they are grouped by friendly name.
                mimeExtensions = new HashSet<string>(supportedExtensions);

                // Add all other supported mime extensions that where not in the supported extensions
                if (AcceptedMimeTypes != null)
                    foreach (var mimeType in AcceptedMimeTypes)
                    {

                        var mimeTypeExtensions = new HashSet<string>(Mime.MimeTypeExtensions.GetMimeTypeExtensions(mimeType));

                        // A MIME type's extensions are added only if none of them is already
                        // accepted. Example: with accepted {".png"}, a type mapping to {".png",
                        // ".apng"} adds nothing, while a type mapping to {".txt"} adds ".txt".
                        // With no accepted extensions the list is {".*"}, so a type's extensions
                        // are added unless one of them is ".*".
                        if (!mimeTypeExtensions.Any(ae => supportedExtensions.Contains(ae)))
                            foreach (var singleMimeTypeExtension in mimeTypeExtensions)
                                mimeExtensions.Add(singleMimeTypeExtension);
                    }

                Dictionary<String, List<String>> readableExtensionMapping = new Dictionary<string, List<string>>();

                foreach (var mimeTypeExtension in mimeExtensions)
                {
                    // The buffer starts as the unknown-name resource and is passed by ref, so an
                    // extension whose lookup leaves it unchanged is grouped under that unknown
                    // name.
                    string friendlyDocumentNameBuffer = Properties.Resources.FileContentControl_UnknownFriendlyDocumentName;

                    AssocQueryStringWrapper.QueryDocumentFriendlyNameForExtension(mimeTypeExtension, ref friendlyDocumentNameBuffer);

                    List<String> mimeTypeList = null;

                    // Extensions that share a friendly name go into one list and therefore into
                    // one filter entry.
                    if (!readableExtensionMapping.TryGetValue(friendlyDocumentNameBuffer, out mimeTypeList))
                    {
                        mimeTypeList = new List<string>();

                        readableExtensionMapping.Add(friendlyDocumentNameBuffer, mimeTypeList);
                    }

                    mimeTypeList.Add(mimeTypeExtension);
                }

                OpenFileDialog openFileDialog = new OpenFileDialog();

                List<String> filterList = new List<string>();

                // Each group becomes one label/pattern pair. For example, the name "Text Document"
                // with [".txt", ".log"] gives "Text Document (*.txt,*.log)|*.txt;*.log"; the pairs
                // are then joined with "|".
                foreach (var readableMimeType in readableExtensionMapping)
                {
                    StringBuilder filterStringBuilder = new StringBuilder();

                    filterStringBuilder.Append(readableMimeType.Key);
                    filterStringBuilder.Append(" (");
                    filterStringBuilder.Append(String.Join(",", readableMimeType.Value.Select(s => "*" + s)));
                    filterStringBuilder.Append(")|");
                    filterStringBuilder.Append(String.Join(";", readableMimeType.Value.Select(s => "*" + s)));

                    filterList.Add(filterStringBuilder.ToString());
                }

                openFileDialog.Filter = String.Join("|", filterList);
                openFileDialog.Multiselect = false;
                openFileDialog.AddExtension = true;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                // Rejects an oversized file while the dialog is still open; cancelling FileOk
                // keeps the dialog showing so another file can be chosen.
                openFileDialog.FileOk += (o, e) =>
                {
                    FileInfo fileInfo = new FileInfo((o as OpenFileDialog).FileName);

                    // The limit is in KB, so 512 means 524288 bytes; the 1024L makes the product
                    // long, so large limits do not overflow int.
                    if (MaxFileSizeInKB > 0 && fileInfo.Length > (MaxFileSizeInKB) * 1024L)
                    {

                        ErrorDialog.ShowMessage(string.Format(Properties.Resources.FileContentControl_FileSizeToBig, MaxFileSizeInKB), null);
                        e.Cancel = true;
                    }
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    string fileName = openFileDialog.FileName;

                    // The stream is disposed either by the size rejection below or by the
                    // continuation after the read.
                    Stream inputStream = File.OpenRead(fileName);

                    string fileNameNoPath = Path.GetFileName(fileName);

                    // The size is checked again on the opened stream; a file over the limit here
                    // closes the stream and leaves all properties unchanged.
                    if (MaxFileSizeInKB > 0 && inputStream.Length > (MaxFileSizeInKB) * 1024L)
                    {

                        ErrorDialog.ShowMessage(string.Format(Properties.Resources.FileContentControl_FileSizeToBig, MaxFileSizeInKB), null);

                        inputStream.Dispose();
                        return;
                    }

                    // The MIME type is taken from the file path before reading starts and is
                    // captured for the success continuation.
                    string mimeType = MimeTypeDetector.GetMimeFromFile(fileName);

                    IsReadingFile = true;

                    var readTask = inputStream.ReadAllBytesAsync();

                    // Runs whatever the outcome of the read, so the stream is closed on both
                    // success and fault.
                    readTask.ContinueWith(t => inputStream.Dispose());

                    readTask.ContinueWith(t =>
                                              {
                                                  byte[] result = t.Result;

                                                  // The continuations are not given a UI scheduler,
                                                  // and dependency properties must be set on the
                                                  // control's own thread, so the results are applied
                                                  // through Dispatcher.Invoke.
                                                  Dispatcher.Invoke(() =>
                                                                        {
                                                                            // FileContent is set first, so its change callback
                                                                            // updates HasContent before the other properties
                                                                            // change.
                                                                            FileContent = result;
                                                                            FileName = fileNameNoPath;
                                                                            FileSize = result.Length;
                                                                            MimeType = mimeType;

                                                                            IsReadingFile = false;
                                                                        });

                                              }, TaskContinuationOptions.OnlyOnRanToCompletion);

                    readTask.ContinueWith(t =>
                                              {
                                                  Dispatcher.Invoke(() =>
                                                                        {
                                                                            // A failed read shows the task's AggregateException
                                                                            // and leaves the previous file properties as they
                                                                            // were.
                                                                            ErrorDialog.ShowErrorMessage(t.Exception);

                                                                            IsReadingFile = false;
                                                                        });

                                              }, TaskContinuationOptions.OnlyOnFaulted);
                }

            }
        }

        /// <summary>
        /// Writes the bytes to a new temporary path ending in FileName's extension, e.g. a temp
        /// name plus ".pdf", and opens it with Process.Start so the program associated with that
        /// extension shows it. With an empty FileName, no extension is appended.
        /// </summary>
        private void ViewExternal()
        {
            string fileName = Path.GetTempFileName() + Path.GetExtension(FileName);

            File.WriteAllBytes(fileName, FileContent);

            Process.Start(fileName);
        }

        #endregion
    }
}
