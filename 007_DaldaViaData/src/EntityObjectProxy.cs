namespace DaldaVia.Data
{
    using System;

    /// <summary>
    /// Representation of interface <see cref="IEntityObject"/>
    /// </summary>
    public class EntityObjectProxy : IEntityObject
    {
        /// <summary>
        /// Holds only the ID and entity name of a record, not its values.
        /// </summary>
        private Guid objectUuid;
        private string entityName;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityObjectProxy"/> class.
        /// </summary>
        /// <param name="objectUuid">The object uuid.</param>
        /// <param name="entityName">Name of the entity.</param>
        public EntityObjectProxy(Guid objectUuid, string entityName)
        {
            this.objectUuid = objectUuid;
            this.entityName = entityName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityObjectProxy"/> class.
        /// </summary>
        /// <param name="entityObject">The entity object.</param>
        internal EntityObjectProxy(EntityObject entityObject)
        {
            this.entityName = entityObject.ModelEntityName;
            // The ID is read from the member named after the entity plus "Uuid", e.g. entity
            // "Project" reads "ProjectUuid". Its text must parse as a Guid, otherwise the Guid
            // constructor throws FormatException. A null value throws NullReferenceException.
            this.objectUuid = new Guid(entityObject.GetMember(entityObject.ModelEntityName + "Uuid").ToString());
        }

        /// <summary>
        /// Gets the object UUID.
        /// </summary>
        /// <value>
        /// The object UUID.
        /// </value>
        public Guid ObjectUuid
        {
            get
            {
                return this.objectUuid;
            }
        }

        /// <summary>
        /// Gets the name of the model entity.
        /// </summary>
        /// <value>
        /// The name of the model entity.
        /// </value>
        public string ModelEntityName
        {
            get
            {
                return this.entityName;
            }
        }
    }
}
