namespace DaldaVia.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using DaldaVia.Common;
    using DaldaVia.Data.Database;
    using DaldaVia.Data.DataModel;

    /// <summary>
    /// A named set instance.
    /// </summary>
    public class NamedSet : IEnumerable<EntityObject>
    {
        /// <summary>
        /// Filled by Refresh or by the list overload of Create. It stays null when Create gets a
        /// context that is not a DataContext.
        /// </summary>
        private IEnumerable<EntityObject> entityObjects;
        private NamedSetDefinition defintion;

        /// <summary>
        /// Prevents a default instance of the <see cref="NamedSet"/> class from being created.
        /// </summary>
        private NamedSet()
        {
        }

        /// <summary>
        /// Gets or sets the <see cref="NamedSetDefinition"/>.
        /// </summary>
        /// <value>
        /// The name of the set.
        /// </value>
        public NamedSetDefinition Definition
        {
            get
            {
                return this.defintion;
            }

            set
            {
                this.defintion = value;
            }
        }

        /// <summary>
        /// Gets the name of the set definition.
        /// </summary>
        /// <value>
        /// The name of the set.
        /// </value>
        public string Name
        {
            get
            {
                // Requires Definition to be set.
                return this.Definition.Name;
            }
        }

        /// <summary>
        /// Creates a copy of the the given <see cref="NamedSet"/>
        /// </summary>
        /// <param name="definition">The query definition.</param>
        /// <param name="context">The context.</param>
        /// <param name="environment">The environment containing the management objects for named sets.</param>
        /// <returns>A new instance of the named set</returns>
        public static NamedSet Create(NamedSetDefinition definition, IDataContext context, Environment environment)
        {
            var namedSet = new NamedSet { Definition = definition };

            var dataContext = context as DataContext;
            // Refresh needs the concrete DataContext. For any other context the error is logged
            // and a set with no loaded results is returned.
            if (dataContext == null)
            {
                Logger.Write(LogLevel.Error, "Could not create NamedSet because of invalid DC.");
            }
            else
            {
                namedSet.Refresh(dataContext, environment);
            }

            return namedSet;
        }

        /// <summary>
        /// Creates a named set instance for internal use.
        /// </summary>
        /// <param name="definition">The definition.</param>
        /// <param name="entityObjects">The resulting entity objects.</param>
        /// <returns>A named set.</returns>
        /// <exception cref="ArgumentNullException">If <paramref name="entityObjects"/> is null.</exception>
        public static NamedSet Create(NamedSetDefinition definition, IEnumerable<EntityObject> entityObjects)
        {
            if (entityObjects == null)
            {
                throw new ArgumentNullException("entityObjects");
            }

            // The sequence is stored as given, not copied, so it is enumerated afresh each time.
            return new NamedSet { Definition = definition, entityObjects = entityObjects };
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="environment">The environment containing the management objects for named sets.</param>
        public void Refresh(DataContext context, Environment environment)
        {
            try
            {
                // Materialized with ToList, so enumerating the set later does not run the query
                // again.
                this.entityObjects = context.DbClient.Select(
                        this.Definition.Query,
                        context.Model,
                        new SelectSettings
                        {
                            Environment = environment,
                            IgnorePermissions = true,
                            SkipEveryQuerySetEvaluation = true, // avoid recursive dependencies
                        }).ToList();
            }
            catch (Exception e)
            {
                // Could not execute query (exception while executing query - no valid results) => Empty resultset
                Logger.Write(LogLevel.Warning, "Error while executing query for named set. Catching exception to prevent application shutdown:");
                Logger.Write(LogLevel.Warning, e.Message);
                // A failed query leaves an empty set, so callers cannot tell a failure from a
                // query that matched nothing. Only the log shows the difference.
                this.entityObjects = new EntityObject[0];
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<EntityObject> GetEnumerator()
        {
            if (this.entityObjects == null)
            {
                return Enumerable.Empty<EntityObject>().GetEnumerator();
            }
            else
            {
                return this.entityObjects.GetEnumerator();
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (this.entityObjects == null)
            {
                return Enumerable.Empty<EntityObject>().GetEnumerator();
            }
            else
            {
                return this.entityObjects.GetEnumerator();
            }
        }
    }
}
