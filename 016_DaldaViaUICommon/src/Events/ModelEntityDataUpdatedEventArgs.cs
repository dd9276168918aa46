/*
 * Event data that reports a change to one entity object of a model entity, and says whether the
 * object was deleted. The constructor sets every value except EventSource. The three-argument
 * constructor leaves ConnectionType null, and the four-argument one also records which connection
 * type the change came from. EventSource is the only mutable member, so a publisher can tag the
 * args after building them.
 */
using System;
using DaldaVia.Data.DataModel;
using DaldaVia.Data;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// Provides event data for ModelEntityDataUpdatedEvent.
    /// </summary>
    public class ModelEntityDataUpdatedEventArgs : EventArgs
    {
        public ModelEntityDataUpdatedEventArgs(ModelEntityBase modelEntity, EntityObject entityObject, bool isDeleted)
        {
            this.modelEntity = modelEntity;
            this.entityObject = entityObject;
            this.isDeleted = isDeleted;
        }

        /// <summary>
        /// Use this constructor when the origin matters; subscribers can test
        /// ConnectionType.HasValue to tell the two constructors apart.
        /// </summary>
        public ModelEntityDataUpdatedEventArgs(ModelEntityBase modelEntity, EntityObject entityObject, bool isDeleted, ConnectionType connectionType)
        {
            this.modelEntity = modelEntity;
            this.entityObject = entityObject;
            this.isDeleted = isDeleted;
            this.connectionType = connectionType;
        }

        private readonly ModelEntityBase modelEntity;

        public ModelEntityBase ModelEntity
        {
            get { return modelEntity; }
        }

        private readonly EntityObject entityObject;

        public EntityObject EntityObject
        {
            get { return entityObject; }
        }

        private readonly bool isDeleted;

        public bool IsDeleted
        {
            get { return isDeleted; }
        }

        private readonly ConnectionType? connectionType;
        
        public ConnectionType? ConnectionType
        {
            get { return connectionType; }
        }

        /// <summary>
        /// Starts null and stays so unless a caller assigns it.
        /// </summary>
        private String eventSource;

        public String EventSource
        {
            get { return eventSource; }
            set { eventSource = value; }
        }
    }
}
