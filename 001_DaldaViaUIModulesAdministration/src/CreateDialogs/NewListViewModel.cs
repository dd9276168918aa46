/*
 * Backs the create-list dialog, holding a view name and the entity the list is based on. It works
 * like the form dialog: assigning DataContextConnection loads the selectable entities and gives
 * Validate access to the model, so it must be set first. Validation returns one message at a time,
 * checking the name before the entity. The submit command is assigned externally.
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
    public class NewListViewModel : ViewModel
	{
        public NewListViewModel()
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
                // Each assignment appends the model's entities without clearing, so setting it
                // twice lists them twice. The flag depends on whether the suite name differs from
                // "daldavia".
                DataContextConnection.DataContext.Model.GetModelEntities(GlobalApplicationResources.ApplicationSuiteName != "daldavia").ToList().ForEach(en => ModelEntities.Add(en));
            }
        }

        public string ViewName { get; set; }
        public ModelEntityBase ModelEntity { get; set; }
		public ObservableCollection<ModelEntityBase> ModelEntities { get; private set; }

        public ICommand SubmitDialogCommand { get; set; }

		protected override string Validate(string property)
		{
			var validationString = string.Empty;
			// When the property is null or empty, every field is checked; otherwise only the named
			// one is. Name checks stop at the first failure: empty, then not a valid identifier,
			// then already taken.
			if (property == nameof(ViewName) || string.IsNullOrEmpty(property))
			{
                if (string.IsNullOrEmpty(ViewName))
				{
					validationString = Resources.NewList_NameRequired;
				}
                else if (!ViewName.IsValidIdentifier())
				{
					validationString = Resources.NewList_NameNotValid;
				}
				else if (DataContextConnection.DataContext.Model.EntityViews.Contains(ViewName))
				{
					// This is reached only for a non-empty, valid identifier that the model's
					// EntityViews already contains. It needs DataContextConnection to be set.
					validationString = Resources.NewList_ListAlreadyExists;
				}
			}
			if (string.IsNullOrEmpty(validationString))
			{
				// This is skipped when a name message is already set, so a missing entity is
				// reported only after the name is acceptable.
				if (property == nameof(ModelEntity) || string.IsNullOrEmpty(property))
				{
					if (ModelEntity == null)
					{
						validationString = Resources.NewList_EntityRequired;
					}
				}
			}
			return validationString;
		}
	}
}
