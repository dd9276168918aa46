/*
 * A parameter bound to a fixed model entity, which the data-contract serializer stores under the
 * name "ModelEntity" through the private field.
 */
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [KnownType(typeof(ModelEntity))]
    [KnownType(typeof(ModelEntityBase))]
    public class PredefinedAnonymousParameter : ModelActionParameterDefinition
    {
        [DataMember(Name = "ModelEntity")]
        private ModelEntityBase modelEntity;

        public override ModelEntityBase ModelEntity
        {
            get { 
                return modelEntity;
            }
            set {
                modelEntity = value;
                // Raised on every assignment, even when the same entity is assigned again.
                OnPropertyChanged(nameof(ModelEntity));
            }
        }

        public override ModelActionParameterDefinition Clone()
        {
            // The copy refers to the same entity object rather than to a copy of it.
            return new PredefinedAnonymousParameter() { Name = Name, ModelEntity = ModelEntity };
        }

        public override ModelEntityBase GetModelEntity()
        {
            return ModelEntity;
        }
    }
}
