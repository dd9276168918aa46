/*
 * Looks up a model entity by name, giving null when absent, and strips name prefixes.
 */
using System;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Windows.Controls.ModelEntityControls
{
  public static class ModelExtensions
  {
    public static ModelEntityBase GetModelEntity(this Model model, string modelEntityName)
    {
      ModelEntityBase entity = null;
      if (model.Entities.Contains(modelEntityName))
        entity = model.Entities[modelEntityName];

      return entity;
    }
    public static string GetUnprefixedName(this string name)
    {
      // Removes each prefix anywhere in the string, e.g. "SYS_Order" gives "Order" and "USR_APP_X"
      // gives "X".
      return name.Replace("SYS_", string.Empty).Replace("APP_", string.Empty).Replace("USR_", string.Empty);
    }
  }
}
