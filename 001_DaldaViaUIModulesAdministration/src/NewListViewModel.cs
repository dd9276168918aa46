/*
 * View model for creating a list: a view name plus the model entity it shows. Assigning
 * DataContextConnection loads the connected model's entities into ModelEntities for selection.
 * Validate checks the name against existing entity views and requires an entity, returning an
 * empty string when valid.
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
    public class NewListViewModel : ViewModel
    {
        #region fields

        #endregion fields

        #region constructors

        /// <summary>
        /// The collection is created here so the DataContextConnection setter has somewhere to add
        /// entities.
        /// </summary>
        public NewListViewModel()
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
            // The setter stores the connection and appends the result of GetModelEntities(false),
            // where the form dialog passes true. It appends without clearing, and it needs a
            // non-null connection whose model is loaded.
            set
            {
                this.dataContextConnection = value;
                var es = value.DataContext.Model.GetModelEntities(false);
                es.ToList().ForEach(en => this.ModelEntities.Add(en));
            }
        }
        public string ViewName { get; set; }
        public ModelEntityBase ModelEntity { get; set; }
        public ObservableCollection<ModelEntityBase> ModelEntities { get; private set; }
        public ICommand SubmitDialogCommand { get; set; }

        #endregion properties

        /// <summary>
        /// The name is checked first, in the order required, identifier syntax, then not already an
        /// entity view. The entity check runs only when the name gave no message. For example,
        /// Validate(null) with ViewName empty returns NewList_NameRequired even if ModelEntity is
        /// also null.
        /// </summary>
        protected override string Validate(string property)
        {
            var result = string.Empty;
            if (property == "ViewName" || String.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(ViewName))
                { result = Resources.NewList_NameRequired; }
                else if (!DaldaVia.UI.Common.ModelElementExtensions.IsValidIdentifier(ViewName))
                { result = Resources.NewList_NameNotValid; }
                else if (this.DataContextConnection.DataContext.Model.EntityViews.Contains(ViewName))
                { result = Resources.NewList_ListAlreadyExists; }
            }
            if (string.IsNullOrEmpty(result))
            {
                if (property == "ModelEntity" || String.IsNullOrEmpty(property))
                {
                    if (this.ModelEntity == null)
                    { result = Resources.NewList_EntityRequired; }
                }
            }
            return result;
        }
    }
}
