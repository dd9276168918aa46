/*
 * Edits one named set definition as a document. The definition comes in through
 * NamedSetDefinition, and Prepare picks either a writable model, loaded in the background for
 * database and server connections, or the read-only data context model. The NamedSetDefinition and
 * WriteableModel setters together resolve WriteableNamedSetDefinition, the instance whose Query
 * the editor loads and listens to. Query edits are validated by parsing them and checking them
 * against a model built from the data context model, and each change sets HasChanges to
 * IsWriteable. Save copies Query into the writable definition, persists the whole writable model,
 * refreshes it and publishes a ModelUpdatedEvent. The constructor subscribes to element-deletion
 * events so the editor can ask to be closed, and OnClosed unsubscribes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using System.ComponentModel.Composition;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DaldaVia.UI.Common;
using DaldaVia.Common;
using DaldaVia.Windows.Controls;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.UI.Common.Events;
using DaldaVia.UI.Modules.Administration.Properties;
using DaldaVia.UI.Modules.Administration.Events;



namespace DaldaVia.UI.Modules.Administration
{
    /// <summary>
    /// View model for the NamedSetDefinition editor.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NamedSetDefinitionEditorViewModel : UI.Common.Modularity.DocumentViewModel
    {

        # region fields

        private string error = string.Empty;

        /// <summary>
        /// Backing field for Query; holds the text being edited, which reaches the writable
        /// definition only through ExecuteQuery or Save.
        /// </summary>
        private string query;
        
        private bool modelHasChanged;

        /// <summary>
        /// Holds the writable model fetched for database or server connections, or the data
        /// context's own model for other connections; assign it through WriteableModel so the
        /// definition is resolved against it.
        /// </summary>
        private Data.DataModel.Model writeableModel;

        private NamedSetDefinition namedSetDefinition;

        /// <summary>
        /// The definition inside the writable model that supplies the editor's query text and
        /// drives revalidation; it is null for system elements and when no definition is set.
        /// </summary>
        private NamedSetDefinition writeableNamedSetDefinition;

        /// <summary>
        /// True only after Prepare ran for a database or server connection; it gates Save, and
        /// Validate copies it into HasChanges.
        /// </summary>
        private bool isWriteable;

        # endregion

        # region constructors

        /// <summary>
        /// Constructs and prepares instance for use.
        /// </summary>
        public NamedSetDefinitionEditorViewModel()
            :base()
        {
            //Add a command binding for save, so it calls the local save method, not the model save.
            SaveCommandBinding = new CommandBinding(ApplicationCommands.Save, delegate { Save(); },delegate(object o, CanExecuteRoutedEventArgs e) { e.CanExecute = HasChanges; });
            // The two policies offered for selection, in this order.
            EvaluationPolicies = new System.Collections.ObjectModel.ObservableCollection<EvaluationPolicy>();
            EvaluationPolicies.Add(EvaluationPolicy.AlwaysExecuteQuery);
            EvaluationPolicies.Add(EvaluationPolicy.ExecuteQueryOnce);
            // Kept for the editor's lifetime; OnClosed removes this subscription so a closed
            // editor stops reacting to deletions.
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Subscribe(OnDeleted);
        }

        # endregion

        # region events

        /// <summary>
        /// Event to trigger as a reaction on external events.
        /// </summary>
        public event EventHandler TriggerClose;

        # endregion

        # region properties

        /// <summary>
        /// Gets or sets the command to register saves through ctrl-s interaction.
        /// </summary>
        public CommandBinding SaveCommandBinding { get; set; }

        /// <summary>
        /// Gets the evaluation policies for the selection of update policy on NamedSetDefinitions.
        /// </summary>
        public ObservableCollection<EvaluationPolicy> EvaluationPolicies { get; private set; }

        /// <summary>
        /// Gets or sets the model query.
        /// </summary>
        public string Query
        {
            get { return query; }
            // Setting the same text does nothing. Any different text, including the text copied in
            // when WriteableNamedSetDefinition is assigned, runs Validate and so sets HasChanges
            // to IsWriteable.
            set { if (query != value) { query = value; OnPropertyChanged("Query"); Validate(); } }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the model has changed.
        /// </summary>
        public bool ModelHasChanged
        {
            get { return modelHasChanged; }
            set { modelHasChanged = value; OnPropertyChanged("ModelHasChanged"); }
        }

        /// <summary>
        /// Assigning a model resolves the definition by name: an entry with that name becomes
        /// WriteableNamedSetDefinition; otherwise the given definition is added to the model, and
        /// NamedSetDefinitionChanged then finds it under that name. For example, a new definition
        /// named Foo that is missing from the model is added, and the follow-up lookup returns the
        /// Foo entry.
        /// </summary>
        public Data.DataModel.Model WriteableModel
        {
            get { return writeableModel; }

            set
            {
                writeableModel = value;
                OnPropertyChanged("WriteableModel");

                // Without both a model and a definition there is nothing to pair, so the writable
                // definition is cleared and its listener removed.
                if (WriteableModel == null || NamedSetDefinition == null)
                {
                    WriteableNamedSetDefinition = null;
                    return;
                }

                if (WriteableModel.NamedSetDefinitions.Contains(NamedSetDefinition.Name))
                {
                    WriteableNamedSetDefinition = WriteableModel.NamedSetDefinitions[NamedSetDefinition.Name];
                }
                else
                {
                    WriteableModel.NamedSetDefinitions.Add(NamedSetDefinition);

                    NamedSetDefinitionChanged();
                }
            }
        }

        /// <summary>
        /// Assigning a definition updates Title and HasChanges and resolves
        /// WriteableNamedSetDefinition again against whatever model is present.
        /// </summary>
        public NamedSetDefinition NamedSetDefinition
        {
            get { return namedSetDefinition; }
            set { namedSetDefinition = value; OnPropertyChanged("NamedSetDefinition"); NamedSetDefinitionChanged(); }
        }

        /// <summary>
        /// The PropertyChanged handler moves from the old instance to the new one, so only the
        /// current definition triggers Validate. The new definition's Query is then copied into the
        /// editor.
        /// </summary>
        public NamedSetDefinition WriteableNamedSetDefinition
        {
            get { return writeableNamedSetDefinition; }

            set
            {
                if (writeableNamedSetDefinition != null)
                {
                    writeableNamedSetDefinition.PropertyChanged -= NamedSetDefinition_PropertyChanged;
                }

                writeableNamedSetDefinition = value;
                OnPropertyChanged("WriteableNamedSetDefinition");

                if (writeableNamedSetDefinition != null)
                {
                    writeableNamedSetDefinition.PropertyChanged += NamedSetDefinition_PropertyChanged;
                    Query = writeableNamedSetDefinition.Query;
                }
            }
        }

        /// <summary>
        /// Records the connection as writable or not.
        /// </summary>
        public bool IsWriteable
        {
            get { return isWriteable; }
            private set { isWriteable = value; OnPropertyChanged("IsWriteable"); }
        }

        # endregion

        # region public methods

        /// <summary>
        /// Initialize the model and the UI with the right approach depending on the connection type.
        /// </summary>
        /// <param name="dcc">The data context connection to use.</param>
        public void Prepare(DataContextConnection dcc)
        {
            DataContextConnection = dcc;

            // Only server contexts (database and server connections) get a writable model; every other
            // type is read-only.
            if (DataContextConnection.ConnectionType == ConnectionType.Database ||
                DataContextConnection.ConnectionType == ConnectionType.Server)
            {
                // Add a model loading job until async background task is finished
                base.AddJob(Properties.Resources.LoadingModel);

                // Fill the writeable model member in the background
                Task.Factory.StartNew(delegate ()
                {
                    Data.DataModel.Model model = DataContextConnection.FullDataContext.GetWritableModel();

                    // the background task finished with success, 
                    // now make sure the event is run on the UI thread.
                    Dispatcher.Invoke(delegate ()
                    {
                        WriteableModel = model;
                        base.RemoveJob(Properties.Resources.LoadingModel);
                    });
                }).ContinueWith(
                    t =>
                    {
                        // This continuation runs only when the background task faulted, on the
                        // synchronization context captured when Prepare ran. It logs and shows the
                        // first inner exception of the aggregate, then removes the loading job.
                        var ex = t.Exception.InnerException;

                        Logger.Write(LogLevel.Debug, ex);

                        ErrorDialog.ShowErrorMessage(ex);
                        base.RemoveJob(Properties.Resources.LoadingModel);
                    },
                    System.Threading.CancellationToken.None,
                    TaskContinuationOptions.OnlyOnFaulted,
                    TaskScheduler.FromCurrentSynchronizationContext());

                // IsWriteable is set while the model may still be loading; until WriteableModel
                // and WriteableNamedSetDefinition exist, Save does nothing.
                IsWriteable = true;
            }
            else
            {
                // Other connection types edit the data context model directly and stay read-only,
                // so Save does nothing and Validate sets HasChanges to false.
                WriteableModel = DataContextConnection.DataContext.Model;
                IsWriteable = false;
            }
        }


        /// <summary>
        /// Raises TriggerClose only when the deleted element has this definition's GUID and belongs
        /// to the same connection; a match on GUID alone from another connection is ignored.
        /// </summary>
        public void OnDeleted(Tuple<Guid, DataContextConnection> element)
        {
            if (namedSetDefinition.ElementGuid == element.Item1 && DataContextConnection == element.Item2)
            {
                TriggerClose(this, new EventArgs());
            }  
        }

        public override void OnClosed()
        {
            base.OnClosed();
            EventAggregator.Instance.GetEvent<ModelElementDeletedEvent>().Unsubscribe(OnDeleted);
        }

        /// <summary>
        /// Pushes the edited text into the writable definition without saving the model.
        /// </summary>
        public void ExecuteQuery()
        {
            WriteableNamedSetDefinition.Query = Query;
        }

        /// <summary>
        /// Persist changes - that is saving the model to the data context.
        /// </summary>
        public override void Save()
        {
            // All four conditions must hold. A read-only connection, a save already in progress,
            // or a model still loading turns this into a no-op.
            if (IsWriteable && !IsSaving && WriteableModel != null && WriteableNamedSetDefinition != null)
            {
                WriteableNamedSetDefinition.Query = Query;

                if (WriteableNamedSetDefinition.Parent == null)
                {
                    // Add the definition to the model in case it is new
                    WriteableModel.NamedSetDefinitions.Add(WriteableNamedSetDefinition);
                }

                // The definition's own Error is checked after its Query is updated. A non-empty
                // Error stops the save before anything is written or IsSaving is set.
                if (!string.IsNullOrEmpty(WriteableNamedSetDefinition.Error))
                {
                    ErrorDialog.ShowErrorMessage(Resources.ListEditor_ErrorTitle, WriteableNamedSetDefinition.Error);
                    return;
                }

                IsSaving = true;

                try
                {
                    // The whole writable model is saved, then the shared model is refreshed and
                    // published. Both dirty flags are cleared only when all three steps succeed.
                    DataContextConnection.FullDataContext.SaveModel(WriteableModel);
                    DataContextConnection.FullDataContext.RefreshModel();
                    EventAggregator.Instance.GetEvent<ModelUpdatedEvent>()
                        .Publish(DataContextConnection.DataContext.Model);

                    ModelHasChanged = false;
                    HasChanges = false;
                }
                catch (InvalidOperationException invalidOperationException)
                {
                    // An InvalidOperationException is shown through its inner exception when it
                    // has one, and as itself otherwise.
                    if (invalidOperationException.InnerException != null)
                    {
                        ErrorDialog.ShowErrorMessage(invalidOperationException.InnerException);
                    }
                    else
                    {
                        ErrorDialog.ShowErrorMessage(invalidOperationException);
                    }
                }
                catch (AbstractSyntaxException ase)
                {
                    // Query syntax errors show the friendly message together with the offending
                    // input text, and pass the exception's full text as a second argument.
                    ErrorDialog.ShowErrorMessage(
                        string.Format("{0} in expression \"{1}\"", ase.FriendlyMessge, ase.Input), ase.ToString());
                }
                catch (Exception exception)
                {
                    ErrorDialog.ShowErrorMessage(exception);
                }

                // This reset follows the try and catch blocks, so a failed save also clears
                // IsSaving.
                IsSaving = false;
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// The flag is set through Dispatcher.Invoke, so its PropertyChanged is raised on the
        /// dispatcher's thread and this call waits until that is done.
        /// </summary>
        protected override void OnModelHasChanged()
        {
            base.OnModelHasChanged();

            Dispatcher.Invoke(delegate { ModelHasChanged = true; });
        }

        /// <summary>
        /// Only Query is checked, or all properties when the name is null or empty. Empty text
        /// gives the message with an empty detail. Otherwise the text is parsed and its syntax tree
        /// is validated against a new Model built from the data context model with TrackChanges
        /// off. Parse and semantic errors are formatted into the same message, and other exceptions
        /// propagate.
        /// </summary>
        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;

            if (property == "Query" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(Query))
                {
                    errorMessage = string.Format(Resources.NamedSetDefinitionEditor_QueryMustBeValid, string.Empty);
                }
                else
                {
                    try
                    {
                        // try to parse the query
                        QueryLanguageStatement qls = new QueryLanguageStatement(Query);
                        qls.Parse();

                        // try to validate the query
                        Data.DataModel.Model model = new Data.DataModel.Model(DataContextConnection.DataContext.Model);
                        model.TrackChanges = false;
                        qls.StatementSyntaxTree.ValidateEnvironment(model, DataContextConnection.DataContext.Environment, true, true, null);
                    }
                    catch (AbstractSyntaxException ase)
                    {
                        errorMessage = string.Format(Resources.NamedSetDefinitionEditor_QueryMustBeValid, ase.FriendlyMessge);
                    }
                    catch (SemanticException se)
                    {
                        errorMessage = string.Format(Resources.NamedSetDefinitionEditor_QueryMustBeValid, se.Message);
                    }
                }
            }

            return errorMessage;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Recomputes Title and HasChanges, then picks WriteableNamedSetDefinition. A
        /// LastUpdateVersion of zero or less counts as unsaved. For example, 0 on a server
        /// connection gives HasChanges true, while 3 gives false, as does any version on a
        /// read-only connection.
        /// </summary>
        private void NamedSetDefinitionChanged()
        {
            if (NamedSetDefinition == null)
            {
                Title = "NamedSetDefinition";
            }
            else
            {
                Title = NamedSetDefinition.Name;
                HasChanges = (NamedSetDefinition.LastUpdateVersion <= 0 && IsWriteable);
            }

            if (NamedSetDefinition == null)
            {
                WriteableNamedSetDefinition = null;
                return;
            }
            else if (WriteableModel != null)
            {
                // A definition already present under that name is edited as the model's instance;
                // otherwise the given one is added and edited directly.
                if (WriteableModel.NamedSetDefinitions.Contains(NamedSetDefinition.Name))
                {
                    WriteableNamedSetDefinition = WriteableModel.NamedSetDefinitions[NamedSetDefinition.Name];
                }
                else
                {
                    WriteableModel.NamedSetDefinitions.Add(NamedSetDefinition);
                    WriteableNamedSetDefinition = NamedSetDefinition;
                }
            }

            // This final step overrides the lookup above for system elements, which get no writable
            // copy; without a writable model any other definition is edited as the instance it was given.
            if (NamedSetDefinition.IsSystemElement)
            {
                WriteableNamedSetDefinition = null;
            }
            else if (WriteableModel == null)
            {
                WriteableNamedSetDefinition = NamedSetDefinition;
            }
        }

        /// <summary>
        /// Sets HasChanges to IsWriteable, then raises Error and IsValid so bindings read the
        /// validation result again.
        /// </summary>
        private void Validate()
        {
            HasChanges = IsWriteable;

            OnPropertyChanged("Error");
            OnPropertyChanged("IsValid");
        }

        private void NamedSetDefinition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Validate();
        }

        #endregion

    }
}
