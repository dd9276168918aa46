/*
 * Describes an action parameter whose shape comes from a list of model properties rather than from
 * an existing entity. GetModelEntity builds the entity on first use, names it with a fresh GUID
 * and copies the Properties list into it. Assigning ModelEntity raises PropertyChanged so bound
 * views follow.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Globalization;
using DaldaVia.Data.DataModel;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [KnownType(typeof(Data.DataModel.ModelEntity))]
    [KnownType(typeof(Data.DataModel.ModelEntityBase))]
    public class AnonymousParameter : ModelActionParameterDefinition
    {
        public AnonymousParameter() : base() { }

        public AnonymousParameter(IEnumerable<KeyValuePair<object, object>> properties) : base(properties)
        {
        }

        /// <summary>
        /// Serialized under the name ModelEntity, so a saved entity survives a round trip and
        /// GetModelEntity does not rebuild it.
        /// </summary>
        [DataMember(Name = "ModelEntity")]
        private ModelEntityBase modelEntity;

        ModelCollection<ModelProperty> properties = new ModelCollection<ModelProperty>();
        [DataMember]
        public ModelCollection<ModelProperty> Properties
        {
            get { return properties; }
            set { properties = value; }
        }

        public override ModelEntityBase ModelEntity
        {
            get { return modelEntity; }
            set
            {
                modelEntity = value;
                OnPropertyChanged(nameof(ModelEntity));
            }
        }

        /// <summary>
        /// The copy is given the same Properties collection object and the same entity reference,
        /// so edits made through one are seen by the other.
        /// </summary>
        public override ModelActionParameterDefinition Clone()
        {
            return new AnonymousParameter()
            {
                Name = Name,
                ModelEntity = ModelEntity,
                Properties = Properties
            };
        }

        public override Data.DataModel.ModelEntityBase GetModelEntity()
        {
            if (ModelEntity == null)
            {
                ModelEntity = new ModelEntity();
                // For example, the GUID 1b4e28ba-2fa1-11d2-883f-0016d3cca427 gives
                // ModelEntity_1B4E28BA_2FA1_11D2_883F_0016D3CCA427. Properties are copied only
                // here, so items added to Properties later never reach an entity that already
                // exists.
                ModelEntity.Name = "ModelEntity_" + Guid.NewGuid().ToString().ToUpper(System.Globalization.CultureInfo.InvariantCulture).Replace('-', '_');


                foreach (ModelProperty mp in this.properties)
                {
                    ModelEntity.Properties.Add(mp);
                }
            }
            return ModelEntity;
        }
    }
}
