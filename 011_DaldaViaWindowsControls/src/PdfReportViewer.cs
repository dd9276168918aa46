/*
 * Hosts a report preview part that builds a PDF from a report definition, a query or a set of
 * result items, and shows it in a Telerik PDF viewer. The part also exports the same report to
 * PDF, Word or Excel in a temporary file, saves the RDL text to disk, and stores layout settings
 * as global defaults. Paper size, orientation and wrap mode are dependency properties that are
 * kept in step with the shared ReportConfiguration in both directions. Property-changed callbacks
 * copy a selection into the configuration, and ReportConfiguration_PropertyChanged maps
 * configuration values back to list entries. LoadConfiguration must run before the template is
 * applied, because OnApplyTemplate ends with LoadReport, which reads the stored viewer
 * configuration. Every command is disabled while IsBusy is true, and AddJob/RemoveJob pairs
 * bracket each piece of long-running work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using System.IO;
using System.Diagnostics;
using Telerik.Windows.Documents.Fixed;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.DataModel;
using System.Data;
using DaldaVia.Windows.Controls.Reporting;
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls.Properties;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common.Commands;
using System.ComponentModel.Composition;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Text;
using DaldaVia.Data.QueryLanguage;
using Microsoft.CSharp.RuntimeBinder;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DaldaVia.Common;
using System.Threading;
using System.Windows.Threading;
using System.Drawing.Text;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Preview of a report in Adobe PDF format. 
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ApplicationPartMetadata(Type = typeof(PdfReportViewer), InvariantFriendlyName = "PDF Report Viewer", ApplicationPartConfigurationType = typeof(PdfReportViewerConfiguration), ApplicationPartConfigurationViewType = typeof(PdfReportViewerConfigurationView))]
    public class PdfReportViewer : ApplicationPart
    {
        /// <summary>Identifies the open preview article command dependency property.</summary>
        public static readonly DependencyProperty OpenPreviewArticleCommand = DependencyProperty.Register(
            "OpenPreviewArticle", typeof(DelegateCommand), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the refresh report command dependency property.</summary>
        public static readonly DependencyProperty RefreshReportCommandProperty = DependencyProperty.Register(
            "RefreshReportCommand", typeof(DelegateCommand), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the download RDL command dependency property.</summary>
        public static readonly DependencyProperty DownloadRDLCommandProperty = DependencyProperty.Register(
            "DownloadRDLCommand", typeof(DelegateCommand), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the save settings command dependency property.</summary>
        public static readonly DependencyProperty SaveSettingsCommandProperty = DependencyProperty.Register(
            "SaveSettingsCommand", typeof(DelegateCommand), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the Paper Size dependency property.</summary>
        public static readonly DependencyProperty PaperSizeProperty = DependencyProperty.Register(
            "PaperSize", typeof(PaperSize), typeof(PdfReportViewer), new PropertyMetadata(null, OnPaperSizeChanged));

        /// <summary>Identifies the Page Orientation dependency property.</summary>
        public static readonly DependencyProperty PageOrientationProperty = DependencyProperty.Register(
            "PageOrientation", typeof(KeyValuePair<PageOrientation, string>?), typeof(PdfReportViewer), new PropertyMetadata(null, OnPageOrientationChanged));

        /// <summary>Identifies the Wrap Mode changed dependency property.</summary>
        public static readonly DependencyProperty WrapModeProperty = DependencyProperty.Register(
            "WrapMode", typeof(KeyValuePair<WrapMode, string>?), typeof(PdfReportViewer), new PropertyMetadata(null, OnWrapModeChanged));

        /// <summary>Identifies the CanSaveSettingsAsDefault dependency property.</summary>
        public static readonly DependencyProperty CanSaveSettingsAsDefaultProperty = DependencyProperty.Register(
            "CanSaveSettingsAsDefault", typeof(Boolean), typeof(PdfReportViewer), new PropertyMetadata(false));

        /// <summary>Identifies the ShowConfiguration dependency property.</summary>
        public static readonly DependencyProperty ShowConfigurationProperty = DependencyProperty.Register(
            "ShowConfiguration", typeof(Boolean), typeof(PdfReportViewer), new PropertyMetadata(true));

        /// <summary>Identifies the ReportDefinition dependency property.</summary>
        public static readonly DependencyProperty ReportDefinitionProperty = DependencyProperty.Register(
            "ReportDefinition", typeof(string), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the ReportDefinitionFileName dependency property.</summary>
        public static readonly DependencyProperty ReportDefinitionFileNameProperty = DependencyProperty.Register(
            "ReportDefinitionFileName", typeof(string), typeof(PdfReportViewer), new PropertyMetadata(null, OnReportDefinitionFileNameChanged));

        /// <summary>Identifies the ResultItems dependency property.</summary>
        public static readonly DependencyProperty ResultItemsProperty = DependencyProperty.Register(
            "ResultItems", typeof(IEnumerable<EntityObject>), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the FullTextSearchValue dependency property.</summary>
        public static readonly DependencyProperty FullTextSearchValueProperty = DependencyProperty.Register(
            "FullTextSearchValue", typeof(string), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the AdvancedFilterValue dependency property.</summary>
        public static readonly DependencyProperty AdvancedFilterValueProperty = DependencyProperty.Register(
            "AdvancedFilterValue", typeof(string), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the ResultModelEntity dependency property.</summary>
        public static readonly DependencyProperty ResultModelEntityProperty = DependencyProperty.Register(
            "ResultModelEntity", typeof(ModelEntityBase), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>Identifies the DefaultReportConfiguration dependency property.</summary>
        public static readonly DependencyProperty DefaultReportConfigurationProperty = DependencyProperty.Register(
            "DefaultReportConfiguration", typeof(ReportConfiguration), typeof(PdfReportViewer), new PropertyMetadata(null));

        /// <summary>
        /// Allow-list of font names for the FontFamilies list. The constructor keeps only installed
        /// families whose exact name appears here, so a listed font that is not installed is left
        /// out, and an installed font that is not listed is never offered.
        /// </summary>
        private static readonly string[] AzureFontFamilies = { "Courier", "Fixedsys", "Modern", "MS Sans Serif", "MS Serif", "Roman", "Script", "Small Fonts", "System", "Terminal", "Calibri", "Cambria", "Candara", "Comic Sans MS", "Consolas", "Constantia", "Corbel", "Franklin Gothic", "Gabriola", "Georgia", "Impact", "Lucida Console", "Microsoft Sans Serif", "Palatino Linotype", "Segoe Print", "Segoe Script", "Trebuchet MS", "Verdana", "Segoe UI", "Tahoma", "Courier New", "Lucida Sans Unicode", "Times New Roman", "Arial", "Symbol", "Webdings", "Wingdings", "Segoe UI Symbol", "Cambria Math" };

        /// <summary>
        /// Taken from the PART_PdfViewer template part in OnApplyTemplate and set to null again in
        /// OnClosed. LoadReport returns without doing anything while it is null, so a report can
        /// only be rendered between template application and closing.
        /// </summary>
        private RadPdfViewer pdfViewer;
        /// <summary>
        /// Template part whose MouseWheel event is hooked in OnApplyTemplate and unhooked in
        /// OnClosed. It is looked up again at close rather than reused from this field.
        /// </summary>
        private RadTileView tileView;
        /// <summary>
        /// Zoom level carried across document reloads. LoadReport stores the viewer's current scale
        /// here before it swaps the document, and PdfViewer_DocumentChanged writes it back. The
        /// first document therefore opens at 1.0, and later refreshes keep whatever zoom the user
        /// chose.
        /// </summary>
        private double scaleFactor = 1.0;
        /// <summary>
        /// Set only by LoadConfiguration. It supplies the title, query, query parameters, list,
        /// filter form and filter object that LoadReport, OpenReport and the RDL download all read,
        /// so it must be loaded before any of them runs.
        /// </summary>
        private PdfReportViewerConfiguration pdfReportViewerConfiguration;

        /// <summary>
        /// The static constructor runs once per type, before any instance is created.
        /// </summary>
        static PdfReportViewer()
        {
            // Points the default style key at this type, so the theme's style for PdfReportViewer
            // supplies the control template that provides the PART_ elements looked up in
            // OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PdfReportViewer), new FrameworkPropertyMetadata(typeof(PdfReportViewer)));
        }

        /// <summary>
        /// Initializes a new instance of the PdfReportViewer class.
        /// </summary>
        public PdfReportViewer()
        {
            // New instances dock on the right unless the host changes DefaultDockPosition.
            this.DefaultDockPosition = DaldaVia.Data.DataModel.View.DockPosition.Right;
            // One ReportConfiguration per instance. It is shared by the dependency-property
            // callbacks, the settings commands and LoadReport, and it is never replaced, so
            // handlers attached to it in OnApplyTemplate stay valid for the life of the part.
            this.ReportConfiguration = new ReportConfiguration();

            // The three export bindings differ only in the format passed to OpenReport. Each
            // reports CanExecute as false while a job is running, so an export cannot start during
            // a render or another export.
            CommandBinding SaveListAsPdfBinding = new CommandBinding(DaldaViaCommands.SaveListAsPdf, (o, e) =>
            {
                this.OpenReport(ReportFormat.Pdf);
            }, (o, e) => { e.CanExecute = !this.IsBusy; });

            CommandBinding SaveListAsWordBinding = new CommandBinding(DaldaViaCommands.SaveListAsWord, (o, e) =>
            {
                this.OpenReport(ReportFormat.WordOpenXML);
            }, (o, e) => { e.CanExecute = !this.IsBusy; });

            CommandBinding SaveListAsExcelBinding = new CommandBinding(DaldaViaCommands.SaveListAsExcel, (o, e) =>
            {
                this.OpenReport(ReportFormat.ExcelOpenXML);
            }, (o, e) => { e.CanExecute = !this.IsBusy; });

            // Registers each binding through the shared helper, so the routed DaldaViaCommands
            // reach this part when it is in the command route.
            CommandBindingHelper.AddCommandBinding(this, SaveListAsPdfBinding);
            CommandBindingHelper.AddCommandBinding(this, SaveListAsWordBinding);
            CommandBindingHelper.AddCommandBinding(this, SaveListAsExcelBinding);

            // Opens a fixed external article through Process.Start. It takes no parameter and has
            // no CanExecute condition, so it stays available while the part is busy.
            this.OpenPreviewArticle = new DelegateCommand((o) =>
            {
                System.Diagnostics.Process.Start("http://www.product.example/blog/2013/11/27/Reporting-Preview-Improvements");
            });

            // Refresh rebuilds the preview from the current ReportConfiguration and dependency
            // properties. Its CanExecute follows IsBusy, and IsBusyChanged re-queries it.
            this.RefreshReportCommand = new DelegateCommand((o) =>
            {
                // A TextBox binding normally writes its text back only when focus leaves the box.
                // Pressing Enter or clicking refresh while a settings box still has focus would
                // otherwise render the report with the old value, so the focused box's binding is
                // pushed to its source first.
                Control control = FocusManager.GetFocusedElement(FocusManager.GetFocusScope(this)) as Control;
                if (control != null && control is TextBox)
                {
                    var expression = control.GetBindingExpression(TextBox.TextProperty);
                    if (expression != null)
                    {
                        expression.UpdateSource();
                    }
                }
                // Runs only after the pending edit has been committed, so the new value is in
                // ReportConfiguration when LoadReport takes its snapshot.
                this.LoadReport();
            }, (o) => !this.IsBusy);

            // Produces RDL text in a fixed order of precedence: an explicit ReportDefinition, then
            // the contents of ReportDefinitionFileName, then a definition generated from the
            // result items, then one generated from the configured query. The text is then offered
            // in a save dialog.
            this.DownloadRDLCommand = new DelegateCommand((o) =>
            {
                ReportBuilder reportBuilder = new ReportBuilder(this.DataContextConnection.DataContext);
                string reportDefinition = this.ReportDefinition;
                if (string.IsNullOrEmpty(reportDefinition))
                {
                    if (!string.IsNullOrEmpty(this.ReportDefinitionFileName))
                    {
                        // Unlike GetReportDefinition, this read is not wrapped, so an I/O
                        // exception here leaves the command with the original exception and
                        // message.
                        reportDefinition = File.ReadAllText(this.ReportDefinitionFileName);
                    }
                    else if (this.ResultItems != null && this.ResultModelEntity != null)
                    {
                        // Receives the table the builder produces alongside the definition. The
                        // download only needs the RDL text, so the table is not used afterwards.
                        DataTable dataTable;
                        reportDefinition = reportBuilder.GetReportDefinition(
                            ReportFormat.Pdf,
                            this.ResultItems,
                            this.ResultModelEntity,
                            this.pdfReportViewerConfiguration.List,
                            this.pdfReportViewerConfiguration.FilterForm,
                            this.pdfReportViewerConfiguration.FilterObject,
                            this.ReportConfiguration,
                            this.FullTextSearchValue,
                            this.AdvancedFilterValue,
                            out dataTable);
                    }
                    else
                    {
                        // The query-based builder returns an object whose Template is transformed
                        // into the RDL string, while the result-item overload above returns the
                        // string directly. The format is fixed to PDF in both cases.
                        reportDefinition = reportBuilder
                            .GetReportDefinition(
                                ReportFormat.Pdf,
                                this.pdfReportViewerConfiguration.Query,
                                this.pdfReportViewerConfiguration.QueryParameters,
                                this.pdfReportViewerConfiguration.List,
                                this.pdfReportViewerConfiguration.FilterForm,
                                this.pdfReportViewerConfiguration.FilterObject,
                                this.ReportConfiguration,
                                this.FullTextSearchValue,
                                this.AdvancedFilterValue)
                            .Template
                            .TransformText();
                    }
                }

                // The title passes through CleanFilename before the extension is added. For
                // example, a title of "Orders (open) #2" becomes "Orders open 2.rdl".
                string filename = CleanFilename(this.pdfReportViewerConfiguration.Title) + ".rdl";
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                string extension = ".rdl";
                // The pattern doubles as the filter's display text and its match pattern, giving
                // the single filter "*.rdl|*.rdl".
                saveFileDialog.Filter = "*" + extension + "|*" + extension;
                saveFileDialog.FileName = filename;
                saveFileDialog.DefaultExt = extension;

                // Nothing is written when the dialog is cancelled. The definition has already been
                // built by that point, so a cancelled dialog still costs the generation work.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    // Encoding.UTF8.GetBytes emits no byte-order mark, so the file starts directly
                    // with the RDL text.
                    byte[] buffer = Encoding.UTF8.GetBytes(reportDefinition);
                    try
                    {
                        // OpenFile opens the file the user picked, and the using block closes it
                        // even if Write throws.
                        using (Stream fs = saveFileDialog.OpenFile())
                        {
                            fs.Write(buffer, 0, buffer.Length);
                        }
                    }
                    catch (Exception exc)
                    {
                        try
                        {
                            //File write failed
                            //Lets add the error message to the buffer as the getting direct streaming chunck will cause the error.
                            throw new Exception(Encoding.UTF8.GetString(buffer, 0, buffer.Length));
                        }
                        catch
                        {
                            //If the write to buffer fail, throw the original write error
                            throw exc;
                        }
                    }
                }
            }, (o) => !this.IsBusy);

            // Saves the current layout as global defaults. The command does nothing at all unless
            // the global settings entity already defines APP_ReportingShowFilter, which serves as
            // the marker that reporting settings exist.
            this.SaveSettingsCommand = new DelegateCommand((o) =>
                {
                    if (this.DataContextConnection.DataContext.Environment.GlobalSettings.Entity.Properties.Contains("APP_ReportingShowFilter"))
                    {
                        // The admin check goes through the default connection, while the values
                        // below are written through this part's own DataContextConnection.
                        if (DataContextConnections.Default.DataContext.UserHasAdminRole())
                        {
                            // save report settings for user
                            RadWindow.Confirm(new DialogParameters()
                            {
                                Header = Properties.Resources.PdfReportViewer_ConfirmSaveSettingsAsDefaultHeader,
                                Content = Properties.Resources.PdfReportViewer_ConfirmSaveSettingsAsDefaultMessage,
                                DialogStartupLocation = WindowStartupLocation.CenterScreen,
                                Closed = (sender, e) =>
                                {
                                    // DialogResult is a nullable bool, so only an explicit
                                    // confirmation (true) saves. Closing the dialog or answering
                                    // no leaves the settings untouched.
                                    if (e.DialogResult.HasValue && e.DialogResult.Value)
                                    {
                                        // These eight keys are the same ones OnApplyTemplate reads
                                        // back. PageOrientation, FontSize and WrapMode are
                                        // converted on reading with ToString and parsing, while
                                        // ShowFilter, PageWidth and PageHeight are unboxed
                                        // directly as bool and decimal.
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingShowFilter", this.ReportConfiguration.ShowFilter);
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingPageOrientation", this.ReportConfiguration.PageOrientation);
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingPageWidth", this.ReportConfiguration.PageWidth);
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingPageHeight", this.ReportConfiguration.PageHeight);
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingFontFamily", this.ReportConfiguration.FontFamily);
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingFontSize", this.ReportConfiguration.FontSize);
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingWrapMode", this.ReportConfiguration.WrapMode);
                                        this.DataContextConnection.DataContext.Environment.GlobalSettings.SetMember("APP_ReportingMainColor", this.ReportConfiguration.MainColor);

                                        // The save runs asynchronously and is not awaited.
                                        // Failures are reported through HandleErrorsWithMessage
                                        // rather than thrown back into this dialog callback.
                                        var result = this.DataContextConnection.DataContext.SaveObjectAsync(this.DataContextConnection.DataContext.Environment.GlobalSettings);
                                        result.HandleErrorsWithMessage();
                                    }
                                }
                            });
                        }
                        else
                        {
                            // Non-administrators are stopped with a logged error and a message
                            // box. CanSaveSettingsAsDefault is the property that tells the UI in
                            // advance whether this path will be taken.
                            Logger.Write(LogLevel.Error, "Only administrators are allowed to save reporting default settings.");
                            ErrorDialog.ShowErrorMessage("No Permission", "Only administrators are allowed to save reporting default settings.");
                        }
                    }
                },
                (o) => !this.IsBusy);
            
            // When the busy state flips, WPF is told to re-query routed-command CanExecute, and
            // each DelegateCommand raises its own change. Together these re-enable or disable the
            // export bindings and the three commands.
            this.IsBusyChanged += (sender, e) =>
            {
                CommandManager.InvalidateRequerySuggested();
                this.RefreshReportCommand.InvalidateCanExecute();
                this.DownloadRDLCommand.InvalidateCanExecute();
                this.SaveSettingsCommand.InvalidateCanExecute();
            };

            // Each pair holds an enum value and its localized label for the selector.
            // UpdateWrapMode uses First on this list, so every WrapMode value the configuration
            // can hold must appear here, or First throws InvalidOperationException.
            this.WrapModes = new ObservableCollection<KeyValuePair<WrapMode, string>>();
            this.WrapModes.Add(new KeyValuePair<WrapMode, string>(DaldaVia.Windows.Controls.Reporting.WrapMode.AutoFit, Properties.Resources.Reporting_WrapModeAutoFit));
            this.WrapModes.Add(new KeyValuePair<WrapMode, string>(DaldaVia.Windows.Controls.Reporting.WrapMode.Wrap, Properties.Resources.Reporting_WrapModeWrap));
            this.WrapModes.Add(new KeyValuePair<WrapMode, string>(DaldaVia.Windows.Controls.Reporting.WrapMode.Truncate, Properties.Resources.Reporting_WrapModeTruncate));

            // UpdatePageOrientation looks entries up with First, so Automatic, Portrait and
            // Landscape must all remain in this list.
            this.PageOrientations = new ObservableCollection<KeyValuePair<PageOrientation, string>>();
            this.PageOrientations.Add(new KeyValuePair<PageOrientation, string>(DaldaVia.Windows.Controls.Reporting.PageOrientation.Automatic, Properties.Resources.Reporting_PageOrientationAutomatic));
            this.PageOrientations.Add(new KeyValuePair<PageOrientation, string>(DaldaVia.Windows.Controls.Reporting.PageOrientation.Portrait, Properties.Resources.Reporting_PageOrientationPortrait));
            this.PageOrientations.Add(new KeyValuePair<PageOrientation, string>(DaldaVia.Windows.Controls.Reporting.PageOrientation.Landscape, Properties.Resources.Reporting_PageOrientationLandscape));

            // Sizes are stored in centimetres: A4 at 210 x 297 mm becomes 21 x 29.7, and Letter at
            // 8.5 x 11 in times 2.54 gives 21.59 x 27.94. UpdatePaperSize matches the configured
            // width and height against these entries by exact decimal equality.
            this.PaperSizes = new ObservableCollection<PaperSize>();
            this.PaperSizes.Add(new PaperSize() { PaperName = "A2 420 x 594 mm", Width = 42M, Height = 59.4M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "A3 297 x 420 mm", Width = 29.7M, Height = 42M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "A3+ 329 x 483 mm", Width = 32.9M, Height = 48.3M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "A4 210 x 297 mm", Width = 21M, Height = 29.7M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "A5 148 x 210 mm", Width = 14.8M, Height = 21M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "A6 105 x 148 mm", Width = 10.5M, Height = 14.8M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "B3 364 x 515 mm", Width = 36.4M, Height = 51.5M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "B4 257 x 364 mm", Width = 25.7M, Height = 36.4M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "B5 182 x 257 mm", Width = 18.2M, Height = 25.7M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "Envelope #10 4 1/8 x 9 1/2 in", Width = 10.49M, Height = 24.13M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "Envelope C6  114 x 162 mm", Width = 11.4M, Height = 16.2M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "Envelope DL  110 x 220 mm", Width = 11M, Height = 22M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "Legal 8 1/2 x 14 in", Width = 21.59M, Height = 35.56M });
            this.PaperSizes.Add(new PaperSize() { PaperName = "Letter 8 1/2 x 11 in", Width = 21.59M, Height = 27.94M });

            // Built once, when the part is constructed. Fonts installed while the part is open do
            // not appear until a new instance is created.
            this.FontFamilies = new ObservableCollection<string>();
            // InstalledFontCollection is disposable, so the using block releases it once the names
            // have been copied into FontFamilies.
            using (InstalledFontCollection installedFonts = new InstalledFontCollection())
            {
                // Takes the intersection of installed family names and AzureFontFamilies, sorted
                // with the default string comparer. Each installed family appears once, so the
                // list contains no duplicates.
                foreach (string fontName in installedFonts.Families.Select(f => f.Name).Where(f => AzureFontFamilies.Contains(f)).OrderBy(f => f))
                {
                    this.FontFamilies.Add(fontName);
                }
            }

            // Handle Enter
            this.KeyDown += (sender, e) =>
            {
                // Key.Return and Key.Enter share a value, so this catches either Enter key.
                // Marking the event handled stops it from bubbling further once the refresh has
                // run.
                if (e.Key == Key.Return)
                {
                    // do the same as with the refresh button
                    RefreshReportCommand.Execute(null);
                    e.Handled = true;
                }
            };
        }

        /// <summary>
        /// Gets the open preview article command.
        /// </summary>
        public DelegateCommand OpenPreviewArticle
        {
            // The wrapper property uses the field registered under the name "OpenPreviewArticle",
            // so bindings must use that name. The private setter means only the constructor
            // assigns the command.
            get { return (DelegateCommand)GetValue(OpenPreviewArticleCommand); }
            private set { this.SetValue(OpenPreviewArticleCommand, value); }
        }

        /// <summary>
        /// Gets the refresh report Command.
        /// </summary>
        public DelegateCommand RefreshReportCommand
        {
            get { return (DelegateCommand)GetValue(RefreshReportCommandProperty); }
            private set { this.SetValue(RefreshReportCommandProperty, value); }
        }

        /// <summary>
        /// Gets the download RDL report Command.
        /// </summary>
        public DelegateCommand DownloadRDLCommand
        {
            get { return (DelegateCommand)GetValue(DownloadRDLCommandProperty); }
            private set { this.SetValue(DownloadRDLCommandProperty, value); }
        }

        /// <summary>
        /// Gets the save settings Command.
        /// </summary>
        public DelegateCommand SaveSettingsCommand
        {
            get { return (DelegateCommand)GetValue(SaveSettingsCommandProperty); }
            private set { this.SetValue(SaveSettingsCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets paper size.
        /// </summary>
        public PaperSize PaperSize
        {
            // Setting this property triggers OnPaperSizeChanged, which copies the width and height
            // into ReportConfiguration. It is set from UpdatePaperSize, and from the UI through
            // its binding to this property.
            get { return (PaperSize)GetValue(PaperSizeProperty); }
            private set { this.SetValue(PaperSizeProperty, value); }
        }

        /// <summary>
        /// Gets the selected page orientation.
        /// </summary>
        public KeyValuePair<PageOrientation, string>? PageOrientation
        {
            // Nullable, so that "no selection" can be represented. OnPageOrientationChanged
            // ignores null, and the configuration then keeps its last orientation.
            get { return (KeyValuePair<PageOrientation, string>?)GetValue(PageOrientationProperty); }
            private set { this.SetValue(PageOrientationProperty, value); }
        }

        /// <summary>
        /// Gets the selected wrap mode.
        /// </summary>
        public KeyValuePair<WrapMode, string>? WrapMode
        {
            // Same nullable pattern as PageOrientation. A null selection leaves
            // ReportConfiguration.WrapMode unchanged.
            get { return (KeyValuePair<WrapMode, string>?)GetValue(WrapModeProperty); }
            private set { this.SetValue(WrapModeProperty, value); }
        }

        /// <summary>
        /// Gets wether current user can save report settings as default
        /// </summary>
        public bool CanSaveSettingsAsDefault
        {
            // Becomes true only in OnApplyTemplate, when the global reporting settings exist, no
            // DefaultReportConfiguration is given, and the user is an administrator. Otherwise it
            // stays at its registered default of false.
            get { return (bool)GetValue(CanSaveSettingsAsDefaultProperty); }
            private set { SetValue(CanSaveSettingsAsDefaultProperty, value); }
        }

        /// <summary>
        /// Gets or sets wether preview configuration settings are shown
        /// </summary>
        public bool ShowConfiguration
        {
            // Defaults to true. OnReportDefinitionFileNameChanged can turn it off, but nothing in
            // this class turns it back on.
            get { return (bool)GetValue(ShowConfigurationProperty); }
            set { SetValue(ShowConfigurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets report definition.
        /// </summary>
        public string ReportDefinition
        {
            // When non-empty, this property takes precedence over ReportDefinitionFileName in both
            // GetReportDefinition and the RDL download.
            get { return (string)GetValue(ReportDefinitionProperty); }
            set { this.SetValue(ReportDefinitionProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets report definition file name.
        /// </summary>
        public string ReportDefinitionFileName
        {
            // Changing it runs OnReportDefinitionFileNameChanged. The file is read only when a
            // report is built, not when this value is set.
            get { return (string)GetValue(ReportDefinitionFileNameProperty); }
            set { this.SetValue(ReportDefinitionFileNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets result items.
        /// </summary>
        public IEnumerable<EntityObject> ResultItems
        {
            // Together with ResultModelEntity, a non-null value switches report building to the
            // item-based ReportBuilder overloads. If either one is null, the query-based path is
            // used.
            get { return (IEnumerable<EntityObject>)GetValue(ResultItemsProperty); }
            set { this.SetValue(ResultItemsProperty, value); }
        }

        /// <summary>
        /// Gets or sets full-text search value.
        /// </summary>
        public string FullTextSearchValue
        {
            // Passed to the builder by LoadReport, the RDL download and the item-based export. The
            // query-only static OpenReport overload passes null instead.
            get { return (string)GetValue(FullTextSearchValueProperty); }
            set { this.SetValue(FullTextSearchValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets advanced filter value.
        /// </summary>
        public string AdvancedFilterValue
        {
            get { return (string)GetValue(AdvancedFilterValueProperty); }
            set { this.SetValue(AdvancedFilterValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets result model entity.
        /// </summary>
        public ModelEntityBase ResultModelEntity
        {
            get { return (ModelEntityBase)GetValue(ResultModelEntityProperty); }
            set { this.SetValue(ResultModelEntityProperty, value); }
        }

        /// <summary>
        /// Gets or sets default report configuration.
        /// </summary>
        public ReportConfiguration DefaultReportConfiguration
        {
            // When it is non-null at template application, its nine values are copied into
            // ReportConfiguration and the global settings are not read at all.
            get { return (ReportConfiguration)GetValue(DefaultReportConfigurationProperty); }
            set { this.SetValue(DefaultReportConfigurationProperty, value); }
        }

        /// <summary>
        /// Gets the report configuration.
        /// </summary>
        public ReportConfiguration ReportConfiguration { get; private set; }

        /// <summary>
        /// Gets the list of wrap modes.
        /// </summary>
        public ObservableCollection<KeyValuePair<WrapMode, string>> WrapModes { get; private set; }

        /// <summary>
        /// Gets the list of page orientations.
        /// </summary>
        public ObservableCollection<KeyValuePair<PageOrientation, string>> PageOrientations { get; private set; }

        /// <summary>
        /// Gets the list of font families.
        /// </summary>
        public ObservableCollection<string> FontFamilies { get; private set; }

        /// <summary>
        /// Gets the list of paper sizes.
        /// </summary>
        public ObservableCollection<PaperSize> PaperSizes { get; private set; }

        /// <summary>
        /// Gets the application settings.
        /// </summary>
        public DaldaViaApplicationSettings ApplicationSettings { get { return DaldaViaApplication.Current.ApplicationSettings; } }

        /// <summary>
        /// Gets whether DaldaVia is the application suite name.
        /// </summary>
        public bool IsDaldaVia { get { return GlobalApplicationResources.ApplicationSuiteName == "daldavia"; } }

        /// <summary>
        /// Opens report.
        /// </summary>
        public static void OpenReport(IDataContext dataContext, PdfReportViewerConfiguration viewerConfiguration, ReportConfiguration reportConfiguration, ReportFormat format, string reportDefinition)
        {
            // The name is the cleaned title, a timestamp to the minute, and the format's
            // extension. Two exports of the same report and format in the same minute get the same
            // path, and File.WriteAllBytes overwrites the earlier file.
            var filename = string.Concat(CleanFilename(viewerConfiguration.Title), string.Format("_{0:yyyy-MM-dd_HH-mm}", DateTime.Now), ReportBuilder.GetFileExtension(format));
            // Path.GetTempPath returns a path ending in a separator, so simple concatenation
            // produces a valid full path.
            var tempFilename = string.Concat(Path.GetTempPath(), filename);
            var reportBuilder = new ReportBuilder(dataContext);
            // This overload has no result items and passes null for both the full-text and the
            // advanced filter values.
            var buffer = reportBuilder.GetReport(reportDefinition, format, viewerConfiguration.Query, viewerConfiguration.QueryParameters, viewerConfiguration.List, viewerConfiguration.FilterForm, viewerConfiguration.FilterObject, reportConfiguration, null, null);
            File.WriteAllBytes(tempFilename, buffer);
            // The report is written completely before Process.Start is called, so the opening
            // program sees a finished file.
            Process.Start(tempFilename);
        }

        /// <summary>
        /// Opens report.
        /// </summary>
        public static void OpenReport(IDataContext dataContext, PdfReportViewerConfiguration viewerConfiguration, ReportConfiguration reportConfiguration, ReportFormat format, string reportDefinition, IEnumerable<EntityObject> entityObjects, ModelEntityBase resultModelEntity, string fullTextSearchValue, string advancedFilterValue)
        {
            var filename = string.Concat(CleanFilename(viewerConfiguration.Title), string.Format("_{0:yyyy-MM-dd_HH-mm}", DateTime.Now), ReportBuilder.GetFileExtension(format));
            var tempFilename = string.Concat(Path.GetTempPath(), filename);
            var reportBuilder = new ReportBuilder(dataContext);
            // Same flow as the overload above, but it forwards the result items, the model entity
            // and both search values, which selects the builder's item-based overload.
            var buffer = reportBuilder.GetReport(reportDefinition, format, viewerConfiguration.Query, viewerConfiguration.QueryParameters, viewerConfiguration.List, viewerConfiguration.FilterForm, viewerConfiguration.FilterObject, reportConfiguration, entityObjects, resultModelEntity, fullTextSearchValue, advancedFilterValue);
            File.WriteAllBytes(tempFilename, buffer);
            Process.Start(tempFilename);
        }

        /// <summary>
        /// Gets report.
        /// </summary>
        public static byte[] GetReport(IDataContext dataContext, PdfReportViewerConfiguration viewerConfiguration, ReportConfiguration reportConfiguration, ReportFormat format, string reportDefinition, IEnumerable<EntityObject> entityObjects, ModelEntityBase resultModelEntity, string fullTextSearchValue, string advancedFilterValue)
        {
            var filename = string.Concat(CleanFilename(viewerConfiguration.Title), string.Format("_{0:yyyy-MM-dd_HH-mm}", DateTime.Now), ReportBuilder.GetFileExtension(format));

            var reportBuilder = new ReportBuilder(dataContext);
            // Returns the rendered bytes without writing a temp file or starting a process. The
            // caller decides what to do with them.
            var buffer = reportBuilder.GetReport(reportDefinition, format, viewerConfiguration.Query, viewerConfiguration.QueryParameters, viewerConfiguration.List, viewerConfiguration.FilterForm, viewerConfiguration.FilterObject, reportConfiguration, entityObjects, resultModelEntity, fullTextSearchValue, advancedFilterValue);
            return buffer;
        }

        /// <summary>
        /// Load the configuration into the view.
        /// </summary>
        /// <param name="configuration">The configuration view model containing the configuration.</param>
        public override void LoadConfiguration(ConfigurationViewModel configuration)
        {
            // The base implementation runs first. The configuration is then kept for later report
            // building, and its title is copied in, although OnApplyTemplate overwrites Title when
            // a DefaultReportConfiguration is present.
            base.LoadConfiguration(configuration);
            this.pdfReportViewerConfiguration = configuration as PdfReportViewerConfiguration;
            this.ReportConfiguration.Title = this.pdfReportViewerConfiguration.Title;
        }

        /// <summary>
        /// Called when the View has applied a new ControlTemplate to itself.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Found by name in the template. Everything after this point assumes the template
            // provides it.
            this.pdfViewer = this.GetTemplateChild("PART_PdfViewer") as RadPdfViewer;

            // Marks the part busy while the settings are loaded and the first render is started.
            // The matching RemoveJob is at the end of this method.
            this.AddJob();

            // Load reporting settings from the default configuration or from global settings
            if (this.DefaultReportConfiguration != null)
            {
                this.ReportConfiguration.FontFamily = this.DefaultReportConfiguration.FontFamily;
                this.ReportConfiguration.FontSize = this.DefaultReportConfiguration.FontSize;
                this.ReportConfiguration.MainColor = this.DefaultReportConfiguration.MainColor;
                this.ReportConfiguration.Title = this.DefaultReportConfiguration.Title;
                this.ReportConfiguration.PageWidth = this.DefaultReportConfiguration.PageWidth;
                this.ReportConfiguration.PageHeight = this.DefaultReportConfiguration.PageHeight;
                this.ReportConfiguration.PageOrientation = this.DefaultReportConfiguration.PageOrientation;
                this.ReportConfiguration.WrapMode = this.DefaultReportConfiguration.WrapMode;
                this.ReportConfiguration.ShowFilter = this.DefaultReportConfiguration.ShowFilter;
            }
            else if (this.DataContextConnection.DataContext.Environment.GlobalSettings.Entity.Properties.Contains("APP_ReportingShowFilter"))
            {
                // Uses the default connection's admin check, matching the check in
                // SaveSettingsCommand.
                this.CanSaveSettingsAsDefault = DataContextConnections.Default.DataContext.UserHasAdminRole();
                var value = default(object);
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingShowFilter");
                if (value != null)
                {
                    // A direct unbox, so the stored value must be a boxed bool. Any other type
                    // throws InvalidCastException here instead of being skipped.
                    this.ReportConfiguration.ShowFilter = (bool)value;
                }
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingPageOrientation");
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    try
                    {
                        // Parses case-insensitively, so "landscape" maps to
                        // PageOrientation.Landscape. An unparsable value is silently ignored, and
                        // the constructor's default stays in place.
                        this.ReportConfiguration.PageOrientation = (PageOrientation)Enum.Parse(typeof(PageOrientation), value.ToString(), true);
                    }
                    catch
                    {
                    }
                }
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingPageWidth");
                if (value != null)
                {
                    // Unboxing requires a boxed decimal, and a boxed double would throw
                    // InvalidCastException. The height below has the same requirement.
                    this.ReportConfiguration.PageWidth = (decimal)value;
                }
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingPageHeight");
                if (value != null)
                {
                    this.ReportConfiguration.PageHeight = (decimal)value;
                }
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingFontFamily");
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    this.ReportConfiguration.FontFamily = (string)value;
                }
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingFontSize");
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    try
                    {
                        // Goes through ToString so that any numeric type or a string is accepted.
                        // "12" becomes 12, while "12.5" fails int.Parse and is ignored, keeping
                        // the current size.
                        this.ReportConfiguration.FontSize = int.Parse(value.ToString());
                    }
                    catch
                    {
                    }
                }
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingWrapMode");
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    try
                    {
                        // Same case-insensitive parse-or-ignore pattern as page orientation.
                        this.ReportConfiguration.WrapMode = (WrapMode)Enum.Parse(typeof(WrapMode), value.ToString(), true);
                    }
                    catch
                    {
                    }
                }
                value = this.DataContextConnection.DataContext.Environment.GlobalSettings.GetMember("APP_ReportingMainColor");
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    this.ReportConfiguration.MainColor = (string)value;
                }
            }

            // Each optional template part is hooked up only if the template provides it. OnClosed
            // looks the same parts up again to unhook them.
            var txtCurrentPage = this.GetTemplateChild("PART_CurrentPageTextBox") as TextBox;
            if (txtCurrentPage != null)
            {
                txtCurrentPage.KeyDown += this.CurrentPageTextBox_KeyDown;
            }

            var txtFind = this.GetTemplateChild("PART_FindTextBox") as TextBox;
            if (txtFind != null)
            {
                txtFind.KeyDown += this.FindTextBox_KeyDown;
            }

            this.tileView = this.GetTemplateChild("PART_TileView") as RadTileView;
            if (this.tileView != null)
            {
                // By default, the mouse-wheel in the tile-view causes the items in the tile-view to change to a different page, this behaviour is not wanted, so the mouse wheel event is not handled
                this.tileView.MouseWheel += this.TileView_MouseWheel;
            }

            // Subscribed only after the settings have been copied in, so those assignments do not
            // trigger a selector update for every single field. The explicit Update calls below
            // synchronise the selectors once instead.
            this.ReportConfiguration.PropertyChanged += this.ReportConfiguration_PropertyChanged;
            // Lets the zoom captured before a reload be restored when the new document arrives.
            this.pdfViewer.DocumentChanged += this.PdfViewer_DocumentChanged;

            // Maps the loaded configuration onto the selector properties. PaperSize stays unset
            // when the configured size matches no list entry, but orientation and wrap mode always
            // resolve to an entry.
            this.UpdatePaperSize();
            this.UpdatePageOrientation();
            this.UpdateWrapMode();
            // Starts the first render with the settings already in place. The render continues on
            // a background task after this method returns.
            this.LoadReport();

            this.RemoveJob();
        }

        /// <summary>
        /// Called when the view is unloaded from the shell.
        /// </summary>
        public override void OnClosed()
        {
            // Detaches the handlers attached in OnApplyTemplate, so the shared configuration and
            // the viewer no longer call into a closed part.
            base.OnClosed();

            this.ReportConfiguration.PropertyChanged -= this.ReportConfiguration_PropertyChanged;
            this.pdfViewer.DocumentChanged -= this.PdfViewer_DocumentChanged;

            var txtCurrentPage = this.GetTemplateChild("PART_CurrentPageTextBox") as TextBox;
            if (txtCurrentPage != null)
            {
                txtCurrentPage.KeyDown -= this.CurrentPageTextBox_KeyDown;
            }

            var txtFind = this.GetTemplateChild("PART_FindTextBox") as TextBox;
            if (txtFind != null)
            {
                txtFind.KeyDown -= this.FindTextBox_KeyDown;
            }

            // Looked up again here rather than relying on the field, so the handler is removed
            // from whatever the current template holds.
            this.tileView = this.GetTemplateChild("PART_TileView") as RadTileView;
            if (this.tileView != null)
            {
                // By default, the mouse-wheel in the tile-view causes the items in the tile-view to change to a different page, this behaviour is not wanted, so the mouse wheel event is not handled
                this.tileView.MouseWheel -= this.TileView_MouseWheel;
            }

            // With the field cleared, any later LoadReport call stops at its null check, and no
            // other method in this class dereferences the viewer afterwards.
            if (this.pdfViewer != null)
            {
                // Dispose of the PdfView, bypassing Telerik bug which does not release the import file lock
                this.pdfViewer = null;
            }
        }

        /// <summary>
        /// Copies the selected size into the configuration one side at a time. Each assignment can
        /// fire ReportConfiguration_PropertyChanged, so when switching from A4 to A5, setting width
        /// 14.8 first finds no entry with height 29.7, and setting height 21 then finds the A5
        /// entry that is already selected.
        /// </summary>
        private static void OnPaperSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PdfReportViewer control = (PdfReportViewer)d;
            control.ReportConfiguration.PageWidth = control.PaperSize.Width;
            control.ReportConfiguration.PageHeight = control.PaperSize.Height;
        }

        /// <summary>
        /// A null selection is ignored, so clearing the selector does not change the configuration.
        /// </summary>
        private static void OnPageOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PdfReportViewer control = (PdfReportViewer)d;
            if (control.PageOrientation.HasValue)
            {
                control.ReportConfiguration.PageOrientation = control.PageOrientation.Value.Key;
            }
        }

        private static void OnWrapModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PdfReportViewer control = (PdfReportViewer)d;
            if (control.WrapMode.HasValue)
            {
                control.ReportConfiguration.WrapMode = control.WrapMode.Value.Key;
            }
        }

        /// <summary>
        /// ANDs the current value with "no file name". Once a file name hides the configuration
        /// panel, clearing the name again does not bring the panel back.
        /// </summary>
        private static void OnReportDefinitionFileNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PdfReportViewer control = (PdfReportViewer)d;
            control.ShowConfiguration = control.ShowConfiguration && String.IsNullOrEmpty(control.ReportDefinitionFileName);
        }

        /// <summary>
        /// Removes every run of characters other than ASCII letters, digits, underscore, hyphen and
        /// whitespace. "Überblick: 2" becomes "berblick 2", and an all-symbol title becomes an
        /// empty string. Regex.Replace throws ArgumentNullException for a null title.
        /// </summary>
        private static string CleanFilename(string filename)
        {
            return Regex.Replace(filename, @"[^a-zA-Z0-9_\-\s]+", string.Empty);
        }

        /// <summary>
        /// Finds the first entry whose height and width both equal the configured values exactly.
        /// Assigns PaperSize only when a match exists and differs from the current selection, which
        /// avoids repeated change callbacks.
        /// </summary>
        private void UpdatePaperSize()
        {
            var foundPaperSize = this.PaperSizes.FirstOrDefault(p => p.Height == this.ReportConfiguration.PageHeight && p.Width == this.ReportConfiguration.PageWidth);
            if (foundPaperSize != null && this.PaperSize != foundPaperSize)
            {
                this.PaperSize = foundPaperSize;
            }
        }

        /// <summary>
        /// Uses First, so an orientation missing from PageOrientations throws
        /// InvalidOperationException. The key comparison avoids reassigning an equal selection.
        /// </summary>
        private void UpdatePageOrientation()
        {
            var foundPageOrientation = this.PageOrientations.First(p => p.Key == this.ReportConfiguration.PageOrientation);
            if (!this.PageOrientation.HasValue || this.PageOrientation.Value.Key != foundPageOrientation.Key)
            {
                this.PageOrientation = foundPageOrientation;
            }
        }

        /// <summary>
        /// Mirrors UpdatePageOrientation: it throws if the wrap mode is not listed, and it assigns
        /// only when the key differs.
        /// </summary>
        private void UpdateWrapMode()
        {
            var foundWrapMode = this.WrapModes.First(p => p.Key == this.ReportConfiguration.WrapMode);
            if (!this.WrapMode.HasValue || this.WrapMode.Value.Key != foundWrapMode.Key)
            {
                this.WrapMode = foundWrapMode;
            }
        }

        /// <summary>
        /// Two validation gates come first: the configuration's own error text, then any validation
        /// error on this control. Either one shows a message and stops before the part is marked
        /// busy.
        /// </summary>
        private void LoadReport()
        {
            if (!string.IsNullOrEmpty(ReportConfiguration.Error))
            {
                ErrorDialog.ShowMessage(ReportConfiguration.Error);
                return;
            }

            var validationError = Validator.Error(this);
            if (validationError != null)
            {
                ErrorDialog.ShowMessage(validationError.ErrorContent.ToString());
                return;
            }

            if (this.pdfViewer == null)
            {
                return;
            }

            // The builder, the viewer configuration fields and the dependency property values are
            // all copied into locals here on the UI thread. Dependency properties can only be read
            // on the dispatcher thread, and the task below only touches these captured locals.
            this.AddJob();
            var reportBuilder = new ReportBuilder(this.DataContextConnection.DataContext);
            var query = pdfReportViewerConfiguration.Query;
            var queryParams = pdfReportViewerConfiguration.QueryParameters;
            var list = pdfReportViewerConfiguration.List;
            var filterForm = pdfReportViewerConfiguration.FilterForm;
            var filterObject = pdfReportViewerConfiguration.FilterObject;
            var reportConfiguration = this.ReportConfiguration;
            var resultItems = this.ResultItems;
            var resultModelEntity = this.ResultModelEntity;
            var fullTextSearchValue = this.FullTextSearchValue;
            var advancedFilterValue = this.AdvancedFilterValue;
            // Resolved on the UI thread before the task starts, so a file read error is thrown
            // from here and is not seen by the fault continuation below.
            var reportDefinition = GetReportDefinition(ReportFormat.Pdf);
            Task.Factory.StartNewWithCulture(() =>
                    {
                        byte[] buffer;
                        // Uses the same item-based versus query-based choice as the RDL download
                        // and OpenReport.
                        if (resultItems != null && resultModelEntity != null)
                        {
                            buffer = reportBuilder.GetReport(
                                reportDefinition,
                                ReportFormat.Pdf,
                                query,
                                queryParams,
                                list,
                                filterForm,
                                filterObject,
                                reportConfiguration,
                                resultItems,
                                resultModelEntity,
                                fullTextSearchValue,
                                advancedFilterValue);
                        }
                        else
                        {
                            buffer = reportBuilder.GetReport(
                                reportDefinition,
                                ReportFormat.Pdf,
                                query,
                                queryParams,
                                list,
                                filterForm,
                                filterObject,
                                reportConfiguration,
                                fullTextSearchValue,
                                advancedFilterValue);
                        }
                        // The viewer belongs to the UI thread, so the document swap and the job
                        // removal are marshalled back through the Dispatcher.
                        this.Dispatcher.Invoke(() =>
                        {
                            // Only an existing document has a zoom worth keeping. On the first
                            // load, scaleFactor keeps its previous value, which starts at 1.0.
                            if (this.pdfViewer.DocumentSource != null)
                            {
                                //Capture the existing zoom level
                                scaleFactor = this.pdfViewer.ScaleFactor;
                            }
                            // The viewer reads the PDF from an in-memory stream over the rendered
                            // bytes, so no temp file is created for the preview.
                            this.pdfViewer.DocumentSource = new PdfDocumentSource(new MemoryStream(buffer));

                            this.RemoveJob();
                        });
                    }).ContinueWith(
                    t =>
                    {
                        // Runs only when the task faulted, on the synchronisation context captured
                        // when LoadReport was called on the UI thread, so the dialog can be shown
                        // directly. The faulting exception is taken from the AggregateException's
                        // InnerException.
                        var error = t.Exception.InnerException;
                        Logger.Write(LogLevel.Error, error);
                        // Show modal error dialog, to allow user to correct mistake immediately
                        ErrorDialog.ShowErrorMessage(error);
                        // Balances the AddJob taken before the task started. On success, the
                        // Dispatcher callback does this instead.
                        this.RemoveJob();
                    },
                        CancellationToken.None,
                        TaskContinuationOptions.OnlyOnFaulted,
                        TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Export runs synchronously on the UI thread. The part is marked busy and DoEvents is
        /// called before the work starts. Both the success path and the catch path call RemoveJob,
        /// and any failure is shown to the user and logged.
        /// </summary>
        private void OpenReport(ReportFormat format)
        {
            this.AddJob();
            this.DoEvents();
            try
            {
                var reportDefinition = GetReportDefinition(format);
                // The same two-way choice as in LoadReport: result items plus a model entity
                // select the overload that forwards them and both search values.
                if (this.ResultItems != null && this.ResultModelEntity != null)
                {
                    OpenReport(this.DataContextConnection.DataContext,
                        this.pdfReportViewerConfiguration,
                        this.ReportConfiguration,
                        format, 
                        reportDefinition,
                        ResultItems, 
                        this.ResultModelEntity, 
                        this.FullTextSearchValue, 
                        this.AdvancedFilterValue);
                }
                else
                {
                    OpenReport(this.DataContextConnection.DataContext,
                        this.pdfReportViewerConfiguration,
                        this.ReportConfiguration,
                        format, 
                        reportDefinition);
                    
                }
                this.RemoveJob();
            }
            catch (Exception exc)
            {
                ErrorDialog.ShowErrorMessage(exc);
                DaldaVia.Common.Logger.Write(LogLevel.Error, exc);
                this.RemoveJob();
            }
        }

        /// <summary>
        /// Returns the explicit definition if one is set, otherwise the file contents, otherwise
        /// null. A failed file read is replaced by a generic exception, so the original error and
        /// path are not passed on to the caller.
        /// </summary>
        private string GetReportDefinition(ReportFormat format)
        {
            string reportDefinition = null;
            if (!string.IsNullOrEmpty(this.ReportDefinition))
            {
                reportDefinition = this.ReportDefinition;
            }
            else if (!string.IsNullOrEmpty(this.ReportDefinitionFileName))
            {
                try
                {
                    reportDefinition = File.ReadAllText(this.ReportDefinitionFileName);
                }
                catch (Exception)
                {
                    throw new Exception("Report definition file could not be read.");
                }
            }

            return reportDefinition;
        }

        /// <summary>
        /// Keeps the selectors in step when the configuration is changed elsewhere. Width and
        /// height changes both go through UpdatePaperSize, which only selects an entry once both
        /// sides match.
        /// </summary>
        private void ReportConfiguration_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PageWidth" || e.PropertyName == "PageHeight")
            {
                this.UpdatePaperSize();
            }
            else if (e.PropertyName == "PageOrientation")
            {
                this.UpdatePageOrientation();
            }
            else if (e.PropertyName == "WrapMode")
            {
                this.UpdateWrapMode();
            }
        }

        /// <summary>
        /// Fires for every new document, including the first one, and reapplies the zoom that
        /// LoadReport saved before the swap.
        /// </summary>
        private void PdfViewer_DocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            this.pdfViewer.ScaleFactor = scaleFactor;
        }

        private void TileView_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // By default, the mouse-wheel in the tile-view causes the items in the tile-view to change to a different page, this behaviour is not wanted, so the mouse wheel event is not handled
            e.Handled = false;
        }

        /// <summary>
        /// The viewer's find command is called directly with the typed text as its parameter.
        /// Marking the key handled keeps Enter from also reaching the part's refresh handler.
        /// </summary>
        private void FindTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var control = sender as TextBox;
            if (control != null && e.Key == Key.Return)
            {
                if (e.Key == Key.Return)
                {
                    // Execute find, bypass not being able to use binding with argument
                    this.pdfViewer.CommandDescriptors.FindCommandDescriptor.Command.Execute(control.Text);
                    e.Handled = true;
                }
            }
        }

        private void CurrentPageTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            var control = sender as TextBox;
            if (control != null && e.Key == Key.Return)
            {
                var expression = control.GetBindingExpression(TextBox.TextProperty);
                // This commits the typed page number to its binding source on Enter. The event is
                // marked handled, so it does not bubble to the part's Enter handler.
                expression.UpdateSource();
                e.Handled = true;
            }
        }
    }
}
