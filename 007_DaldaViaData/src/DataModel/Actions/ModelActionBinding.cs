/*
 * Base for the code an action runs. Clone gives each copied action its own binding, ModelAction
 * sets ModelElementPath when the binding is assigned, and ModelAction.Execute calls Execute only
 * after permissions, conditions and the input set are settled.
 */
using System.Runtime.Serialization;

using DaldaVia.Common;

using Antlr.Runtime;

using Microsoft.Scripting.Hosting;
using Microsoft.Scripting;
using DaldaVia.Data.DataModel.I18n;
using DaldaVia.Data.Scripting;
using System.Security.Cryptography.X509Certificates;

using Newtonsoft.Json;

namespace DaldaVia.Data.DataModel.Actions
{
    /// <summary>
    /// The KnownType entries let DataContract deserialization restore the concrete binding kinds.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SourceCodeBinding))]
    [KnownType(typeof(AssemblyBinding))]
    [KnownType(typeof(IronPythonBinding))]
    [KnownType(typeof(IronPythonLibraryBinding))]
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ModelActionBinding : NamedDynamicObject
    {
        #region Public methods
        public abstract ModelActionBinding Clone();

        internal string ModelElementPath { get; set; }

        #endregion

        #region Protcected Elements

        protected internal abstract void Execute(ExecutionContext context);

        #endregion
    }
}
