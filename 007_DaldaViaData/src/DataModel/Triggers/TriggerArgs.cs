namespace DaldaVia.Data.DataModel.Triggers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DaldaVia.Data.Database;

    /// <summary>
    /// Holds the arguments for a trigger function.
    /// </summary>
    public class TriggerArgs
    {
        /// <summary>
        /// Creates a new <see cref="TriggerArgs"/>.
        /// </summary>
        private TriggerArgs()
        {
            // Both arrays start empty, never null, so Empty and partly filled instances can be
            // enumerated safely.
            this.Inserted = new EntityObject[0];
            this.Deleted = new EntityObject[0];
        }

        /// <summary>
        /// Gets an empty <see cref="TriggerArgs"/>.
        /// </summary>
        public static readonly TriggerArgs Empty = new TriggerArgs();

        /// <summary>
        /// Gets the inserted objects.
        /// </summary>
        public EntityObject[] Inserted { get; private set; }

        /// <summary>
        /// Gets the deleted objects.
        /// </summary>
        public EntityObject[] Deleted { get; private set; }

        /// <summary>
        /// Creates an instance of <see cref="TriggerArgs"/>.
        /// </summary>
        /// <param name="context">The data context for the current transaction.</param>
        /// <param name="entityObjects">The objects to create arguments for.</param>
        /// <param name="execTime">The execution time for the trigger action being executed.</param>
        /// <returns>An instance of <see cref="TriggerArgs"/>.</returns>
        public static TriggerArgs Create(DataContext context, EntityObject[] entityObjects, TriggerExecutionTime execTime, string includeClause = null, bool autoIncludeRelations = true)
        {
            TriggerArgs triggerArgs = null;

            // A null or empty input returns null, not Empty; callers must handle both.
            if (entityObjects != null && entityObjects.Length > 0)
            {
                triggerArgs = new TriggerArgs();

                // All objects are assumed to be of the first object's entity type; the OnUpdate
                // query uses only that name.
                ModelEntityBase entity = entityObjects.First().Entity;

                // Builds a list like "{a}, {b}" of braced UUIDs for the In clause.
                string objectUuids = string.Join(", ", entityObjects.Select(e => "{" + e.ObjectUuid + "}").ToArray());

                switch (execTime)
                {
                    case TriggerExecutionTime.OnInsert:
                        triggerArgs.Inserted = new EntityObject[entityObjects.Count()];
                        entityObjects.CopyTo(triggerArgs.Inserted, 0);
                        break;

                    case TriggerExecutionTime.OnUpdate:
                        triggerArgs.Inserted = new EntityObject[entityObjects.Count()];
                        entityObjects.CopyTo(triggerArgs.Inserted, 0);

                        // The query filters on a key column named after the entity with "Uuid"
                        // appended; includeClause is put right after the entity name.
                        string queryString = string.Format(
                            "From X In {0}{2} Where X.{0}Uuid In ({1}) Select X", 
                            entity.Name, 
                            objectUuids,
                            includeClause);

                        // For updates, Deleted holds the stored state read under an update lock,
                        // and Inserted holds the new objects.
                        triggerArgs.Deleted = context.DbClient.Select(
                            queryString,
                            context.Model,
                            new SelectSettings { WithUpdateLock = true, Environment = context.Environment, SkipEveryQuerySetEvaluation = true, AutoIncludeRelations = autoIncludeRelations }).ToArray();

                        break;
                    // Any other execution time leaves both arrays empty.
                    case TriggerExecutionTime.OnDelete:
                        triggerArgs.Deleted = new EntityObject[entityObjects.Count()];
                        entityObjects.CopyTo(triggerArgs.Deleted, 0);

                        break;
                }
            }

            return triggerArgs;
        }
    }
}
