/*
 * Holds the input of the new-property dialog: a name, an invariant friendly name and one of seven
 * property types. After submitting, CreateSelectedInstance turns that input into a ModelProperty.
 * ModelEntity must be set before validation, because the duplicate check reads its Properties. The
 * three editable values raise change notifications by string name, and Validate compares against
 * the same strings.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class NewModelEntityPropertyModel : DaldaVia.UI.Common.Modularity.ViewModel
	{
		public NewModelEntityPropertyModel()
		{
			// The seven offered types, in display order. CreateSelectedInstance handles exactly
			// these.
			DataTypes = new ObservableCollection<Type>();
			DataTypes.Add(typeof(TextProperty));
			DataTypes.Add(typeof(DateProperty));
			DataTypes.Add(typeof(DateTimeProperty));
			DataTypes.Add(typeof(NumericProperty));
			DataTypes.Add(typeof(BooleanProperty));
			DataTypes.Add(typeof(GuidProperty));
			DataTypes.Add(typeof(CalculatedProperty));
		}

		public System.Windows.Input.ICommand SubmitDialogCommand { get; set; }
		public ObservableCollection<Type> DataTypes { get; private set; }
        public ModelEntityBase ModelEntity { get; set; }

		private Type selectedDataType;
		public Type SelectedDataType
		{
			get { return selectedDataType; }
			set
			{
				selectedDataType = value;
				OnPropertyChanged("SelectedDataType");
			}
		}

		private string propertyName;
		public string PropertyName
		{
			get
			{
				return propertyName;
			}
			set
			{
				propertyName = value;
				OnPropertyChanged("PropertyName");
			}
		}

		private string invariantFriendlyName;
		public string InvariantFriendlyName
		{
			get
			{
				return invariantFriendlyName;
			}
			set
			{
				invariantFriendlyName = value;
				OnPropertyChanged("InvariantFriendlyName");
			}
		}

		/// <summary>
		/// Picks the branch matching SelectedDataType and copies both names into the new object.
		/// Only TextProperty gets an extra value, MaxStorageSize 100. For example, TextProperty
		/// with name Street yields a TextProperty named Street with size 100. A null or unlisted
		/// type falls through and returns null.
		/// </summary>
		public ModelProperty CreateSelectedInstance()
		{
			ModelProperty ret = null;
			if (SelectedDataType == typeof(TextProperty))
				return new TextProperty { Name = PropertyName, InvariantFriendlyName = InvariantFriendlyName, MaxStorageSize = 100 };
			if (SelectedDataType == typeof(GuidProperty))
				return new GuidProperty { Name = PropertyName, InvariantFriendlyName = InvariantFriendlyName };
			if (SelectedDataType == typeof(DateProperty))
				return new DateProperty { Name = PropertyName, InvariantFriendlyName = InvariantFriendlyName };
			if (SelectedDataType == typeof(DateTimeProperty))
				return new DateTimeProperty { Name = PropertyName, InvariantFriendlyName = InvariantFriendlyName };
			if (SelectedDataType == typeof(NumericProperty))
				return new NumericProperty { Name = PropertyName, InvariantFriendlyName = InvariantFriendlyName };
			if (SelectedDataType == typeof(BooleanProperty))
				return new BooleanProperty { Name = PropertyName, InvariantFriendlyName = InvariantFriendlyName };
			if (SelectedDataType == typeof(CalculatedProperty))
				return new CalculatedProperty { Name = PropertyName, InvariantFriendlyName = InvariantFriendlyName };

			return ret;
		}

		protected override string Validate(string property)
		{
			var validationString = string.Empty;
			// The property strings here must match those passed to OnPropertyChanged. A null or
			// empty property checks all three fields in order: name, friendly name, then data
			// type.
			if (property == "PropertyName" || string.IsNullOrEmpty(property))
			{
				if (string.IsNullOrEmpty(PropertyName))
				{
					validationString = Resources.NewModelEntityProperty_NameRequired;
				}
				else if (!PropertyName.IsValidIdentifier())
				{
					validationString = Resources.NewModelEntityProperty_NameNotValid;
				}
				else if (ModelEntity.Properties.Contains(PropertyName) || ModelEntity.Properties.Contains("USR_" + PropertyName))
				{
					// A name also counts as taken when it exists with a USR_ prefix. For example,
					// Street is rejected if the entity has Street or USR_Street.
					validationString = Resources.NewModelEntityProperty_PropertyAlreadyExists;
				}
			}
			if (string.IsNullOrEmpty(validationString))
			{
				if (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property))
				{
					if (string.IsNullOrEmpty(InvariantFriendlyName))
					{
						validationString = Resources.NewModelEntityProperty_InvariantFriendlyNameRequired;
					}
				}
			}
			if (string.IsNullOrEmpty(validationString))
			{
				// Each later check runs only while no earlier message is set, so one error is
				// reported at a time.
				if (property == "SelectedDataType" || string.IsNullOrEmpty(property))
				{
					if (SelectedDataType == null)
					{
						validationString = Resources.NewModelEntityProperty_DataTypeRequired;
					}
				}
			}
			return validationString;
		}
	}
}
