namespace DaldaVia.Data.DataModel.Actions
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    /// <summary>
    /// A named condition of a <see cref="ModelAction"/>; the action is executable only if all its conditions allow it.
    /// </summary>
    [DataContract]
    [KnownType(typeof(IronPythonCondition))]
    [KnownType(typeof(ModelEntityTypeCondition))]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class Condition : NamedDynamicObject
    {
        protected Condition()
        {
        }

        protected Condition(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
        }

        public abstract Condition Clone();

        protected internal abstract Status GetStatus(ModelActionContext context);
    }
}
