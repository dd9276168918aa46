/*
 * Holds the values a user enters for a new relation, offers the writeable model's entities as
 * possible targets, checks the entries and builds a Relation from them. Each setter raises a
 * property-change notification with its property's name. ModelEntities stays empty until
 * WriteableModel is assigned. Once the entries pass Validate, CreateRelationInstance copies them
 * into a new Relation.
 */
namespace DaldaVia.UI.Modules.Administration.CreateDialogs {
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;
    using DaldaVia.Data.DataModel;
    using DaldaVia.UI.Common;
    using DaldaVia.UI.Common.Modularity;
    using DaldaVia.UI.Modules.Administration.Properties;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class NewModelEntityRelationModel : ViewModel {
        private string relationName;
        private string invariantFriendlyName;
        private string backReferenceName;
        private string invariantFriendlyBackReferenceName;
        private ModelEntity relationTarget;
        private Model writeableModel;

        /// <summary>
        /// Creates the target list once. Its setter is private, so bindings and the WriteableModel
        /// setter all work on this same instance.
        /// </summary>
        public NewModelEntityRelationModel() {
            ModelEntities = new ObservableCollection<ModelEntityBase>();
        }

        public ICommand SubmitDialogCommand { get; set; }

        public string RelationName {
            get { return this.relationName; }
            set {
                this.relationName = value; OnPropertyChanged("RelationName");
            }
        }
        public string InvariantFriendlyName {
            get { return this.invariantFriendlyName; }
            set {
                this.invariantFriendlyName = value; OnPropertyChanged("InvariantFriendlyName");
            }
        }
        public string BackReferenceName {
            get { return this.backReferenceName; }
            set {
                this.backReferenceName = value; OnPropertyChanged("BackReferenceName");
            }
        }
        public string InvariantFriendlyBackReferenceName {
            get { return this.invariantFriendlyBackReferenceName; }
            set {
                this.invariantFriendlyBackReferenceName = value; OnPropertyChanged("InvariantFriendlyBackReferenceName");
            }
        }
        public ModelEntity RelationTarget {
            get { return this.relationTarget; }
            set {
                this.relationTarget = value; OnPropertyChanged("RelationTarget");
            }
        }
        /// <summary>
        /// The assigned model must not be null, because GetModelEntities is called on it right away
        /// to fill ModelEntities.
        /// </summary>
        public Model WriteableModel {
            get { return this.writeableModel; }
            set {
                this.writeableModel = value;
                // Appends every entity returned for the new model to ModelEntities. The collection
                // is never cleared here, so a second assignment adds to the existing items. The
                // flag passed is true for any suite name other than "daldavia".
                this.WriteableModel.GetModelEntities(GlobalApplicationResources.ApplicationSuiteName != "daldavia").ToList().ForEach(en => {
                    this.ModelEntities.Add(en);
                });
                OnPropertyChanged("WriteableModel");
            }
        }

        public ObservableCollection<ModelEntityBase> ModelEntities { get; private set; }

        /// <summary>
        /// Copies the five entered values into a new Relation. It checks nothing itself, so calling
        /// it before validation can yield empty names or a null Target.
        /// </summary>
        public Relation CreateRelationInstance() {
            var result = new Relation();
            result.Name = this.RelationName;
            result.InvariantFriendlyName = this.InvariantFriendlyName;
            result.Target = this.RelationTarget;
            result.BackReferenceName = this.BackReferenceName;
            result.BackReferenceInvariantFriendlyName = this.InvariantFriendlyBackReferenceName;
            return result;
        }

        /// <summary>
        /// Returns the message for the first failing check, or an empty string when all pass. A
        /// null or empty property name checks every field. Checks run in this order: relation name,
        /// invariant friendly name, invariant friendly back-reference name, target, back-reference
        /// name. Example: with property null, RelationName "Orders" and InvariantFriendlyName
        /// empty, the result is the InvariantFriendlyNameRequired message and the later checks are
        /// skipped.
        /// </summary>
        protected override string Validate(string property) {
            string exception = string.Empty;

            // Presence is tested before IsValidIdentifier, so an empty name reports the required
            // message, not the invalid one.
            if (property == "RelationName" || string.IsNullOrEmpty(property)) {
                if (string.IsNullOrEmpty(this.RelationName)) {
                    exception = Resources.NewModelEntityRelation_NameRequired;
                } else if (!this.RelationName.IsValidIdentifier()) {
                    exception = Resources.NewModelEntityRelation_NameNotValid;
                }
            }
            // Each later block runs only while no message has been found, so at most one message
            // is returned.
            if (string.IsNullOrEmpty(exception)) {
                if (property == "InvariantFriendlyName" || string.IsNullOrEmpty(property)) {
                    if (string.IsNullOrEmpty(this.InvariantFriendlyName)) {
                        exception = Resources.NewModelEntityRelation_InvariantFriendlyNameRequired;
                    }
                }
            }
            if (string.IsNullOrEmpty(exception)) {
                if (property == "InvariantFriendlyBackReferenceName" || string.IsNullOrEmpty(property)) {
                    if (string.IsNullOrEmpty(this.InvariantFriendlyBackReferenceName)) {
                        exception = Resources.NewModelEntityRelation_InvariantFriendlyBackReferenceNameRequired;
                    }
                }
            }
            if (string.IsNullOrEmpty(exception)) {
                // The target is a selected entity, so it is checked against null rather than for
                // an empty string.
                if (property == "RelationTarget" || string.IsNullOrEmpty(property)) {
                    if (this.RelationTarget == null) {
                        exception = Resources.NewModelEntityRelation_RelatesToRequired;
                    }
                }
            }
            if (string.IsNullOrEmpty(exception)) {
                // Same two-step rule as the relation name: presence first, then IsValidIdentifier.
                if (property == "BackReferenceName" || string.IsNullOrEmpty(property)) {
                    if (string.IsNullOrEmpty(this.BackReferenceName)) {
                        exception = Resources.NewModelEntityRelation_BackReferenceNameRequired;
                    } else if (!this.BackReferenceName.IsValidIdentifier()) {
                        exception = Resources.NewModelEntityRelation_BackReferenceNameNotValid;
                    }
                }
            }
            return exception;
        }
    }
}
