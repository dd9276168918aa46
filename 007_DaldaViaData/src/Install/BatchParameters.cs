using DaldaVia.Data.Database;

namespace DaldaVia.Data.Install
{
    /// <summary>
    /// Contains parameters needed during an installation.
    /// </summary>
    public class BatchParameters
    {
        /// <summary>
        /// Gets or sets the database client to use for the database actions.
        /// </summary>
        /// <value>The database client.</value>
        public DbClient DbClient
        {
            // Nothing is validated here. The installation steps read whatever was assigned,
            // including null.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the data context to use.
        /// </summary>
        /// <value>The data context.</value>
        public DataContext DataContext
        {
            // The data context is set independently of DbClient, and nothing here ties the two
            // together.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the model that should be used.
        /// </summary>
        /// <value>The model.</value>
        public DataModel.Model Model
        {
            // The model is held in addition to the data context; nothing here checks that they
            // match.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the language used in the data model.
        /// </summary>
        /// <value>The data model language.</value>
        public string DataModelLanguage
        {
            // The language is a plain string passed through unchecked.
            get;
            set;
        }
    }
}
