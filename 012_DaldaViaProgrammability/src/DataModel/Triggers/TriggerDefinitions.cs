/*
 * Loads trigger scripts embedded as Python resources in this assembly and copies them into the
 * trigger bindings of a model. UpdatePythonCode reads the script through GetSource and replaces
 * the binding's source code only when it differs.
 */
using System.IO;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.Actions;

namespace DaldaVia.Programmability.DataModel.Triggers
{
    public static class TriggerDefinitions
    {
        public static string GetSource(string entityName, string triggerName)
        {
            var assembly = typeof(TriggerDefinitions).Assembly;
            // Resource names are scoped by the namespace of TriggerDefinitions. For example,
            // entity E1 and trigger T1 give E1.T1.py within that namespace.
            var resourceName = string.Format("{0}.{1}.py", entityName, triggerName);

            using (Stream stream = assembly.GetManifestResourceStream(typeof(TriggerDefinitions), resourceName))
            using (StreamReader reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        public static void UpdatePythonCode(Model model, string entityName, string triggerName)
        {
            var source = GetSource(entityName, triggerName);

            // A trigger whose binding is not a SourceCodeBinding gives null here and is left
            // untouched.
            var triggerBinding = model.Entities[entityName].Triggers[triggerName].Binding as SourceCodeBinding;

            //update source code
            if (null != triggerBinding && triggerBinding.SourceCode != source)
            {
                triggerBinding.SourceCode = source;
            }
        }
    }
}
