/*
 * Backs the editor that sets one culture's fallback culture. Prepare chooses the source: database
 * and server connections load a writable model copy on a background task, and any other connection
 * uses the shared model read-only. Whenever Culture or WriteableModel is set, the culture with the
 * same name is looked up in that model and becomes WritableCulture, which pulls its stored
 * fallback into FallbackCulture; every other culture is offered as a fallback. Save writes the
 * chosen fallback back, saves and refreshes the model and publishes the update, and
 * OnModelHasChanged reloads the copy while keeping a pending edit.
 */
using System;
using System.Linq;
using DaldaVia.UI.Common;
using DaldaVia.Data.DataModel;
using System.Windows;
using DaldaVia.UI.Modules.Administration.Events;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DaldaVia.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using System.ComponentModel.Composition;
using Telerik.Windows.Controls;
using DaldaVia.Windows.Controls;
using DaldaVia.UI.Common.Modularity;

namespace DaldaVia.UI.Modules.Administration {
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class CultureViewModel : DocumentViewModel {

        private Model writeableModel;

        /// <summary>
        /// Holds every culture of the current model except the edited one, sorted by
        /// InvariantFriendlyName, so with three cultures it holds the other two.
        /// </summary>
        public ObservableCollection<Culture> AvailableFallbackCultures { get; private set; }

        public Model WriteableModel {
            get { return writeableModel; }
            set {
                writeableModel = value;
                // This lookup runs even when IsWriteable is false, so a read-only model also fills
                // WritableCulture. The culture is matched by Name, not by reference, and if no
                // culture of that name exists, WritableCulture and the list keep their earlier
                // values.
                if (WriteableModel != null && Culture != null) {
                    Culture newCulture = null;
                    if (WriteableModel.Cultures.TryGetValue(Culture.Name, out newCulture)) {
                        WritableCulture = newCulture;
                        AvailableFallbackCultures.Clear();
                        WriteableModel.Cultures.Where(c => c != newCulture).OrderBy(c => c.InvariantFriendlyName).ToList().
                            ForEach(
                                c => {
                                    AvailableFallbackCultures.Add(c);
                                });
                    }
                }
                OnPropertyChanged("WriteableModel");
            }
        }

        private Culture culture;
        private Culture writableCulture;

        public Culture WritableCulture {
            get { return writableCulture; }
            set {
                writableCulture = value;
                OnPropertyChanged("WritableCulture");
                // Copying the stored fallback sets HasChanges whenever it differs from the current
                // FallbackCulture, which is why the loaders reset HasChanges afterwards.
                FallbackCulture = writableCulture.FallbackCulture;
            }
        }

        private Culture fallbackCulture;
        private bool isWriteable;

        public bool IsWriteable {
            get { return isWriteable; }
            private set { isWriteable = value; OnPropertyChanged("IsWriteable"); }
        }

        public Culture Culture {
            get { return culture; }
            set {
                this.culture = value;
                if (this.culture != null) {
                    // Unlike the WriteableModel setter, this lookup runs only in writable mode.
                    // While the background load is still running WriteableModel is null, and the
                    // same lookup happens once the load assigns it.
                    if (IsWriteable) {
                        Culture c = null;
                        if (WriteableModel != null && WriteableModel.Cultures.TryGetValue(Culture.Name, out c)) {
                            WritableCulture = c;
                            AvailableFallbackCultures.Clear();
                            WriteableModel.Cultures.Where(wc => wc != c).OrderBy(wc => wc.InvariantFriendlyName).ToList().
                            ForEach(
                                wc => {
                                    AvailableFallbackCultures.Add(wc);
                                });
                        }
                    }
                    Title = this.culture.InvariantFriendlyName;
                }
                OnPropertyChanged("Culture");
            }
        }

        public Culture FallbackCulture {
            get { return fallbackCulture; }
            set {
                if (fallbackCulture != value) {
                    fallbackCulture = value;
                    OnPropertyChanged("FallbackCulture");

                    HasChanges = true;
                }
            }
        }

        private void Validate() {
            HasChanges = true;
            OnPropertyChanged("Error");
            OnPropertyChanged("IsValid");
        }

        public CultureViewModel() {
            AvailableFallbackCultures = new ObservableCollection<Culture>();
            this.Title = Properties.Resources.CultureEditor_NewCulture;
            // Lets the editor close when its culture is deleted; OnClosed drops the subscription.
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Subscribe(OnDeleted);
        }


        public event EventHandler TriggerClose;


        public void Prepare(DataContextConnection dcc) {
            DataContextConnection = dcc;
            // Only server contexts (database and server connections) load a writable model.
            // Every other connection edits nothing and shows the shared model read-only.
            if (DataContextConnection.ConnectionType == ConnectionType.Database || DataContextConnection.ConnectionType == ConnectionType.Server) {
                // The job entry is removed either in the UI callback on success or by the fault
                // continuation, which runs on the synchronization context captured when Prepare is
                // called.
                AddJob(Properties.Resources.LoadingModel);
                Task.Factory.StartNew(() => {
                    // Load model
                    Model model = DataContextConnection.FullDataContext.GetWritableModel();

                    // Continue on UI thread
                    Dispatcher.Invoke(new Action(() => {
                        WriteableModel = model;
                        // Clears the flag that was set while WritableCulture copied its fallback,
                        // so a fresh load does not count as an edit.
                        HasChanges = false;

                        RemoveJob(Properties.Resources.LoadingModel);
                    }));
                }).ContinueWith(t => {
                    RemoveJob(Properties.Resources.LoadingModel);
                    // The task's AggregateException wraps the load failure; its inner exception is
                    // what gets logged and shown.
                    Exception ex = t.Exception.InnerException;
                    Logger.Write(LogLevel.Error, ex);
                    ErrorDialog.ShowErrorMessage(ex);
                }, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
                // Default to writable
                IsWriteable = true;
            }
            else {
                // The shared model is assigned directly, but IsWriteable false keeps both Save and
                // the command's CanExecute from acting.
                WriteableModel = DataContextConnection.DataContext.Model;
                IsWriteable = false;
            }
        }

        public override void OnClosed() {
            base.OnClosed();
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Unsubscribe(OnDeleted);
        }

        public void OnDeleted(Tuple<Guid, DataContextConnection> element) {
            // Both the element id and the connection must match, so deleting an element with the
            // same id through another connection leaves this editor open.
            if (Culture != null && Culture.ElementGuid == element.Item1 && element.Item2 == DataContextConnection) {
                TriggerClose(this, new EventArgs());
            }
        }

        public override void Save() {
            base.Save();
            // IsSaving blocks a second save while one is in progress, and a read-only or unchanged
            // editor saves nothing.
            if (isWriteable && HasChanges && WritableCulture != null && !IsSaving) {
                try {
                    // Only application-specific cultures receive the new fallback; for any other
                    // ownership the model is still saved without it.
                    if (WritableCulture.Ownership == Ownership.ApplicationSpecific) {
                        WritableCulture.SetFallbackCulture(FallbackCulture);
                    }
                    // The culture's own Error is checked after the fallback is applied, and any
                    // error stops the save with a message.
                    if (!String.IsNullOrEmpty(WritableCulture.Error)) {
                        ErrorDialog.ShowErrorMessage(Properties.Resources.ActionEditor_ErrorTitle, WritableCulture.Error);
                        return;
                    }

                    SaveWithoutConfirm();
                }
                catch (Exception ex) {
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
        }

        protected void SaveWithoutConfirm() {
            // Make sure we know we're busy
            IsSaving = true;
            // Save, refresh and publish run in this order so other editors receive the refreshed
            // shared model; HasChanges is cleared only if all three succeed.
            try {
                // Save model
                DataContextConnection.FullDataContext.SaveModel(WriteableModel);
                // Refresh own copy
                DataContextConnection.FullDataContext.RefreshModel();

                // Refresh copies of other open editors
                // Our copy may also have changed if user set new default culture
                EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(DataContextConnection.DataContext.Model);

                HasChanges = false;
            }
            catch (InvalidOperationException ex) {
                // When the failure wraps another exception, the inner one is shown instead of the
                // wrapper.
                if (ex.InnerException != null) {
                    ErrorDialog.ShowErrorMessage(ex.InnerException);
                }
                else {
                    ErrorDialog.ShowErrorMessage(ex);
                }
            }
            catch (Exception ex) {
                ErrorDialog.ShowErrorMessage(ex);
            }
            // Done saving anyway
            IsSaving = false;
        }


        protected override void OnModelHasChanged() {
            base.OnModelHasChanged();
            // Do this delayed, so we don't have conflicts while saving from this editor
            Dispatcher.BeginInvoke(new Action(() => {
                if (IsWriteable) {
                    // Reloading resets FallbackCulture and sets HasChanges, so the earlier flag
                    // is kept and restored, and a pending fallback edit is reapplied.
                    bool wasChanged = HasChanges;
                    Culture pendingFallback = FallbackCulture;
                    // Example: with an unsaved fallback F, the reload resets FallbackCulture to
                    // the stored value. F is then looked up by name in the new copy and reapplied,
                    // and HasChanges stays true. If F's name no longer exists, the stored value
                    // stays; a pending null is reapplied as null.
                    WriteableModel = DataContextConnection.FullDataContext.GetWritableModel();
                    // This should not count as changes, because they are probably from this editor
                    if (!wasChanged) {
                        HasChanges = false;
                    }
                    else {
                        Culture restored = null;
                        if (pendingFallback == null || WriteableModel.Cultures.TryGetValue(pendingFallback.Name, out restored)) {
                            FallbackCulture = restored;
                        }
                    }
                }
                else {
                    WriteableModel = DataContextConnection.DataContext.Model;
                }
            }));
        }

        protected override string Validate(string property) {
            // No property reports a validation error here; culture errors surface during Save
            // through WritableCulture.Error.
            return string.Empty;
        }
    }
}
