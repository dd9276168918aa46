/*
 * A trigger is a model element that holds a ModelActionBinding together with its type, execution
 * mode, execution time, disabled flag and transaction flag. The setters check enum ranges and
 * raise PropertyChanged only on a real change. Property changes on the binding are re-raised as a
 * "Binding" change on the trigger. Execute runs the binding. When UseTransaction is set, it runs
 * inside a database transaction that is committed on success and rolled back on any exception,
 * which is then logged and rethrown.
 */
namespace DaldaVia.Data.DataModel.Triggers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;

    using DaldaVia.Common;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel.Actions;

    /// <summary>
    /// Represents a sequenced chain of actions.
    /// </summary>
    public class Trigger : ModelElement
    {
        /// <summary>
        /// Shared zero-length array, so code can use an empty trigger list without allocating one
        /// each time.
        /// </summary>
        internal static readonly Trigger[] EmptyCollection = new Trigger[0];

        private ModelActionBinding modelActionBinding;

        private TriggerType triggerType;

        /// <summary>
        /// New triggers run on the client and have no execution time until one is set.
        /// </summary>
        private TriggerExecutionMode executionMode = TriggerExecutionMode.OnClient;

        private TriggerExecutionTime executionTime = TriggerExecutionTime.None;

        private bool isDisabled = false;

        private bool useTransaction;

        /// <summary>
        /// Initializes a new instance of the <see cref="Trigger"/> class.
        /// </summary>
        public Trigger()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Trigger"/> class.
        /// </summary>
        public Trigger(Trigger element)
            : base(element)
        {
            // Goes through the Binding setter, so the cloned binding gets its element path and
            // change handler. The source must have a binding, because Clone is called on it.
            this.Binding = element.Binding.Clone();
            this.ExecutionMode = element.ExecutionMode;
            this.ExecutionTime = element.ExecutionTime;
            this.IsDisabled = element.IsDisabled;
            this.TriggerType = element.TriggerType;
            this.UseTransaction = element.UseTransaction;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Trigger"/> class.
        /// </summary>
        public Trigger(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        #region Binding
        /// <summary>
        /// Gets or sets the action that will be executed by the trigger.
        /// </summary>
        public ModelActionBinding Binding
        {
            get
            {
                return this.modelActionBinding;
            }

            set
            {
                if (this.modelActionBinding != value)
                {
                    // The path is set only when the trigger already has a name; for example, a
                    // trigger named "Audit" gives "Trigger\Audit" on Windows.
                    if (!string.IsNullOrEmpty(Name))
                    {
                        value.ModelElementPath = System.IO.Path.Combine("Trigger", Name);
                    }

                    // Unsubscribes from the old binding so its later changes no longer raise
                    // "Binding" on this trigger.
                    if (this.modelActionBinding != null)
                    {
                        this.modelActionBinding.PropertyChanged -= Binding_PropertyChanged;
                    }

                    this.modelActionBinding = value;
                    this.OnPropertyChanged("Binding");
                    // The handler is attached to the new binding after it is stored, so a null
                    // value cannot be assigned here.
                    modelActionBinding.PropertyChanged += Binding_PropertyChanged;
                }
            }
        }
        #endregion

        #region TriggerType
        /// <summary>
        /// Gets or sets the type of the trigger.
        /// </summary>
        public TriggerType TriggerType
        {
            get
            {
                return this.triggerType;
            }

            set
            {
                // Valid values run from 0 through Manual; other cast integers throw.
                if (value < 0 || value > TriggerType.Manual)
                {
                    throw new ArgumentOutOfRangeException();
                }

                if (this.triggerType != value)
                {
                    this.triggerType = value;
                    this.OnPropertyChanged("TriggerType");
                }
            }
        }
        #endregion

        #region ExecutionMode
        /// <summary>
        /// Gets or sets the execution mode of the trigger.
        /// </summary>
        public TriggerExecutionMode ExecutionMode
        {
            get
            {
                return this.executionMode;
            }

            set
            {
                // Valid values run from 0 through OnServer.
                if (value < 0 || value > TriggerExecutionMode.OnServer)
                {
                    throw new ArgumentOutOfRangeException();
                }

                if (this.executionMode != value)
                {
                    this.executionMode = value;
                    this.OnPropertyChanged("ExecutionMode");
                }
            }
        }
        #endregion

        #region ExecutionTime
        /// <summary>
        /// Gets or sets the execution time of the trigger.
        /// </summary>
        public TriggerExecutionTime ExecutionTime
        {
            get
            {
                return this.executionTime;
            }

            set
            {
                // Valid values run from None through BeforeCommit.
                if (value < TriggerExecutionTime.None || value > TriggerExecutionTime.BeforeCommit)
                {
                    throw new ArgumentOutOfRangeException();
                }

                if (this.executionTime != value)
                {
                    this.executionTime = value;
                    this.OnPropertyChanged("ExecutionTime");
                }
            }
        }
        #endregion

        #region IsDisabled
        /// <summary>
        /// Gets or sets a value that indicates if action is disabled.
        /// </summary>
        public bool IsDisabled
        {
            get
            {
                return this.isDisabled;
            }

            set
            {
                if (this.isDisabled != value)
                {
                    this.isDisabled = value;
                    this.OnPropertyChanged("IsDisabled");
                }
            }
        }
        #endregion

        #region UseTransaction
        /// <summary>
        /// Gets or sets a value that indicates if actions should be wrapped in a transaction.
        /// </summary>
        public bool UseTransaction
        {
            get
            {
                return this.useTransaction;
            }

            set
            {
                if (this.useTransaction != value)
                {
                    this.useTransaction = value;
                    this.OnPropertyChanged("UseTransaction");
                }
            }
        }
        #endregion

        /// <summary>
        /// Executes the action bound to the trigger.
        /// </summary>
        public void Execute(Actions.ExecutionContext executionContext)
        {
            // A disabled trigger throws instead of silently doing nothing, so callers must check
            // IsDisabled first.
            if (this.IsDisabled)
            {
                throw new InvalidOperationException(string.Format("Cannot execute trigger with name '{0}' because it is disabled", this.Name));
            }

            // BeginTransaction sits inside the try, so a failure there also reaches the catch,
            // which attempts a rollback.
            try
            {
                if (this.UseTransaction)
                {
                    executionContext.DataContext.DbClient.BeginTransaction();
                }

                // The commit below is reached only if the binding finishes without throwing.
                this.Binding.Execute(executionContext);

                if (this.UseTransaction)
                {
                    executionContext.DataContext.DbClient.TryCommitTransaction();
                }
            }
            catch (Exception exception)
            {
                if (this.UseTransaction)
                {
                    executionContext.DataContext.DbClient.TryRollbackTransaction();
                }

                Logger.Write(LogLevel.Error, exception.Message);
                // A bare throw rethrows the original exception with its stack trace, after the
                // rollback and logging.
                throw;
            }
        }

        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        /// <summary>
        /// Re-raises any property change on the binding as a "Binding" change of the trigger, so
        /// listeners on the trigger see edits inside the binding.
        /// </summary>
        private void Binding_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("Binding");
        }
    }
}
