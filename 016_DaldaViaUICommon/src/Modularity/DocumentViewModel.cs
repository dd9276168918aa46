/*
 * Acts as a document-tab view model that MEF exports as non-shared, so each import gets a new
 * instance. The constructor subscribes to ModelUpdatedEvent, and OnClosed unsubscribes. When the
 * connection's model reports a LocalModelVersion above the one recorded, the new version is stored
 * and the OnModelHasChanged hook runs for subclasses. TabTitle is derived from the connection
 * name, Title and HasChanges, and each of these setters also raises TabTitle so the bound tab
 * header refreshes.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Events;

namespace DaldaVia.UI.Common.Modularity
{
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public class DocumentViewModel : ViewModel
    {
        #region Private Fields

        private DataContextConnection dataContextConnection;
        /// <summary>
        /// The model version this document last reacted to; it is compared against each update to
        /// skip events that bring nothing newer.
        /// </summary>
        private int localModelVersion;
        private bool hasChanges;
        private string title;
        private bool isSaving;

        #endregion Private Fields

        #region Constructors

        public DocumentViewModel()
        {
            EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Subscribe(ModelUpdated);
        }

        #endregion Constructors

        #region Public Properties

        public DataContextConnection DataContextConnection
        {
            get { return this.dataContextConnection; }
            set
            {
                if (this.dataContextConnection != value)
                {
                    this.dataContextConnection = value;

                    this.OnPropertyChanged("DataContextConnection");
                    this.OnPropertyChanged("TabTitle");

                    // A connection is initialised on assignment if it is not already, so its
                    // DataContext and Model can be read on the next line.
                    if (!this.DataContextConnection.Initialized)
                    {
                        this.DataContextConnection.Initialize(true, false);
                    }
                    // Records a baseline, so only updates after the connection was assigned call
                    // OnModelHasChanged.
                    this.localModelVersion = this.DataContextConnection.DataContext.Model.LocalModelVersion;
                }
            }
        }

        public string Title
        {
            get { return this.title; }
            set
            {
                this.title = value;

                this.OnPropertyChanged("Title");
                this.OnPropertyChanged("TabTitle");
            }
        }

        public string TabTitle
        {
            get
            {
                if (this.DataContextConnection == null)
                {
                    // With no connection, Title "Plan" and HasChanges true, the tab shows "Plan*";
                    // with a connection, underscores are doubled, as the comment below explains.
                    return this.Title + (this.HasChanges ? "*" : string.Empty);
                }

                // Added replace for removing issues with single "_" characters,
                // since this makes the selection indicator disappear in the (Line)RadPaneGroup.
                // This made it impossible to switch between documents of the same paneGroup.
                return (this.DataContextConnection.Name + " - " + this.Title + (this.HasChanges ? "*" : string.Empty)).Replace("_", "__");
            }
        }
        public bool HasChanges
        {
            get { return this.hasChanges; }
            set
            {
                this.hasChanges = value;

                this.OnPropertyChanged("HasChanges");
                this.OnPropertyChanged("TabTitle");
            }
        }

        /// <summary>
        /// Determines if the document is currently being saved.
        /// </summary>
        public bool IsSaving
        {
            get
            {
                return this.isSaving;
            }
            set
            {
                this.isSaving = value;
                // Sets the wait cursor for the whole application while saving, and clearing
                // IsSaving resets the override to null, whatever set it before.
                Mouse.OverrideCursor = this.isSaving ? Cursors.Wait : null;
                this.OnPropertyChanged("IsSaving");
            }
        }

        #endregion Public Properties

        #region Public Methods

        public void ModelUpdated(Model model)
        {
            // For example, with 3 recorded and the model at 5, the document stores 5 and notifies
            // once; a later event still at 5 does nothing.
            if (this.DataContextConnection != null && this.localModelVersion < this.DataContextConnection.DataContext.Model.LocalModelVersion)
            {
                this.localModelVersion = this.DataContextConnection.DataContext.Model.LocalModelVersion;

                this.OnModelHasChanged();
            }
        }

        public virtual void OnClosed()
        {
            // The Contains check means only a subscribed handler is unsubscribed, so OnClosed may
            // run more than once.
            if (EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Contains(ModelUpdated))
            {
                EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Unsubscribe(ModelUpdated);
            }
        }

        /// <summary>
        /// Does nothing here. DocumentView.OnClosing relies on overrides clearing HasChanges before
        /// it closes after a save.
        /// </summary>
        public virtual void Save()
        {
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Hook called from ModelUpdated only when the model version has increased.
        /// </summary>
        protected virtual void OnModelHasChanged()
        {
        }

        #endregion Protected Methods
    }
}
