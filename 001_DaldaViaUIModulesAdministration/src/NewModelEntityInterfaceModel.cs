/*
 * Lists the interface types a model entity can take on and validates the user's choice among them.
 * The constructor scans the types in the module that declares IDuration and keeps those that carry
 * ModelEntityInterfaceAttribute themselves; inherited attributes are not counted because the
 * inherit flag is false. SelectedInterface raises change notification, and Validate only requires
 * it to be non-null.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Dialogs;
using System.Linq;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityInterfaceModel : ViewModel
    {
        Type selectedInterface;

        public NewModelEntityInterfaceModel()
        {
            this.Interfaces = new ObservableCollection<Type>();
            // Module.GetTypes returns only the types of that one module, so types declared
            // elsewhere are never offered. The list is filled once, at construction.
            foreach (var t in typeof(IDuration)
                                .Module
                                .GetTypes()
                                .Where(t => t.GetCustomAttributes(typeof(ModelEntityInterfaceAttribute), false)
                                              .Count() > 0))
            {
                this.Interfaces.Add(t);
            }
        }

        public ICommand SubmitDialogCommand { get; set; }
        public ObservableCollection<Type> Interfaces { get; private set; }
        public Type SelectedInterface 
        {
            get { return this.selectedInterface; }
            set
            {
                this.selectedInterface = value;
                this.OnPropertyChanged("SelectedInterface");
            }
        }

        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;
            if (property == "SelectedInterface" || string.IsNullOrEmpty(property))
            {
                if (this.SelectedInterface == null)
                {
                    errorMessage = Properties.Resources.NewModelEntityInterface_InterfaceRequired;
                }
            }
            return errorMessage;
        }
    }
}
