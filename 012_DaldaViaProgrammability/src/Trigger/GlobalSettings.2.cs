using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.UI.Common.DataModel.Trigger;

namespace DaldaVia.Programmability.Trigger
{
  /// <summary>
  /// The static class is abstract and sealed, so the module's type scan includes it. Each trigger
  /// method only forwards its ExecutionContext to the same-named method in the UI.Common
  /// GlobalSettings trigger class.
  /// </summary>
  [ModelEntityTriggerAttribute]
  public static class GlobalSettings
  {
    [TriggerMethodAttribute]
    public static void PreventInsertOrDelete(ExecutionContext context) => global::DaldaVia.UI.Common.DataModel.Trigger.GlobalSettings.PreventInsertOrDelete(context);

    [TriggerMethodAttribute]
    public static void RefreshEnvironment(ExecutionContext context) => global::DaldaVia.UI.Common.DataModel.Trigger.GlobalSettings.RefreshEnvironment(context);
  }
}
