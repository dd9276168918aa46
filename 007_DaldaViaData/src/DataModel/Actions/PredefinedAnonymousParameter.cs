/*
 * A parameter kind that refers to one fixed model entity and carries nothing else.
 */
using System.Runtime.Serialization;

using DaldaVia.Common;

using DaldaVia.Data.Security;

using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [KnownType(typeof(ModelEntity))]
    [KnownType(typeof(ModelEntityBase))]
    public class PredefinedAnonymousParameter : ModelActionParameterDefinition
    {
        #region Private members

        /// <summary>
        /// DataContract stores the entity under the name ModelEntity, while Json leaves it out
        /// because of JsonIgnore.
        /// </summary>
        [DataMember(Name = "ModelEntity")]
        [JsonIgnore]
        private ModelEntityBase modelEntity;
        public override ModelEntityBase ModelEntity
        {
            get
            {
                return this.modelEntity;
            }
            set
            {
                // Always raises ModelEntity, even when the value is unchanged.
                modelEntity = value;
                OnPropertyChanged("ModelEntity");
            }

        }

        #endregion

        #region Public methods

        /// <summary>
        /// The clone shares the same ModelEntity instance rather than copying it.
        /// </summary>
        public override ModelActionParameterDefinition Clone()
        {
            return new PredefinedAnonymousParameter()
            {
                Name = Name,
                ModelEntity = this.ModelEntity
            };
        }

        public override ModelEntityBase GetModelEntity()
        {
            return this.ModelEntity;
        }

        #endregion
    }
}
