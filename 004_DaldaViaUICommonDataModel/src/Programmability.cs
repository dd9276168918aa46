/*
 * Scans an assembly, by default the one holding this class, and passes each qualifying type to
 * DynamicTypeProvider as a function, an entity interface or a trigger method.
 */
using System.Linq;
using System.Reflection;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Extensibility;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.UI.Common.DataModel
{
    /// <summary>
    /// Programmability for data model
    /// </summary>
    public static class Programmability
    {
        /// <summary>
        /// Registers all types from the given assembly that need to be registered.
        /// </summary>
        public static void RegisterTypes(Assembly assembly = null)
        {
            if (assembly == null)
                assembly = typeof(Programmability).Assembly;

            // Keeps concrete types, interfaces and static classes, which the runtime marks as both abstract
            // and sealed. One type can be registered in more than one way. Attributes are read
            // with inherit false, so only attributes declared directly on the type count.
            foreach (var type in assembly.GetTypes().Where(t => !t.IsAbstract || t.IsInterface || (t.IsAbstract && t.IsSealed)))
            {
                if (typeof(AbstractFunction).IsAssignableFrom(type))
                    DynamicTypeProvider.RegisterFunction(type);

                var attribs = type.GetCustomAttributes(false);

                if (attribs.Any(a => a is ModelEntityInterfaceAttribute))
                    DynamicTypeProvider.RegisterInterface(type);
                if (attribs.Any(a => a is ModelEntityTriggerAttribute))
                    DynamicTypeProvider.RegisterTriggerMethod(type);
            }
        }
    }
}
