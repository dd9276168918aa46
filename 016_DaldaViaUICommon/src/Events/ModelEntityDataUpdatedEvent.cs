/*
 * Payload describing a change to one entity object of a model entity, or the deletion of that
 * object. The entity, the object and the deletion flag are fixed at construction. The connection
 * type is optional, and EventSource is the only value that can change afterwards.
 */
using System;
using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;

namespace DaldaVia.UI.Common.Events
{
    /// <summary>
    /// This Event is raised when and entity was altered, the event has to provide the updated object for all subscribers
    /// </summary>
    public class ModelEntityDataUpdatedEvent : CompositePresentationEvent<ModelEntityDataUpdatedEventArgs>
    {
    }

    public class ModelEntityDataUpdatedEventArgs : EventArgs
    {
        private readonly ModelEntityBase modelEntity;
        private readonly EntityObject entityObject;
        private readonly bool isDeleted;
        /// <summary>
        /// Nullable so the first constructor can leave it unset; subscribers see null when no
        /// connection type was given.
        /// </summary>
        private readonly ConnectionType? connectionType;
        /// <summary>
        /// No constructor sets this; it stays null until the publisher assigns EventSource.
        /// </summary>
        private string eventSource;

        public ModelEntityDataUpdatedEventArgs(ModelEntityBase modelEntity, EntityObject entityObject, bool isDeleted)
        {
            this.modelEntity = modelEntity;
            this.entityObject = entityObject;
            this.isDeleted = isDeleted;
        }

        /// <summary>
        /// Identical to the first constructor except that it also records the connection type.
        /// </summary>
        public ModelEntityDataUpdatedEventArgs(ModelEntityBase modelEntity, EntityObject entityObject, bool isDeleted, ConnectionType connectionType)
        {
            this.modelEntity = modelEntity;
            this.entityObject = entityObject;
            this.isDeleted = isDeleted;
            this.connectionType = connectionType;
        }

        public ModelEntityBase ModelEntity
        {
            get { return modelEntity; }
        }

        public EntityObject EntityObject
        {
            get
            {
                return entityObject;
            }
        }

        public bool IsDeleted
        {
            get
            {
                return isDeleted;
            }
        }

        public ConnectionType? ConnectionType
        {
            get { return connectionType; }
        }

        public string EventSource
        {
            get { return eventSource; }
            set { eventSource = value; }
        }
    }
}
