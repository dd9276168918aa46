/*
 * Holds the inputs for a new relation between model entities: the relation name, the invariant
 * friendly name, the target entity and the back-reference name, each raising change notification
 * when set. Assigning WriteableModel fills ModelEntities with that model's entities. Validate runs
 * the name, friendly-name, target and back-reference checks in that order. It stops at the first
 * failure and returns an empty string when all pass.
 */
using System.ComponentModel.Composition;
using System.Windows.Threading;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Linq;
using DaldaVia.UI.Common.Modularity;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Dialogs;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Common.Commands;

namespace DaldaVia.UI.Modules.Administration
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityRelationModel : ViewModel
    {
        private DataContextConnection dataContextConnection;
        private string relationName;
        private string invariantFriendlyName;
        private string backReferenceName;
        private ModelEntity relationTarget;
        private Model writeableModel;

        public NewModelEntityRelationModel()
        {
            // The collection is created once and never replaced, so anything bound to
            // ModelEntities keeps the same instance while WriteableModel adds to it.
            this.ModelEntities = new ObservableCollection<ModelEntityBase>(); 
        }

        public ICommand SubmitDialogCommand { get; set; }
        public string RelationName
        {
            get { return this.relationName; }
            set
            {
                this.relationName = value;
                this.OnPropertyChanged("RelationName");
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
        public string BackReferenceName
        {
            get { return this.backReferenceName; }
            set
            {
                this.backReferenceName = value;
                this.OnPropertyChanged("BackReferenceName");
                
            }
        }
        public ModelEntity RelationTarget
        {
            get { return this.relationTarget; }
            set
            {
                this.relationTarget = value;
                this.OnPropertyChanged("RelationTarget");
            }
        }
        public Model WriteableModel
        {
            get { return this.writeableModel; }
            set
            {
                // The new value must not be null, because GetModelEntities is called on it right
                // away. Each assignment appends that model's entities, called with false, to
                // ModelEntities without clearing what an earlier assignment added.
                this.writeableModel = value;

                // ToList materialises the entities before any are added. The WriteableModel
                // notification is raised only after the list is filled, so listeners already see
                // the entries.
                this.WriteableModel.GetModelEntities(false).ToList().ForEach(en => this.ModelEntities.Add(en));

                this.OnPropertyChanged("WriteableModel");
            }
        }
        public ObservableCollection<ModelEntityBase> ModelEntities { get; private set; }
        
        protected override string Validate(string property)
        {
            string errorMessage = string.Empty;
            // Example: with RelationName Owner and an empty InvariantFriendlyName, validating
            // everything returns the friendly-name message, while validating only RelationName
            // returns an empty string.
            if (property == "RelationName" || string.IsNullOrEmpty(property))
            {
                if (string.IsNullOrEmpty(this.RelationName))
                {
                    errorMessage = Properties.Resources.NewModelEntityRelation_NameRequired;
                }
                else if (!this.RelationName.IsValidIdentifier())
                {
                    errorMessage = Properties.Resources.NewModelEntityRelation_NameNotValid;
                }
            }
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(this.InvariantFriendlyName))
                    {
                        errorMessage = Properties.Resources.NewModelEntityRelation_InvariantFriendlyNameRequired;
                    }
                }
            }
            if (string.IsNullOrEmpty(errorMessage))
            {
                if (property == "RelationTarget" || string.IsNullOrEmpty(property))
                {
                    if (this.RelationTarget == null)
                    {
                        errorMessage = Properties.Resources.NewModelEntityRelation_RelatesToRequired;
                    }
                }
            }
            if (string.IsNullOrEmpty(errorMessage))
            {
                // The back-reference name follows the same rules as the relation name: it is
                // required and must be a valid identifier.
                if (property == "BackReferenceName" || string.IsNullOrEmpty(property))
                {
                    if (string.IsNullOrEmpty(this.BackReferenceName))
                    {
                        errorMessage = Properties.Resources.NewModelEntityRelation_BackReferenceNameRequired;
                    }
                    else if (!this.BackReferenceName.IsValidIdentifier())
                    {
                        errorMessage = Properties.Resources.NewModelEntityRelation_BackReferenceNameNotValid;
                    }
                }
            }
            return errorMessage;
        }

    }
}
