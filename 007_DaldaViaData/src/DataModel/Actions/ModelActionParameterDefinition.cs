/*
 * Abstract base for an action's parameter. Each kind exposes the model entity it refers to and a
 * Clone, which ModelAction's copy constructor uses.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

using DaldaVia.Common;

using System.Collections;

using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    /// <summary>
    /// The KnownType entries let DataContract deserialization restore the three concrete parameter
    /// kinds.
    /// </summary>
    [DataContract]
    [KnownType(typeof(PredefinedAnonymousParameter))]
    [KnownType(typeof(AnonymousParameter))]
    [KnownType(typeof(TypedParameter))]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ModelActionParameterDefinition : NamedDynamicObject
    {
        #region Constructors

        public ModelActionParameterDefinition()
        {
        }

        public ModelActionParameterDefinition(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        #endregion

        #region Abstract Methods

        public abstract ModelEntityBase ModelEntity { get; set; }
        public abstract ModelActionParameterDefinition Clone();

        public abstract ModelEntityBase GetModelEntity();

        #endregion
    }
}
