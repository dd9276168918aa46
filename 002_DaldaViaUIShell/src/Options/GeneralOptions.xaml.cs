/*
 * Supplies the General page of the options dialog, which edits the interface culture, the tracker
 * check flag and the two autorun entries. The page is exported to MEF and binds to its own model.
 * The model loads the relevant specific cultures asynchronously and, once loading completes,
 * preselects the current user's culture. It reads the tracker flag and the autorun states
 * synchronously. Save writes changes back to ApplicationSettings, to the autorun entries and to
 * the current user's database record, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DaldaVia.Common;
using DaldaVia.Data;
using DaldaVia.UI.Common.Options;
using DaldaVia.UI.Common;
using DaldaVia.Windows.Controls;
using Telerik.Windows.Controls;
using System.ServiceModel;
using DaldaVia.UI.Shell.Properties;

namespace DaldaVia.UI.Shell.Options
{
    /// <summary>
    /// Interaktionslogik für GeneralOptions.xaml
    /// </summary>
    [Export(typeof(OptionPage))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GeneralOptions : OptionPage
    {
        /// <summary>
        /// MEF passes in the model; because the model is exported NonShared, each page instance
        /// gets its own model, so unsaved edits are never shared between pages.
        /// </summary>
        [ImportingConstructor]
        public GeneralOptions(GeneralOptionsModel model)
        {
            this.Title = Properties.Resources.GeneralOptions_Title;
            this.Model = model;
            // The DataContext is assigned before InitializeComponent so that the bindings declared
            // in the XAML resolve against the model as soon as the elements are created.
            this.DataContext = model;

            this.InitializeComponent();
        }
    }

    /// <summary>
    /// Holds the editable state of the General page and persists it when Save is called.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GeneralOptionsModel : OptionPageModel
    {
        /// <summary>
        /// Stays null until the culture query completes; if the query fails it is never set.
        /// </summary>
        private IEnumerable<EntityObject> cultures;
        private EntityObject selectedCulture;
        private bool checkForSignalTracker;
        private bool startSignalTrackerAtLogin;
        private bool startDaldaViaUIAtLogin;

        public GeneralOptionsModel()
        {
            // Rows are collected here and published as one list on completion, so the binding sees
            // a single change instead of one per row.
            var cultures = new List<EntityObject>();

            // The query selects cultures that are both relevant and specific, ordered by English
            // name. ObserveOnDispatcher runs all three callbacks on the UI thread, so the list and
            // the property notifications are touched only there.
            DataContextConnections.Default.DataContext.SelectAsync("From C In APP_CultureInfo Where C.APP_IsRelevant = True And C.APP_IsSpecific = True Order By C.APP_CultureInfoEnglishName Select C")
             .ObserveOnDispatcher()
             .Subscribe(
                eo =>
                {
                    cultures.Add(eo);
                },
                ex =>
                {
                    // After an error the completion callback does not run, so Cultures stays null
                    // and no culture is selected.
                    ErrorDialog.ShowErrorMessage(ex);
                },
                () =>
                {
                    this.Cultures = cultures;
                    // Matching uses ObjectUuid, not reference equality. If the user has no
                    // culture, or its UUID is not in the list, SelectedCulture stays null.
                    var culture = DataContextConnections.Default.DataContext.Environment.CurrentUser.GetMember("APP_CultureInfo") as EntityObject;
                    if (culture != null)
                    {
                        this.SelectedCulture = Cultures.FirstOrDefault(c => c.ObjectUuid == culture.ObjectUuid);
                    }
                });

            // These values are set synchronously in the constructor, so they are already valid
            // before the culture list arrives.
            this.CheckForSignalTracker = DaldaViaApplication.Current.ApplicationSettings.CheckForSignalTracker;

            this.StartSignalTrackerAtLogin = MagicKeyHelper.GetAutorunState(IdentifierHelper.SignalTrackerKey);
            this.StartDaldaViaUIAtLogin = MagicKeyHelper.GetAutorunState(IdentifierHelper.DaldaViaUIKey);
        }

        public IEnumerable<EntityObject> Cultures
        {
            get
            {
                return this.cultures;
            }
            // Only the query's completion callback assigns this.
            private set
            {
                this.cultures = value;
                this.OnPropertyChanged("Cultures");
            }
        }

        public EntityObject SelectedCulture
        {
            get
            {
                return this.selectedCulture;
            }
            set
            {
                // There is no equality check, so every assignment raises PropertyChanged, even
                // when the value is the same.
                this.selectedCulture = value;
                this.OnPropertyChanged("SelectedCulture");
            }
        }

        public bool CheckForSignalTracker
        {
            get
            {
                return this.checkForSignalTracker;
            }
            set
            {
                this.checkForSignalTracker = value;
                this.OnPropertyChanged("CheckForSignalTracker");
            }
        }

        public bool StartSignalTrackerAtLogin
        {
            get
            {
                return this.startSignalTrackerAtLogin;
            }
            set
            {
                this.startSignalTrackerAtLogin = value;
                this.OnPropertyChanged("StartSignalTrackerAtLogin");
            }
        }

        public bool StartDaldaViaUIAtLogin
        {
            get
            {
                return this.startDaldaViaUIAtLogin;
            }
            set
            {
                this.startDaldaViaUIAtLogin = value;
                this.OnPropertyChanged("StartDaldaViaUIAtLogin");
            }
        }

        /// <summary>
        /// Returns true when the pending culture, the tracker flag or the user's stored culture
        /// changed. The autorun entries are written on every call but never affect the result.
        /// </summary>
        public override bool Save()
        {
            var optionsSaved = false;

            // The pending culture and the stored user culture are written only when a culture
            // is selected; the tracker flag and autorun entries are always written.
            if (this.SelectedCulture != null)
            {
                var culture = this.SelectedCulture.GetMember("APP_CultureInfoName") as string;
                // Skips storing a culture that is already pending, or already active with no other
                // culture pending, so Save reports no change when nothing differs.
                if (DaldaViaApplication.Current.ApplicationSettings.NewUICulture != culture && (DaldaViaApplication.Current.ApplicationSettings.CurrentUICulture != culture || !string.IsNullOrEmpty(DaldaViaApplication.Current.ApplicationSettings.NewUICulture)))
                {
                    // Example: with CurrentUICulture "de-DE" and "en-US" pending, selecting
                    // "de-DE" again stores "de-DE" as the pending culture, which replaces "en-US".
                    DaldaViaApplication.Current.ApplicationSettings.NewUICulture = culture;

                    optionsSaved = true;
                }
            }

                // The setting is written only when it differs, so an unchanged flag leaves
                // optionsSaved false.
                if (DaldaViaApplication.Current.ApplicationSettings.CheckForSignalTracker != this.CheckForSignalTracker)
                {
                    DaldaViaApplication.Current.ApplicationSettings.CheckForSignalTracker = this.CheckForSignalTracker;

                    optionsSaved = true;
                }

                // The autorun entry is enabled or disabled on every Save, whether or not the
                // checkbox changed.
                if (this.StartSignalTrackerAtLogin)
                {
                    MagicKeyHelper.EnableAutorun(IdentifierHelper.SignalTrackerKey, ProcessHelper.SignalTrackerCall);
                }
                else
                {
                    MagicKeyHelper.DisableAutorun(IdentifierHelper.SignalTrackerKey);
                }

                if (this.StartDaldaViaUIAtLogin)
                {
                    MagicKeyHelper.EnableAutorun(IdentifierHelper.DaldaViaUIKey, ProcessHelper.DaldaViaCall);
                }
                else
                {
                    MagicKeyHelper.DisableAutorun(IdentifierHelper.DaldaViaUIKey);
                }
                
            if (this.SelectedCulture != null)
            {
                // Save current user
                var user = DataContextConnections.Default.DataContext.SelectSingle("From U In APP_UserDetail.Include('APP_CultureInfo') Where U.APP_UserDetailUuid = @UserDetailUuid Select U", new List<DaldaVia.Data.QueryLanguage.QueryParameter>()
                    { new DaldaVia.Data.QueryLanguage.QueryParameter("@UserDetailUuid", DataContextConnections.Default.DataContext.Environment.CurrentUser.ObjectUuid) });
                // If no user record matches the current user's UUID, the stored culture is left
                // untouched.
                if (user != null)
                {
                    var savedCulture = (EntityObject)user.GetMember("APP_CultureInfo");
                    // A user with no saved culture counts as a change, so the selection is always
                    // stored in that case.
                    if (savedCulture == null || savedCulture.ObjectUuid != this.selectedCulture.ObjectUuid)
                    {
                        user.SetMember("APP_CultureInfo", this.SelectedCulture);
                        // The object is saved before the environment refresh so that the refreshed
                        // CurrentUser reflects the newly stored culture.
                        DataContextConnections.Default.DataContext.SaveObject(user);

                        // Update DataContextConnections - we switched culture
                        DataContextConnections.Default.DataContext.RefreshEnvironment();

                        optionsSaved = true;
                    }
                }
            }

            // This is true if any of the three tracked changes happened, even if a later step made
            // no change.
            return optionsSaved; 
        }
    }
}
