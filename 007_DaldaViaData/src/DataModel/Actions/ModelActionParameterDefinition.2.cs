/*
 * Abstract base for an action parameter definition, listing three serializable subclasses for the
 * data-contract serializer and limiting JSON to opted-in members. Each subclass must expose, copy
 * and resolve its model entity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [KnownType(typeof(TypedParameter))]
    [KnownType(typeof(PredefinedAnonymousParameter))]
    [KnownType(typeof(AnonymousParameter))]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ModelActionParameterDefinition : NamedDynamicObject
    {
        public ModelActionParameterDefinition()
        {
        }

        public ModelActionParameterDefinition(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        public abstract ModelEntityBase ModelEntity {get; set;}

        public abstract ModelActionParameterDefinition Clone();

        public abstract ModelEntityBase GetModelEntity();
    }
}
