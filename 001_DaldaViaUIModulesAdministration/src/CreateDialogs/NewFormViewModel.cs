/*
 * Backs the create-form dialog: it lists the model's entities, holds the typed form name and the
 * chosen entity, and validates both. DataContextConnection must be assigned before the dialog is
 * used, because that fills ModelEntities and the uniqueness check reads the model through it.
 * SubmitDialogCommand is set from outside.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration.CreateDialogs
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class NewFormViewModel : ViewModel
	{
		public NewFormViewModel()
		{
			ModelEntities = new ObservableCollection<ModelEntityBase>();
		}

		DataContextConnection dataContextConnection;
		public DataContextConnection DataContextConnection
		{
			get
			{
				return dataContextConnection;
			}

			set
			{
				dataContextConnection = value;
				// Adds each entity returned by GetModelEntities(true) to ModelEntities. Entries
				// already there are kept, so every assignment appends.
				DataContextConnection.DataContext.Model.GetModelEntities(true).ToList().ForEach(en => ModelEntities.Add(en));
			}
		}

		public string FormName { get; set; }
        public ModelEntityBase ModelEntity { get; set; }
		public ObservableCollection<ModelEntityBase> ModelEntities { get; private set; }

		public ICommand SubmitDialogCommand { get; set; }

		protected override string Validate(string property)
		{
			var validationString = string.Empty;
			// A null or empty property name asks for a full check. The checks run in order and the
			// first failing message is returned; an empty string means valid.
			if (property == nameof(FormName) || string.IsNullOrEmpty(property))
			{
				if (string.IsNullOrEmpty(FormName))
				{
					validationString = Resources.NewForm_NameRequired;
				}
                else if (!FormName.IsValidIdentifier())
				{
					validationString = Resources.NewForm_NameNotValid;
				}
				else if (DataContextConnection.DataContext.Model.EntityViews.Contains(FormName))
				{
					validationString = Resources.NewForm_FormAlreadyExists;
				}
			}
			if (string.IsNullOrEmpty(validationString))
			{
				// The entity check runs only if the name passed, so at most one message comes back
				// per call.
				if (property == nameof(ModelEntity) || string.IsNullOrEmpty(property))
				{
					if (ModelEntity == null)
					{
						validationString = Resources.NewForm_EntityRequired;
					}
				}
			}
			return validationString;
		}
	}
}
