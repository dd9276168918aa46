/*
 * View model behind the new-entity dialog, holding the entered name and checking it. Validate
 * returns an empty string when valid, otherwise a localized message. The uniqueness check reads
 * the current model through DataContextConnection.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common.Modularity;
using System.Windows.Input;
using DaldaVia.UI.Common;
using DaldaVia.UI.Modules.Administration.Properties;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class NewEntityViewModel : DocumentViewModel
    {
        #region properties
        public ICommand SubmitDialogCommand { get; set; }
        public string EntityName { get; set; }
        #endregion properties

        /// <summary>
        /// A null or empty property name means the whole object is being checked. The checks run in
        /// order (required, identifier syntax, not already an entity), and only the first failure
        /// is returned. For example, an empty EntityName yields NewEntity_NameRequired without
        /// reaching the model lookup.
        /// </summary>
        protected override string Validate(string property)
        {
            var result = string.Empty;
            if (property == "EntityName" || String.IsNullOrEmpty( property))
            {
                if (string.IsNullOrEmpty(EntityName))
                { result = Resources.NewEntity_NameRequired; }
                else if (!DaldaVia.UI.Common.ModelElementExtensions.IsValidIdentifier(EntityName))
                { result = Resources.NewEntity_NameNotValid; }
                else if (this.DataContextConnection.DataContext.Model.Entities.Contains(EntityName))
                { result = Resources.NewEntity_EntityAlreadyExists; }
            }
            return result;
        }
    }
}
