namespace DaldaVia.Data.QueryLanguage
{
    using System;

    /// <summary>
    /// Holds all information about subquery reference.
    /// </summary>
    [Serializable]
    internal class SubqueryReference
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public SubqueryReference(string alias)
        {
            // The alias is fixed at construction; the subquery is set later.
            Alias = alias;
        }

        /// <summary>
        /// Subquery alias.
        /// </summary>
        public string Alias { get; private set; }

        /// <summary>
        /// Subquery statement.
        /// </summary>
        public AstStatement Subquery { get; set; }
    }
}
