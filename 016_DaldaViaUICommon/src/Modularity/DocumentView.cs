/*
 * Hosts a document in a Telerik pane whose DataContext is its DocumentViewModel and whose Title is
 * bound to the model's TabTitle. OnClosing decides whether the pane may close, asking the user
 * first when the model is busy or has unsaved changes. OnClosed tears everything down: it closes
 * the model and any hosted ApplicationPart, clears the title binding, command bindings and
 * content, and removes a pane group left empty unless that group is tagged as the root. Assigning
 * a different model calls OnClosed on the previous one.
 */
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls;
using DaldaVia.UI.Common.Properties;

namespace DaldaVia.UI.Common.Modularity
{
    public class DocumentView : RadDocumentPane
    {
        #region Private Fields

        private DocumentViewModel _model;

        #endregion Private Fields

        #region Constructors

        public DocumentView()
        {
            this.Model = new DocumentViewModel();

            this.DataContext = this.Model;

            this.Initialize();
        }

        public DocumentView(DocumentViewModel model)
        {
            // _model is still null here, so the setter closes nothing and just stores the given
            // model.
            this.Model = model;

            this.DataContext = this.Model;

            this.Initialize();
        }

        #endregion Constructors

        #region Public Properties

        public DocumentViewModel Model
        {
            get { return _model; }
            set
            {
                // Assigning the same instance does nothing; a different one closes the old model,
                // which ends its ModelUpdatedEvent subscription.
                if (_model != value)
                {
                    if (_model != null)
                    {
                        this._model.OnClosed();
                    }


                    _model = value;
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        public virtual bool OnClosing()
        {
            // Starts as true, and each dialog branch resets it to false, so the pane stays open
            // unless the dialog's Closed callback sets result back to true.
            bool result = true;

            if (Model.IsBusy)
            {
                result = false;

                RadWindow.Confirm(new DialogParameters
                {
                    Header = Properties.Resources.DocumentView_CurrentlyBusyTitle,
                    Content = Properties.Resources.DocumentView_CurrentlyBusyDescription,
                    OkButtonContent = Properties.Resources.DocumentView_Close,
                    CancelButtonContent = Properties.Resources.DocumentView_DoNotClose,
                    Closed = (sender, e) =>
                    {
                        // OK means close, Cancel (false) keeps the pane open, and a missing dialog
                        // result is treated as close.
                        result = e.DialogResult.HasValue ? e.DialogResult.Value : true;
                    }
                });
            }
            else if (this.Model.HasChanges)
            {
                result = false;

                RadWindow.Confirm(new DialogParameters
                {
                    Header = Properties.Resources.DocumentView_SaveChangesTitle,
                    Content = Properties.Resources.DocumentView_SaveChangesDescription,
                    OkButtonContent = Properties.Resources.DocumentView_Save,
                    CancelButtonContent = Properties.Resources.DocumentView_DoNotSave,
                    Closed = (sender, e) =>
                    {
                        // Save closes the pane only if it cleared HasChanges; for example, a Save
                        // that leaves HasChanges true keeps the pane open. A dismissed dialog
                        // (null) keeps it open, and "do not save" closes it without saving.
                        if (e.DialogResult == true)
                        {
                            this.Model.Save();

                            result = !this.Model.HasChanges;
                        }
                        else if (e.DialogResult == null)
                        {
                            result = false;
                        }
                        else
                        {
                            result = true;
                        }
                    }
                });
            }

            return result;
        }

        public virtual void OnClosed()
        {
            this.RemoveFromParent();

            if (this._model != null)
            {
                this.Model.OnClosed();
                
            }
            // Sets the field rather than Model, so the setter does not call OnClosed on the model
            // a second time.
            this._model = null;

            ApplicationPart ap = Content as ApplicationPart;
            if (ap != null)
                ap.OnClosed();

            // Also removes the TabTitle binding set in Initialize.
            ClearValue(TitleProperty);

            this.DataContext = null;

            this.CommandBindings.Clear();

            this.Content = null;

            // Removes the group only once its last pane is gone and it is not tagged
            // "RootPaneGroup", so the root group survives as a drop target.
            if (this.PaneGroup != null && PaneGroup.Items.IsEmpty && (string)this.PaneGroup.Tag != "RootPaneGroup")
            {
                this.PaneGroup.RemoveFromParent();
            }
        }

        #endregion Public Methods

        #region Protected Methods

        protected void Initialize()
        {
            // The path is relative to DataContext, so Title follows whichever model the
            // constructor set as DataContext.
            this.SetBinding(TitleProperty, new Binding("TabTitle"));
        }

        #endregion Protected Methods
    }
}
