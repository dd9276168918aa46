using System.IO;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.UI.Common.DataModel.Triggers
{
    /// <summary>
    /// Keeps the Python source of the data model's triggers in step with the
    /// "&lt;entityName&gt;.&lt;triggerName&gt;.py" resources embedded next to this class.
    /// </summary>
    public static class TriggerDefinitions
    {
        public static string GetSource(string entityName, string triggerName)
        {
            using (Stream source = typeof(TriggerDefinitions).Assembly.GetManifestResourceStream(typeof(TriggerDefinitions), string.Format("{0}.{1}.py", entityName, triggerName)))
            using (StreamReader reader = new StreamReader(source))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Changes only a trigger whose binding is a SourceCodeBinding and whose text differs.
        /// </summary>
        public static void UpdatePythonCode(Model model, string entityName, string triggerName)
        {
            var sourceCode = GetSource(entityName, triggerName);
            var binding = model.Entities[entityName].Triggers[triggerName].Binding as SourceCodeBinding;
            if (binding != null && binding.SourceCode != sourceCode)
            {
                binding.SourceCode = sourceCode;
            }
        }
    }
}
