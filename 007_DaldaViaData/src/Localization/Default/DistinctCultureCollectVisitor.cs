/*
 * Gathers every culture that has a text anywhere in a localizer tree by visiting each
 * StringLocalizer and adding its cultures to a set. The helper extension methods create a fresh
 * visitor for each call, start the traversal through Accept and return the collected set.
 */
using System.Collections.Generic;


namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// A <see cref="LocalizerVisitor"/> that collects all distinct cultures from the visited localizers.
    /// </summary>
    public class DistinctCultureCollectVisitor : LocalizerVisitorBase
    {
        /// <summary>
        /// Contains all the encountered cultures.
        /// </summary>
        private HashSet<string> cultures = new HashSet<string>();

        /// <summary>
        /// Gets all encountered culutures.
        /// </summary>
        public IEnumerable<string> Cultures { get { return cultures; } }

        /// <summary>
        /// Visits the specfied <paramref name="stringLocalizer"/> and collects all cutlures.
        /// </summary>
        /// <param name="stringLocalizer">The <see cref="StringLocalizer"/> to visit.</param>
        public override void Visit(StringLocalizer stringLocalizer)
        {
            // The HashSet drops duplicates, so a culture seen in many localizers appears once. It
            // uses the default case-sensitive comparison, so de and DE count as two cultures.
            foreach (string s in stringLocalizer.Cultures)
                cultures.Add(s);
        }
    }

    /// <summary>
    /// Provides helper methods for using the <see cref="DistinctCultureCollectVisitor">.
    /// </summary>
    static public class DistinctCultureCollectVisitorHelper
    {
        /// <summary>
        /// Collects all distinct cultures from the specified localizer.
        /// </summary>
        /// <param name="localizer">The <see cref="ModelElementLocalizer"/> to collect from.</param>
        /// <returns></returns>
        static public IEnumerable<string> GetCultures(this ModelElementLocalizer localizer)
        {
            // A new visitor per call keeps cultures from earlier calls out of the result.
            DistinctCultureCollectVisitor visitor = new DistinctCultureCollectVisitor();
            localizer.Accept(visitor);
            // Returns the visitor's own set rather than a copy; its order is unspecified.
            return visitor.Cultures;
        }

        /// <summary>
        /// Collects all distinct cultures from the localizers in the specified localizer collection.
        /// </summary>
        /// <param name="localizerCollection">The <see cref="LocalizerCollection<T>"/> to collect from.</param>
        /// <returns></returns>
        static public IEnumerable<string> GetCultures<T>(this LocalizerCollection<T> localizerCollection) where T :  ModelElementLocalizer
        {
            DistinctCultureCollectVisitor visitor = new DistinctCultureCollectVisitor();
            localizerCollection.Accept(visitor);
            return visitor.Cultures;
        }
    }
}
