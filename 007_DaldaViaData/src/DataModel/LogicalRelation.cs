/*
 * Models a relation that a TCQL condition over Current and Target computes instead of a stored
 * column, with its own target, nullability and optional link to the Relation it mirrors. Each
 * constructor and deserialization call InitializeObject before any further setup. The copy
 * constructor and ShallowCopy make new relations from an existing one in different depths.
 * Validate adds messages for a missing target or empty condition on top of the base checks.
 */
namespace DaldaVia.Data.DataModel
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    using Newtonsoft.Json;

    using DaldaVia.Data.Security;

    /// <summary>
    /// A relation that is not stored as a column: the related objects of the target entity are those for
    /// which <see cref="Condition"/> (a TCQL expression over Current and Target) holds. It may stand for the
    /// back reference of a <see cref="CorrespondingRelation"/> of the target.
    /// </summary>
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    public class LogicalRelation : RelationBase
    {
        private ModelEntityBase target;
        /// <summary>
        /// Relations start out nullable; the copy constructor carries the flag over.
        /// </summary>
        private bool isNullable = true;
        private string condition;
        private Relation correspondingRelation;

        public LogicalRelation()
        {
            this.InitializeObject();
        }

        public LogicalRelation(PersistBehavior persistBehavior)
            : this()
        {
            // Uses the internal setter, so the behavior is stored without going through the
            // PersistBehavior property.
            this.SetPersistBehavior(persistBehavior);
        }

        public LogicalRelation(LogicalRelation element)
            : base(element)
        {
            this.InitializeObject();
            // Adds new Permission objects built from the source's, not the source's own instances.
            foreach (Permission permission in element.Permissions)
            {
                this.Permissions.Add(new Permission(permission));
            }

            this.isNullable = element.isNullable;
            this.condition = element.condition;
            // Takes the live relation's current name, or the stored name when the source holds no
            // Relation object; the copy gets only the name, and its CorrespondingRelation stays
            // null.
            this.CorrespondingRelationName = element.CorrespondingRelation != null ? element.CorrespondingRelation.Name : element.CorrespondingRelationName;
        }

        public LogicalRelation(IEnumerable<KeyValuePair<object, object>> properties)
            : base(properties)
        {
            this.InitializeObject();
        }

        public override ModelEntityBase Target
        {
            get { return this.target; }
            set
            {
                this.target = value;
                this.OnPropertyChanged("Target");
            }
        }

        [JsonProperty]
        public override bool IsNullable
        {
            get { return this.isNullable; }
            set
            {
                this.isNullable = value;
                this.OnPropertyChanged("IsNullable");
            }
        }

        /// <summary>
        /// Gets or sets the TCQL condition joining Current (the parent entity) and Target.
        /// </summary>
        [DataMember]
        [JsonProperty]
        public string Condition
        {
            get { return this.condition; }
            set
            {
                this.condition = value;
                this.OnPropertyChanged("Condition");
            }
        }

        /// <summary>
        /// Gets or sets the relation of the target entity whose back reference this logical relation is.
        /// </summary>
        public Relation CorrespondingRelation
        {
            get { return this.correspondingRelation; }
            set
            {
                this.correspondingRelation = value;
                // Keeps the name in step with the object; setting null clears both.
                this.CorrespondingRelationName = value != null ? value.Name : null;
                this.OnPropertyChanged("CorrespondingRelation");
            }
        }

        internal string CorrespondingRelationName { get; set; }

        public override void Accept(ModelElementVisitor visitor)
        {
            visitor.Visit(this);
        }

        public override RelationBase ShallowCopy(string name, PersistBehavior persistBehavior, Ownership ownership, bool ignorePermissions = false, bool ignoreDefaultValues = false)
        {
            // MemberwiseClone copies fields as they are, so reference fields such as target and
            // correspondingRelation point to the same objects as the original's.
            var shallowCopy = this.MemberwiseClone() as LogicalRelation;
            // SetName strips any prefix and ownership comes from its own argument: name "SYS_X"
            // with User ownership gives Name "USR_X".
            shallowCopy.SetName(name);
            shallowCopy.SetOwnership(ownership);
            shallowCopy.SetPersistBehavior(persistBehavior);
            if (ignorePermissions)
            {
                shallowCopy.RemovePermissions();
            }

            return shallowCopy;
        }

        public override RelationBase ShallowCopy()
        {
            // Name is the prefixed form, which SetName strips again, so the copy keeps the same
            // name.
            return this.ShallowCopy(this.Name, this.PersistBehavior, this.Ownership);
        }

        [OnDeserializing]
        public void OnDeserializing(StreamingContext context)
        {
            // Data contract deserialization runs no constructor, so this runs InitializeObject
            // before members are filled in.
            this.InitializeObject();
        }

        protected internal override void Validate(ref IList<PropertyValidationMessage> messages, bool validateRecursively)
        {
            base.Validate(ref messages, validateRecursively);

            if (this.Target == null)
            {
                messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "Target", ErrorMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, "The logical relation '{0}' has no target.", this.Name) });
            }

            // An empty condition counts as missing, the same as null.
            if (string.IsNullOrEmpty(this.Condition))
            {
                messages.Add(new PropertyValidationMessage { TypeName = this.GetType().Name, PropertyName = "Condition", ErrorMessage = string.Format(System.Globalization.CultureInfo.InvariantCulture, "The logical relation '{0}' has no condition.", this.Name) });
            }
        }
    }
}
