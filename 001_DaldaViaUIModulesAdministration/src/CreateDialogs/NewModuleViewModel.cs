/*
 * Backs the new-module dialog. At construction it collects the module types offered by the
 * composition catalog into UIModuleTypes. It then holds the chosen name, invariant friendly name
 * and type, and validates them in that order. Only emptiness and identifier form are checked for
 * the name; nothing is compared against existing modules. SubmitDialogCommand is assigned from
 * outside.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DaldaVia.Common.Modularity;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class NewModuleViewModel : ViewModel
	{
        public NewModuleViewModel()
        {
            UIModuleTypes = new ObservableCollection<Type>();
            // Reads every ApplicationModule export with ApplicationModuleMetadata from
            // CompositionCatalog.Current and adds each export's Metadata.Type. So
            // CompositionCatalog.Current must be available when the view model is constructed.
            CompositionCatalog.Current.GetExports<ApplicationModule, ApplicationModuleMetadata>().ToList().ForEach(m => UIModuleTypes.Add(m.Metadata.Type));
        }

        public string UIModuleName { get; set; }
        public string UIModuleInvariantFriendlyName { get; set; }
        public ObservableCollection<Type> UIModuleTypes { get; set; }
        public Type UIModuleType { get; set; }

        public ICommand SubmitDialogCommand { get; set; }

        protected override string Validate(string property)
        {
            var validationString = string.Empty;
            // A null or empty property means a full check. Each later block runs only if no
            // message is set yet, so the first failure is returned.
            if (property == nameof(UIModuleName) || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(UIModuleName))
                {
                    validationString = Resources.NewModule_NameRequired;
                }
                else if (!UIModuleName.IsValidIdentifier())
                {
                    validationString = Resources.NewModule_NameNotValid;
                }
            }
            if (string.IsNullOrEmpty(validationString))
            {
                if (property == nameof(UIModuleInvariantFriendlyName) || string.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(UIModuleInvariantFriendlyName))
                    {
                        validationString = Resources.NewModule_InvariantFriendlyNameRequired;
                    }
                }
            }
            if (string.IsNullOrEmpty(validationString))
            {
                if (property == nameof(UIModuleType) || string.IsNullOrEmpty(property))
                {
                    if (UIModuleType == null)
                    {
                        validationString = Resources.NewModule_TypeRequired;
                    }
                }
            }
            return validationString;
        }
    }
}
