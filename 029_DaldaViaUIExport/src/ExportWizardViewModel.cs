/*
 * Backs the export wizard page for choosing a template and destination. The constructor loads the
 * last destination, template path and template flag from application settings, and two commands
 * let the user pick files through dialogs. Validate does the real work, and only when it is called
 * with the ExportWizardChooseTemplate type. It turns the destination into an .xlsx path, asks
 * before overwriting an existing file, falls back to a temporary file when no destination is
 * given, and checks the template against the first object to export. Each failing step puts its
 * message in Error and returns before any settings are written.
 */
namespace DaldaVia.UI.Export
{
    #region Using Directives

    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using DaldaVia.Data;
    using DaldaVia.Data.Export.Excel;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Commands;
    using DaldaVia.UI.Export.Properties;
    using DaldaVia.Windows.Controls.Wizard;
    using Environment = System.Environment;

    #endregion

    /// <summary>
    /// ViewModel for the export wizard actions.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ExportWizardViewModel : WizardContentViewModel
    {
        #region Private fields

        private bool useTemplate;
        private string templatePath;
        private string destinationPath;
        /// <summary>
        /// Set to true only by Validate when it generates a temporary destination, and while true
        /// the destination is not written back to settings.
        /// </summary>
        private bool isTemporaryPath;
        private string error;
        private IEnumerable<EntityObject> entityObjects; // Objects to export in this run.

        /// <summary>
        /// Limits both how many stored entries are read and how long the saved recently-used
        /// template list can be.
        /// </summary>
        private const int MaxRecentlyUsedTemplates = 5;

        #endregion

        #region Ctor.

        /// <summary>
        /// Assigns the backing fields directly, so no change notifications are raised during
        /// construction.
        /// </summary>
        public ExportWizardViewModel()
        {
            this.destinationPath = DaldaViaApplication.Current.ApplicationSettings.ExportDestination;
            this.templatePath = DaldaViaApplication.Current.ApplicationSettings.ExportTemplate;
            this.useTemplate = DaldaViaApplication.Current.ApplicationSettings.ExportUseTemplate;

            // The command can always run, and TemplatePath changes only when the user confirms the
            // open dialog.
            this.BrowseTemplatePathCommand = new DelegateCommand<object>(
                o => true,
                o =>
                    {
                        var dlg = new OpenFileDialog
                                      {
                                          Title = Resources.ExportWizard_ChooseTemplate,
                                          FileName = this.TemplatePath,
                                          CheckPathExists = true,
                                          DefaultExt = ".xlsx",
                                          Filter = Resources.ExportWizard_XLSXPathFilter,
                                          InitialDirectory =
                                              Environment.GetFolderPath(
                                                  Environment.SpecialFolder.Personal)
                                      };

                        // ShowDialog returns a nullable bool, and only an explicit true counts as
                        // a confirmed choice.
                        var result = dlg.ShowDialog();
                        if (result.HasValue && result.Value)
                            this.TemplatePath = dlg.FileName;
                    });

            // This dialog has its own overwrite prompt, while Validate asks separately whenever
            // the chosen file already exists.
            this.BrowseDestinationPathCommand = new DelegateCommand<object>(
                o => true,
                o =>
                {
                    var dlg = new SaveFileDialog
                    {
                        Title = Resources.ExportWizard_ChooseDestinationFile,
                        FileName = this.DestinationPath,
                        CheckPathExists = true,
                        CreatePrompt = false,
                        DefaultExt = ".xlsx",
                        Filter = Resources.ExportWizard_XLSXPathFilter,
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        OverwritePrompt = true
                    };

                    var result = dlg.ShowDialog();
                    if (result.HasValue && result.Value)
                        this.DestinationPath = dlg.FileName;
                });
        }

        #endregion

        /// <summary>
        /// Gets the browse template path command.
        /// </summary>
        public DelegateCommand<object> BrowseTemplatePathCommand { get; private set; }

        /// <summary>
        /// Gets the browse destination path command.
        /// </summary>
        public DelegateCommand<object> BrowseDestinationPathCommand { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use the template file.
        /// </summary>
        public bool UseTemplate
        {
            get { return this.useTemplate; }
            // Like the other setters, this raises a change notification on every assignment, even
            // when the value is unchanged.
            set { this.useTemplate = value; this.OnPropertyChanged("UseTemplate"); }
        }

        /// <summary>
        /// Gets or sets the template path.
        /// </summary>
        public string TemplatePath
        {
            get { return this.templatePath; }
            set { this.templatePath = value; this.OnPropertyChanged("TemplatePath"); }
        }

        /// <summary>
        /// Gets or sets the destination path.
        /// </summary>
        public string DestinationPath
        {
            get { return this.destinationPath; }
            set { this.destinationPath = value; this.OnPropertyChanged("DestinationPath"); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the destination is a temporarily created path.
        /// </summary>
        public bool IsTemporaryPath
        {
            get { return this.isTemporaryPath; }
            set { this.isTemporaryPath = value; this.OnPropertyChanged("IsTemporaryPath"); }
        }

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        public override string Error
        {
            // Validate reports failures through this property, and it holds an empty string after
            // a run that passes.
            get { return this.error; }
            set { this.error = value; this.OnPropertyChanged("Error"); }
        }

        /// <summary>
        /// Gets or sets the EntityObjects to process (export).
        /// </summary>
        public IEnumerable<EntityObject> EntityObjects
        {
            get
            {
                return this.entityObjects;
            }

            set
            {
                this.entityObjects = value;
                // Also raises a change notification for EntityObjectsCount, so bound counts
                // refresh when the set of objects is replaced.
                this.OnPropertyChanged("EntityObjects");
                this.OnPropertyChanged("EntityObjectsCount");
            }
        }

        /// <summary>
        /// Returns an empty string for every column, so no per-property errors are reported, and
        /// failures surface only through Error.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Only the ExportWizardChooseTemplate type triggers any checks, and for any other type
        /// Validate just clears Error.
        /// </summary>
        public override void Validate(Type type)
        {
            // Clears the previous result first, so an earlier failure doesn't linger once the
            // checks pass.
            this.Error = string.Empty;

            if (type == typeof(ExportWizardChooseTemplate))
            {
                // Ensure we have the extension.
                if (!string.IsNullOrEmpty(this.DestinationPath) && System.IO.Path.GetExtension(this.DestinationPath).ToLowerInvariant() != ".xlsx")
                    this.DestinationPath = this.DestinationPath + ".xlsx";

                // Check if file exists.
                if (System.IO.File.Exists(this.DestinationPath))
                {
                    // Ask question.
                    bool confirmed = false;
                    // The prompt runs synchronously on the Dispatcher's thread, and confirmed is
                    // set only by the Closed callback. If that callback hasn't set it to true by
                    // the time the code below reads it, the step fails and nothing is saved.
                    this.Dispatcher.Invoke(new System.Action(() =>
                        Telerik.Windows.Controls.RadWindow.Confirm(new Telerik.Windows.Controls.DialogParameters
                                                                       {
                                                                           Header = Resources.ExportWizard_FileExistsOverwriteTitle,
                                                                           Content = string.Format(Resources.ExportWizard_FileExistsOverwrite, this.DestinationPath),
                                                                           Closed = (o, e) => { confirmed = (e.DialogResult.HasValue && e.DialogResult.Value); }
                                                                       })));

                    // If no, then error.
                    if (!confirmed)
                    {
                        // Returns before the temporary-path fallback, the template check and any
                        // settings changes.
                        this.Error = Export.Properties.Resources.ExportWizard_ChooseAnotherDestination;
                        return;
                    }
                }

                // Ensure destination path.
                if (string.IsNullOrEmpty(this.DestinationPath) || this.DestinationPath == ".xlsx")
                {
                    // Covers an empty destination and a bare ".xlsx", which GetExtension leaves
                    // unchanged above. For example, "report" has already become "report.xlsx" by
                    // this point and is not replaced, while "" becomes a new temporary file name
                    // followed by ".xlsx".
                    this.DestinationPath = System.IO.Path.GetTempFileName() + ".xlsx";
                    this.IsTemporaryPath = true;
                }

                // Check if template is valid.
                string templateFile = this.UseTemplate ? this.TemplatePath : null;
                // The template is checked only when there is at least one object to export, and
                // only the first object's Entity is used. Any exception other than
                // ExcelExporterException propagates out of Validate.
                if (this.EntityObjects != null && this.EntityObjects.Count() > 0)
                {
                    try
                    {
                        if (this.UseTemplate)
                            XlsxExporter2.CheckTemplate(templateFile, this.EntityObjects.First().Entity);
                    }
                    catch (ExcelExporterException ex)
                    {
                        // The exporter's message is shown as the wizard error, and the settings
                        // are left untouched.
                        this.Error = ex.Message;
                        return;
                    }
                }

                // Adjust recently used export templates.
                if (this.UseTemplate)
                {
                    // With no stored list, the branch below starts a new list that holds only the
                    // current template.
                    if (DaldaViaApplication.Current.ApplicationSettings.RecentlyUsedExportTemplates != null)
                    {
                        // The current path goes first, then at most five earlier entries; Union
                        // drops duplicates, so reusing a template moves it to the front. The
                        // result holds at most five entries.
                        var recentTemplates = new[] { this.TemplatePath }.Union(DaldaViaApplication.Current.ApplicationSettings.RecentlyUsedExportTemplates.Take(MaxRecentlyUsedTemplates)).Take(MaxRecentlyUsedTemplates);
                        // For example, with a stored list A, B, C, D, E and a current template F,
                        // the result is F, A, B, C, D, so E is dropped.
                        DaldaViaApplication.Current.ApplicationSettings.RecentlyUsedExportTemplates = recentTemplates.ToArray();
                    }
                    else
                    {
                        // This seeds the list with one entry, and later runs grow it up to
                        // MaxRecentlyUsedTemplates entries.
                        DaldaViaApplication.Current.ApplicationSettings.RecentlyUsedExportTemplates = new[] { this.TemplatePath };
                    }
                }

                // Save destination path if not temporary path.
                if (!this.IsTemporaryPath)
                    DaldaViaApplication.Current.ApplicationSettings.ExportDestination = this.destinationPath;

                // Save template path.
                DaldaViaApplication.Current.ApplicationSettings.ExportTemplate = this.templatePath;
                // The template path and flag are saved even when UseTemplate is false, so the next
                // wizard run restores both.
                DaldaViaApplication.Current.ApplicationSettings.ExportUseTemplate = this.useTemplate;

                // Save app settings.
                this.Dispatcher.Invoke((Action)(() => DaldaViaApplication.Current.ApplicationSettings.Save()));
            }
        }

        /// <summary>
        /// Adds nothing to the base cancel behaviour, and none of the page's state or settings are
        /// reset here.
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
        }
    }
}
