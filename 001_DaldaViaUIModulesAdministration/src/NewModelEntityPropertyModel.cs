/*
 * Backs the dialog that adds a property to a model entity. It offers a fixed set of property data
 * types and holds the property name, the invariant friendly name and the chosen type, each of
 * which raises change notification when set. Validate checks the name, then the friendly name,
 * then the data type, and returns only the first failure, or an empty string when all pass.
 * ModelEntity must be set before a non-empty, valid name is validated, because the duplicate check
 * reads its Properties.
 */
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Dialogs;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityPropertyModel : ViewModel
    {
        private Type selectedDataType;
        private string propertyName;
        private string invariantFriendlyName;

        public NewModelEntityPropertyModel()
        {
            // Seven property kinds are added in this order. SelectedDataType starts out null, so a
            // fresh dialog fails the data-type check until a type is picked.
            this.DataTypes = new ObservableCollection<Type>();
            this.DataTypes.Add(typeof(TextProperty));
            this.DataTypes.Add(typeof(DateProperty));
            this.DataTypes.Add(typeof(DateTimeProperty));
            this.DataTypes.Add(typeof(NumericProperty));
            this.DataTypes.Add(typeof(BooleanProperty));
            this.DataTypes.Add(typeof(GuidProperty));
            this.DataTypes.Add(typeof(CalculatedProperty));
        }

        public ICommand SubmitDialogCommand { get; set; }
        public ObservableCollection<Type> DataTypes { get; private set; }
        public ModelEntityBase ModelEntity { get; set; }
        public Type SelectedDataType 
        {
            get { return this.selectedDataType; }
            set
            {
                this.selectedDataType = value;
                this.OnPropertyChanged("SelectedDataType");
            }
        }
        public string PropertyName
        {
            get { return this.propertyName; }
            set
            {
                this.propertyName = value;
                this.OnPropertyChanged("PropertyName");
            }
        }
        public string InvariantFriendlyName
        {
            get { return this.invariantFriendlyName; }
            set
            {
                this.invariantFriendlyName = value;
                this.OnPropertyChanged("InvariantFriendlyName");
            }
        }

        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;
            // The duplicate check counts either spelling of a name as taken. For example,
            // PropertyName Cost is rejected if the entity already has Cost or USR_Cost.
            if (property == "PropertyName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.PropertyName))
                {
                    errorMessage = Properties.Resources.NewModelEntityProperty_NameRequired;
                }
                else if (!this.PropertyName.IsValidIdentifier())
                {
                    errorMessage = Properties.Resources.NewModelEntityProperty_NameNotValid;
                }
                else if(this.ModelEntity.Properties.Contains(this.PropertyName) || this.ModelEntity.Properties.Contains("USR_" + this.PropertyName))
                {
                    errorMessage = Properties.Resources.NewModelEntityProperty_PropertyAlreadyExists;
                }
            }
            // Each later check runs only when nothing has failed so far, so a whole-object
            // validation of an empty form reports the name error first.
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(this.InvariantFriendlyName))
                    {
                        errorMessage = Properties.Resources.NewModelEntityProperty_InvariantFriendlyNameRequired;
                    }
                }
            }
            if (string.IsNullOrEmpty(errorMessage))
            {
                // Only a null type fails here; the value is not compared against DataTypes.
                if (property == "SelectedDataType" || string.IsNullOrEmpty(property))
                {
                    if (this.SelectedDataType == null)
                    {
                        errorMessage = Properties.Resources.NewModelEntityProperty_DataTypeRequired;
                    }
                }
            }
            return errorMessage;
        }
    }
}
