/*
 * Base for editors that edit an entity view's configuration markup as plain text. Setting
 * EntityView loads the markup into a new document whose edits set HasChanges. Prepare binds the
 * connection and decides whether saving is allowed. Save finds or creates the view by name in the
 * writable model, writes the type name and markup, then saves and refreshes the model and notifies
 * listeners. The derived editors only pass the configuration type and a default title.
 */
using System;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using DaldaVia.Common;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Events;
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// Editor of an entity view (a list or a form): the view's markup is edited as text; Save
    /// stores it into the writable model of a server context and refreshes the model.
    /// </summary>
    public abstract class EntityViewEditorViewModel : DocumentViewModel
    {
        /// <summary>
        /// Its full name is stamped on every saved view. The localization editor compares TypeName
        /// with List and Form to sort views into groups.
        /// </summary>
        private readonly Type configurationType;
        private EntityView entityView;

        protected EntityViewEditorViewModel(Type configurationType, string title)
        {
            this.configurationType = configurationType;
            this.Title = title;
            this.ConfigurationDocument = new TextDocument();
            this.SaveCommandBinding = new CommandBinding(ApplicationCommands.Save, (o, e) => this.Save(), (o, e) => { e.CanExecute = this.HasChanges && this.IsWriteable; });
        }

        public CommandBinding SaveCommandBinding { get; private set; }

        public bool IsWriteable { get; private set; }

        public TextDocument ConfigurationDocument { get; private set; }

        public EntityView EntityView
        {
            get { return this.entityView; }
            set
            {
                this.entityView = value;
                // The markup is passed to the constructor, so loading it raises no TextChanged.
                // The handler is attached to each new document.
                this.ConfigurationDocument = new TextDocument(value.ConfigurationMarkup);
                this.ConfigurationDocument.TextChanged += (o, e) => { this.HasChanges = true; };
                this.Title = value.Name;
                this.OnPropertyChanged("EntityView");
                this.OnPropertyChanged("ConfigurationDocument");
            }
        }

        /// <summary>
        /// Only server contexts (database and server connections, as in the object explorer) save.
        /// </summary>
        public void Prepare(DataContextConnection dcc)
        {
            this.DataContextConnection = dcc;
            // Only database and server connections may save. Any other connection leaves the Save
            // binding disabled.
            this.IsWriteable = dcc.ConnectionType == ConnectionType.Database || dcc.ConnectionType == ConnectionType.Server;
        }

        public override void Save()
        {
            // With no view loaded or no write access, Save does nothing, even when called
            // directly.
            if (!this.IsWriteable || this.EntityView == null)
            {
                return;
            }

            try
            {
                var context = this.DataContextConnection.FullDataContext;
                var model = context.GetWritableModel();
                EntityView view;
                // A view missing from the writable model is created there. It takes the edited
                // view's name, its friendly name or else the name, and the writable model's own
                // entity with the same target name.
                if (!model.EntityViews.TryGetValue(this.EntityView.Name, out view))
                {
                    view = new EntityView { Name = this.EntityView.Name, InvariantFriendlyName = this.EntityView.InvariantFriendlyName ?? this.EntityView.Name, TargetEntity = model.Entities[this.EntityView.TargetEntity.Name] };
                    model.EntityViews.Add(view);
                }

                // Both values are overwritten on existing views too. Saving from the list editor,
                // for example, always stamps the List type name.
                view.TypeName = this.configurationType.ToString();
                view.ConfigurationMarkup = this.ConfigurationDocument.Text;

                context.SaveModel(model);
                context.RefreshModel();

                EventAggregator.Instance.GetEvent<ViewsChangedEvent>().Publish(null);
                EventAggregator.Instance.GetEvent<ModelUpdatedEvent>().Publish(this.DataContextConnection.DataContext.Model);
                // Cleared only after saving, refreshing and publishing all succeed. On an
                // exception the error is logged and shown, and Save stays enabled.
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
