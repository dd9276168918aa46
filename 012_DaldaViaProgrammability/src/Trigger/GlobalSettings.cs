/*
 * Trigger entry points for the global settings entity that pass the execution context unchanged to
 * the shared UI-layer GlobalSettings trigger methods of the same names.
 */
using DaldaVia.Data.DataModel.Actions;
using DaldaVia.Data.DataModel.Triggers;

namespace DaldaVia.Programmability.Trigger {
    [ModelEntityTrigger]
    public static class GlobalSettings {
        [TriggerMethod]
        public static void PreventInsertOrDelete(ExecutionContext context) {
            DaldaVia.UI.Common.DataModel.Trigger.GlobalSettings.PreventInsertOrDelete(context);
        }

        [TriggerMethod]
        public static void RefreshEnvironment(ExecutionContext context) {
            DaldaVia.UI.Common.DataModel.Trigger.GlobalSettings.RefreshEnvironment(context);
        }
    }
}
