/*
 * View model for defining a new UI module: a name, an invariant friendly name and a module type
 * chosen from the types found in the composition catalog. Validate checks these three inputs in
 * turn and returns the first message found, or an empty string when all are set and the name is a
 * valid identifier.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class NewModuleViewModel : ViewModel
    {
        public NewModuleViewModel()
        {
            UIModuleTypes = new ObservableCollection<Type>();
            // Each ApplicationModule export in the current catalog contributes the Type from its
            // metadata, so the type list is fixed when the view model is constructed.
            DaldaVia.UI.Common.Composition.CompositionCatalog.Current.GetExports<ApplicationModule, ApplicationModuleMetadata>().ToList().ForEach(m => UIModuleTypes.Add(m.Metadata.Type));
        }

        #region properties

        public string UIModuleName { get; set; }
        public string UIModuleInvariantFriendlyName { get; set; }
        public ObservableCollection<Type> UIModuleTypes { get; set; }
        public Type UIModuleType { get; set; }
        public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }

        #endregion properties

        /// <summary>
        /// Three checks run in sequence, and each later one runs only if the earlier ones left
        /// result empty. For example, Validate(null) with a valid name, an empty friendly name and
        /// no type returns NewModule_InvariantFriendlyNameRequired. Unlike the other dialogs, the
        /// module name is not checked against existing modules.
        /// </summary>
        protected override string Validate(string property)
        {
            var result = string.Empty;
            if (property == "UIModuleName" || String.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(UIModuleName))
                { result = Resources.NewModule_NameRequired; }
                    
                else if (!DaldaVia.UI.Common.ModelElementExtensions.IsValidIdentifier(UIModuleName))
                { result = Resources.NewModule_NameNotValid;}
            }

            if (string.IsNullOrEmpty(result))
            {
                if (property == "UIModuleInvariantFriendlyName" || String.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(UIModuleInvariantFriendlyName))
                    { result = Resources.NewModule_InvariantFriendlyNameRequired; }
                }
            }

            if (string.IsNullOrEmpty(result))
            {
                if (property == "UIModuleType" || String.IsNullOrEmpty(property))
                {
                    if (this.UIModuleType == null)
                    { result = Resources.NewModule_TypeRequired; }
                }
            }

            return result;
        }

    }
}
