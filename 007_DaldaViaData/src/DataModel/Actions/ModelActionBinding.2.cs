/*
 * Abstract base for the executable bindings of a model action. Each subclass must supply a copy of
 * itself and run against an ExecutionContext.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    [DataContract]
    [KnownType(typeof(SourceCodeBinding))]
    [KnownType(typeof(AssemblyBinding))]
    [KnownType(typeof(IronPythonBinding))]
    [KnownType(typeof(IronPythonLibraryBinding))]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ModelActionBinding : NamedDynamicObject
    {
        /// <summary>
        /// Has no DataMember or JsonProperty, so neither serializer writes it.
        /// </summary>
        internal string ModelElementPath { get; set; }

        protected ModelActionBinding()
        {
            
        }

        public abstract ModelActionBinding Clone();

        protected internal abstract void Execute(ExecutionContext context);
    }
}
