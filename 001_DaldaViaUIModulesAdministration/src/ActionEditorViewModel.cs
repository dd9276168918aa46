/*
 * Edits one model action, meaning its script text and its localized names. The Action setter loads
 * the source code into a new text document and adds the action's rows to the grid the view
 * assigned. Prepare ties the editor to a connection and decides whether saving is allowed. Save
 * writes the script into the writable model, then the user localizations, then notifies listeners.
 * Edits in either the document or the grid set HasChanges, which together with IsWriteable enables
 * the Save binding.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using DaldaVia.Common;
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.Localization.Default;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.UI.Modules.Administration.LocalizationGrid;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Editor of a model action: its script and its localizations. Save stores the script into the
    /// writable model of a server context (a new action is added to it) and the edited user
    /// localizations.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class ActionEditorViewModel : DocumentViewModel
    {
        private ModelAction action;
        /// <summary>
        /// True until the first successful save. While it is true, Save adds the edited action
        /// object itself instead of looking up an existing one by name.
        /// </summary>
        private bool isNew;

        public ActionEditorViewModel()
        {
            this.Title = Properties.Resources.ActionEditor_NewAction;
            this.SourceDocument = new TextDocument();
            // Save is enabled only when something was edited and the connection is a database or
            // server connection.
            this.SaveCommandBinding = new CommandBinding(ApplicationCommands.Save, (o, e) => this.Save(), (o, e) => { e.CanExecute = this.HasChanges && this.IsWriteable; });
        }

        public CommandBinding SaveCommandBinding { get; private set; }

        public bool IsWriteable { get; private set; }

        public TextDocument SourceDocument { get; private set; }

        /// <summary>
        /// The grid of the view, set by the view before Prepare.
        /// </summary>
        public LocalizationGridViewModel LocalizationGridViewModel { get; set; }

        public ModelAction Action
        {
            get { return this.action; }
            set
            {
                this.action = value;
                // Only a SourceCodeBinding carries script text. Save likewise writes text back
                // only into such a binding.
                var binding = value.Binding as SourceCodeBinding;
                // A new document replaces the old one, so the handler is attached to each new
                // document. The text goes to the constructor before any handler exists, so loading
                // does not set HasChanges.
                this.SourceDocument = new TextDocument(binding != null ? binding.SourceCode : null);
                this.SourceDocument.TextChanged += (o, e) => { this.HasChanges = true; };
                this.Title = value.Name;

                this.LocalizationGridViewModel.AddLocalizer(value);
                // Resets the grid's dirty state right after the action's rows are added, so that
                // only later edits count.
                this.LocalizationGridViewModel.ClearDirty();
                // Only this action's row is shown. If FindRow returns null, nothing is added to
                // the display.
                var row = this.LocalizationGridViewModel.FindRow(RowType.Action, value.Name);
                if (row != null)
                {
                    this.LocalizationGridViewModel.DisplayRoot.Add(row);
                }

                // SourceDocument's setter raises no notification, so both changes are announced
                // here and the editor binds to the new document.
                this.OnPropertyChanged("Action");
                this.OnPropertyChanged("SourceDocument");
            }
        }

        /// <summary>
        /// Only server contexts (database and server connections, as in the object explorer) save.
        /// A new action is added to the model on save; an existing one is looked up by name.
        /// </summary>
        public void Prepare(DataContextConnection dcc, bool isNew)
        {
            this.isNew = isNew;
            this.DataContextConnection = dcc;
            // Only database and server connections are writable. Any other connection opens
            // read-only, and the grid is locked to match.
            this.IsWriteable = dcc.ConnectionType == ConnectionType.Database || dcc.ConnectionType == ConnectionType.Server;

            var grid = this.LocalizationGridViewModel;
            grid.IsReadOnly = !this.IsWriteable;
            foreach (var culture in dcc.DataContext.Model.Cultures)
            {
                grid.Cultures.Add(new CultureColumn(culture.NonPrefixedName, culture.InvariantFriendlyName));
            }
            // Each model culture first becomes a column keyed by its non-prefixed name. The merged
            // application and user texts then fill those columns.
            grid.MergeLocalizer(DefaultLocalizationManager.GetApplicationLocalizations(dcc.FullDataContext), DefaultLocalizationManager.GetUserLocalizations(dcc.FullDataContext));
            // This handler only ever sets HasChanges to true. Save is what clears it, after
            // storing.
            grid.PropertyChanged += (o, e) => { if (e.PropertyName == "Dirty" && grid.Dirty) this.HasChanges = true; };
        }

        public override void Save()
        {
            // With a read-only connection or no action loaded, Save does nothing, even when it is
            // called directly rather than through the command binding.
            if (!this.IsWriteable || this.Action == null)
            {
                return;
            }

            try
            {
                var context = this.DataContextConnection.FullDataContext;
                var model = context.GetWritableModel();
                ModelAction writable = null;
                // An existing action is looked up by name in the writable model. If it is new, or
                // its name is missing there, the edited object itself is added. Example: a new
                // action is added on the first save, isNew becomes false, and the second save
                // finds it by name.
                if (!this.isNew)
                {
                    model.Actions.TryGetValue(this.Action.Name, out writable);
                }
                if (writable == null)
                {
                    writable = this.Action;
                    model.Actions.Add(writable);
                }

                // Without a SourceCodeBinding the model is still saved, but the script is
                // unchanged.
                var binding = writable.Binding as SourceCodeBinding;
                if (binding != null)
                {
                    binding.SourceCode = this.SourceDocument.Text;
                }

                context.SaveModel(model);
                context.RefreshModel();
                // Reset only after SaveModel and RefreshModel return without throwing. A failed
                // first save therefore tries to add the action again next time.
                this.isNew = false;

                // Only the user texts edited in the grid are stored. PrepareLocalizations then has
                // the connection's localizer take them up before listeners hear of the change.
                DefaultLocalizationManager.SaveDirtyUserLocalizations(context, this.LocalizationGridViewModel.UserSpecificLocalizer);
                this.LocalizationGridViewModel.ClearDirty();
                this.DataContextConnection.DataContext.Localizer.PrepareLocalizations(context);

                EventAggregator.Instance.GetEvent<ActionsChangedEvent>().Publish(null);
                EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(this.DataContextConnection.DataContext.Model);
                EventAggregator.Instance.GetEvent<LocalizationUpdatedEvent>().Publish(null);
                // Cleared last, so an exception anywhere above leaves Save enabled for a retry.
                this.HasChanges = false;
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.Error, ex);
                ErrorDialog.ShowErrorMessage(ex);
            }
        }
    }
}
