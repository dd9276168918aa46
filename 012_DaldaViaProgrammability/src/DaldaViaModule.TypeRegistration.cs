/*
 * When the module is constructed, it scans its own assembly and registers types with
 * DynamicTypeProvider. Types derived from AbstractFunction are registered as functions, types
 * marked ModelEntityInterfaceAttribute as interfaces, and types marked ModelEntityTriggerAttribute
 * as trigger holders. The three checks are independent, so one type can be registered more than
 * once.
 */
using System;
using System.Linq;
using System.Reflection;
using DaldaVia.Common.Modularity;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Extensibility;
using DaldaVia.Data.QueryLanguage.Functions;

namespace DaldaVia.Programmability
{
  [FrameworkModuleMetadata(Type = typeof(DaldaViaModule), InvariantFriendlyName = nameof(DaldaViaModule))]
  public class DaldaViaModule : FrameworkModule
  {
    public DaldaViaModule()
    {
      // Concrete types, interfaces and static classes (abstract and sealed) are scanned; plain
      // abstract types are skipped.
      foreach (var type in typeof(DaldaViaModule).Assembly.GetTypes().Where(t => !t.IsAbstract || t.IsInterface || (t.IsAbstract && t.IsSealed)))
      {
        // IsAssignableFrom also matches AbstractFunction itself, if it is defined in this assembly
        // and not abstract.
        if (typeof(AbstractFunction).IsAssignableFrom(type))
          DynamicTypeProvider.RegisterFunction(type);

        // Passing false reads only attributes declared directly on the type, so a subclass of a
        // marked type is not picked up.
        var typeAttributes = type.GetCustomAttributes(false);

        if (typeAttributes.Any(a => a is ModelEntityInterfaceAttribute))
          DynamicTypeProvider.RegisterInterface(type);

        if (typeAttributes.Any(a => a is ModelEntityTriggerAttribute))
          DynamicTypeProvider.RegisterTriggerMethod(type);
      }
    }
  }
}
