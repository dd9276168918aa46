/*
 * View model for creating a form: a form name plus the model entity it is built on. Assigning
 * DataContextConnection fills ModelEntities from the connected model for the entity picker.
 * Validate then checks the name against existing entity views and requires an entity, returning an
 * empty string when both pass.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.Data.DataModel;
using System.Collections.ObjectModel;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class NewFormViewModel : ViewModel
    {
        #region fields

        #endregion fields

        #region constructors

        /// <summary>
        /// The collection must exist before DataContextConnection is assigned, because the setter
        /// adds into it.
        /// </summary>
        public NewFormViewModel()
        {
            ModelEntities = new ObservableCollection<ModelEntityBase>();
        }

        #endregion constructors

        #region properties
        private DataContextConnection dataContextConnection;
        public DataContextConnection DataContextConnection
        {
            get
            {
                return dataContextConnection;
            }
            // The setter stores the connection, then appends the model's entities obtained with
            // GetModelEntities(true). Entries are added to the existing collection rather than
            // replacing it, and the assigned value must be non-null with a loaded model.
            set
            {
                this.dataContextConnection = value;
                var es = value.DataContext.Model.GetModelEntities(true);
                es.ToList().ForEach(en => this.ModelEntities.Add(en));
            }
        }
        public string FormName { get; set; }
        public ModelEntityBase ModelEntity { get; set; }
        public ObservableCollection<ModelEntityBase> ModelEntities { get; private set; }
        public ICommand SubmitDialogCommand { get; set; }

        #endregion properties

        /// <summary>
        /// The name is checked first; the entity check runs only if the name produced no message.
        /// For example, Validate(null) with a valid, unused FormName and ModelEntity null returns
        /// NewForm_EntityRequired. Validate("ModelEntity") skips the name block entirely, so it
        /// reports the missing entity even when the name is bad.
        /// </summary>
        protected override string Validate(string property)
        {
            var result = string.Empty;
            if (property == "FormName" || String.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(FormName))
                { result = Resources.NewForm_NameRequired; }
                else if (!DaldaVia.UI.Common.ModelElementExtensions.IsValidIdentifier(FormName))
                { result = Resources.NewForm_NameNotValid; }
                else if (this.DataContextConnection.DataContext.Model.EntityViews.Contains(FormName))
                { result = Resources.NewForm_FormAlreadyExists; }
            }
            if (string.IsNullOrEmpty(result))
            {
                if (property == "ModelEntity" || String.IsNullOrEmpty(property))
                {
                    if (this.ModelEntity == null)
                    { result = Resources.NewForm_EntityRequired; }
                }
            }
            return result;
        }
    }
}
