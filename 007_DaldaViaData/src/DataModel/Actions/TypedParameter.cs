/*
 * A parameter definition that names the model entity it expects, along with a form name, and can
 * hold the resolved entity itself. Only the form and entity names are serialized. The entity has
 * no DataMember and is JSON-ignored, so after loading only its name is known. Setting the entity
 * keeps the name in step with it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class TypedParameter : ModelActionParameterDefinition
    {
        private string modelEntityForm;
        private string modelEntityName;
        private ModelEntityBase modelEntity;

        public TypedParameter()
        {
        }

        public TypedParameter(IEnumerable<KeyValuePair<object, object>> properties)
            :base(properties)
        {
        }
        [DataMember]
        [JsonProperty]
        public string ModelEntityForm
        {
            get { return modelEntityForm; }
            set
            {
                if (modelEntityForm != value)
                {
                    modelEntityForm = value;
                    OnPropertyChanged(nameof(ModelEntityForm));
                }
            }
        }

        [DataMember]
        [JsonProperty]
        public string ModelEntityName
        {
            get { return modelEntityName; }
            set
            {
                if (modelEntityName != value)
                {
                    modelEntityName = value;
                    OnPropertyChanged(nameof(ModelEntityName));
                }
            }
        }

        [JsonIgnore]
        public override ModelEntityBase ModelEntity
        {
            get
            {
                return modelEntity;
            }
            set
            {
                // A null value is ignored, so the entity can never be cleared here. A new entity
                // is stored, and its name copied into ModelEntityName, only when none was held or
                // its name differs. For example, holding entity "A" and assigning another object
                // also named "A" keeps the first.
                if ((modelEntity == null && value != null) || (value != null && modelEntityName != value.Name))
                {
                    ModelEntityName = value.Name;
                    modelEntity = value;
                    OnPropertyChanged(nameof(ModelEntity));
                }
            }
        }

        [System.Obsolete]             // replaced by property ModelEntityName
        internal string TargetName
        {
            get
            {
                return ModelEntityName;
            }
            set
            {
                ModelEntityName = value;
            }
        }

        public override ModelActionParameterDefinition Clone()
        {
            // The ModelEntity assignment may overwrite the name with the entity's own name. The
            // TargetName assignment then sets it back to the source's ModelEntityName.
            return new TypedParameter()
                {
                    Name = Name,
                    ModelEntityForm = ModelEntityForm,
                    ModelEntityName = ModelEntityName,
                    ModelEntity = ModelEntity,
                    TargetName= TargetName,
                };
        }

        public override ModelEntityBase GetModelEntity()
        {
            return ModelEntity;
        }
    }
}
