/*
 * A condition that makes an action available only for one model entity and for at least a given
 * number of input records. GetStatus turns the execution context into Executable, Disabled or
 * NotValid, and ModelAction combines these results across all its conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using System.Linq;
using System.Globalization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class ModelEntityTypeCondition : Condition
    {
        #region Constructors

        public ModelEntityTypeCondition()
        {
        }

        public ModelEntityTypeCondition(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        #endregion

        [JsonIgnore]
        private string modelEntityName;
        /// <summary>
        /// The stored name of the entity. Setting it neither resolves nor clears ModelEntity.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string ModelEntityName
        {
            get { return this.modelEntityName; }
            set
            {

                if (this.modelEntityName != value)
                {
                    this.modelEntityName = value;
                    OnPropertyChanged("ModelEntityName");
                }
            }

        }

        [JsonIgnore]
        private ModelEntityBase modelEntity;
        /// <summary>
        /// Not serialized. Assigning an entity also overwrites ModelEntityName and raises that
        /// change even if the name is the same. Assigning null leaves the old name in place.
        /// </summary>
        [JsonIgnore]
        public ModelEntityBase ModelEntity
        {
            get { return this.modelEntity; }
            set
            {
                this.modelEntity = value;
                if (this.modelEntity != null)
                {
                    this.modelEntityName = this.modelEntity.Name;
                    OnPropertyChanged("ModelEntityName");
                }

                OnPropertyChanged("ModelEntity");
            }

        }

        [JsonIgnore]
        private int minimumInputSize;

        [DataMember]
        [JsonProperty]
        public int MinimumInputSetSize
        {
            get { return this.minimumInputSize; }
            set
            {

                if (this.minimumInputSize != value)
                {
                    this.minimumInputSize = value;
                    OnPropertyChanged("MinimumInputSetSize");
                }
            }
        }

        /// <summary>
        /// The clone copies the name but not the entity reference, so its ModelEntity stays null
        /// until it is assigned.
        /// </summary>
        public override Condition Clone()
        {

            ModelEntityTypeCondition retVal = new ModelEntityTypeCondition()
            {
                Name = this.Name,
                MinimumInputSetSize = this.MinimumInputSetSize,
                ModelEntityName = this.ModelEntityName
            };

            return retVal;

        }

        /// <summary>
        /// The input size comes from InputSet if it is present, and otherwise from InputSetUuids,
        /// so the check works before the records are loaded.
        /// </summary>
        protected internal override Status GetStatus(ModelActionContext context)
        {
            //retrieve the execution context
            ExecutionContext exContext = context as ExecutionContext;

            //default assume executable
            Status status = Status.Executable;

            //retrieve input set of the serialized objects
            IEnumerable<object> inputCollection = null;
            if (exContext != null)
            {
                if (exContext.InputSet != null)
                {
                    inputCollection = exContext.InputSet.Cast<object>();
                }
                else if (exContext.InputSetUuids != null)
                {
                    inputCollection = exContext.InputSetUuids.Cast<object>();
                }
            }

            //validate if it complies with the minimumsize
            if (exContext == null
                ||
                (
                    (inputCollection == null && this.MinimumInputSetSize > 0)
                    ||
                    (inputCollection != null && inputCollection.Count() < this.MinimumInputSetSize)
                )
            )
            {
                // Disabled when the context is not an ExecutionContext or has too few inputs, with
                // no input counting as zero. Example: a minimum of 2 with 1 uuid gives Disabled,
                // while a minimum of 0 with no input stays Executable.
                status = Status.Disabled;
            }

            // This check runs even after Disabled was chosen, so a missing entity always throws
            // instead of returning a status.
            if ((this.ModelEntity == null) || (context.ModelEntity == null))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Both the condition and the model action context must provide a ModelEntity"));

            // An entity mismatch gives NotValid and overrides Disabled: a condition for one entity
            // asked about a context for another is NotValid whatever the input size.
            if (this.ModelEntity.Name != context.ModelEntity.Name)
                status = Status.NotValid;

            return status;
        }
    }
}
