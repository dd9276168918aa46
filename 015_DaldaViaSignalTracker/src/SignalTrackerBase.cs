/*
 * Base of the trackers: holds what the manager hands in through Initialize (data context, clock,
 * write queue, settings, lineage), runs OnStart/OnStop around the running flag, and builds signal
 * entities that belong to the lineage of this run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DaldaVia.Data;
using DaldaVia.Data.QueryLanguage;

namespace DaldaVia.SignalTracker
{
    public abstract class SignalTrackerBase<T> : ISignalTracker where T : SignalTrackerBaseConfig, new()
    {
        private T configuration;
        private bool isRunning;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when new settings are applied.
        /// </summary>
        protected event EventHandler ConfigurationChanged;

        public bool IsRunning
        {
            get { return isRunning; }
            private set
            {
                isRunning = value;
                OnPropertyChanged("IsRunning");
            }
        }

        /// <summary>
        /// The identifier of <see cref="SignalTrackerAttribute"/>, else the type's full name.
        /// </summary>
        public string Name
        {
            get
            {
                var attribute = (SignalTrackerAttribute)Attribute.GetCustomAttribute(GetType(), typeof(SignalTrackerAttribute));
                return attribute != null ? attribute.Id.ToString() : GetType().FullName;
            }
        }

        public T Configuration
        {
            get { return configuration; }
            set
            {
                configuration = value;
                ConfigurationChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged("Configuration");
            }
        }

        public SignalTrackerBaseConfig ConfigurationObject
        {
            get { return Configuration; }
            set { Configuration = (T)value; }
        }

        protected DataContext DataContext { get; private set; }

        protected IDateTimeProvider DateTimeProvider { get; private set; }

        protected SignalWriteQueue SignalWriteQueue { get; private set; }

        /// <summary>
        /// The SignalLineage row of this run; null when none is recorded.
        /// </summary>
        protected EntityObject Lineage { get; private set; }

        public void Initialize(DataContext dataContext, IDateTimeProvider dateTimeProvider, SignalWriteQueue signalWriteQueue, SignalTrackerBaseConfig config, EntityObject lineage)
        {
            DataContext = dataContext;
            DateTimeProvider = dateTimeProvider;
            SignalWriteQueue = signalWriteQueue;
            Lineage = lineage;
            ConfigurationObject = config;
        }

        public void Start()
        {
            OnStart(new SignalTrackerEventArgs());
            IsRunning = true;
        }

        public void Stop()
        {
            OnStop(new SignalTrackerEventArgs());
            IsRunning = false;
        }

        public SignalTrackerBaseConfig CreateDefaultConfigurationObject(DataContext dataContext)
        {
            return CreateDefaultConfiguration(dataContext);
        }

        public virtual T CreateDefaultConfiguration(DataContext dataContext)
        {
            return new T { DataContext = dataContext };
        }

        protected virtual void OnStart(SignalTrackerEventArgs e)
        {
        }

        protected virtual void OnStop(SignalTrackerEventArgs e)
        {
        }

        /// <summary>
        /// A new signal of the entity, finalized and belonging to the lineage of this run.
        /// </summary>
        protected EntityObject CreateSignal(string entityName)
        {
            return CreateSignal(entityName, new List<KeyValuePair<object, object>>());
        }

        protected EntityObject CreateSignal(string entityName, List<KeyValuePair<object, object>> properties)
        {
            var signal = DataContext.Model.Entities[entityName].CreateEntityObject<EntityObject>();
            signal.SetMember("Finalized", true);
            if (Lineage != null)
            {
                signal.SetMember("Lineage", Lineage);
            }

            foreach (var property in properties)
            {
                signal.SetMember(property.Key.ToString(), property.Value);
            }

            return signal;
        }

        /// <summary>
        /// The latest end of the stored chunks of the given signal entities; DateTime.MinValue when
        /// none is stored.
        /// </summary>
        protected DateTime GetMostRecentSignalDate(string[] entityNames)
        {
            var result = DateTime.MinValue;
            foreach (var entityName in entityNames.Where(n => DataContext.Model.Entities.Contains(n)))
            {
                dynamic latest = DataContext.SelectSingle(
                    "From C In Chunk Where C.Entity.EntityUuid = @EntityUuid And C.EndTime < #3000-01-01# Select New With { .EndTime = Max(C.EndTime) }",
                    new[] { new QueryParameter("@EntityUuid", DataContext.Model.Entities[entityName].ElementGuid) });
                DateTime? endTime = latest == null ? null : latest.EndTime;
                if (endTime.HasValue && endTime.Value > result)
                {
                    result = endTime.Value;
                }
            }

            return result;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
