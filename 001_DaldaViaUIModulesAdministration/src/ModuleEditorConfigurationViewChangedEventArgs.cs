/*
 * Carries the configuration control being replaced and the control replacing it when an editor's
 * configuration view changes.
 */
using DaldaVia.Windows.Controls;

namespace DaldaVia.UI.Modules.Administration
{
    public class ModuleEditorConfigurationViewChangedEventArgs : System.EventArgs
    {
        public ModuleEditorConfigurationViewChangedEventArgs(ConfigurationControl oldValue, ConfigurationControl newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public ConfigurationControl OldValue { get; private set; }

        public ConfigurationControl NewValue { get; private set; }
    }
}
