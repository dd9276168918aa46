/*
 * DefaultLocalizer holds six localizer collections (entities, entity views, actions, named set
 * definitions, generic keys and permissions), and whole-tree work is done by passing a visitor to
 * Accept, which walks those six in a fixed order. Listing cultures and clearing dirty flags are
 * both visitor runs, while MergeFrom merges each collection from its counterpart in the source.
 * DistinctCultureCollectVisitor gathers the culture names of every StringLocalizer it reaches into
 * a set, and the helper class runs that same visitor over a single element localizer or one
 * collection.
 */
using System.Collections.Generic;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.Data.Localization.Default
{
    public class DefaultLocalizer
    {

        public LocalizerCollection<EntityLocalizer> Entities
        {
            get { return entities; }
        }

        public LocalizerCollection<EntityViewLocalizer> EntityViews
        {
            get { return entityViews; }
        }

        public LocalizerCollection<ActionLocalizer> Actions
        {
            get { return actions; }
        }

        public LocalizerCollection<NamedSetDefinitionLocalizer> NamedSetDefinitions
        {
            get { return namedSetDefinitions; }
        }

        public GenericKeysCollection GenericKeys
        {
            get { return genericKeys; }
        }

        public LocalizerCollection<PermissionLocalizer> Permissions
        {
            get { return permissions; }
        }

        /// <summary>
        /// Recomputed on every read by a fresh visitor walk, so it reflects the current content; a
        /// localizer with no string localizations yields an empty sequence, and the order follows
        /// the set, not the tree.
        /// </summary>
        public IEnumerable<string> Cultures
        {
            get
            {
                var cultureCollectorVisitor = new DistinctCultureCollectVisitor();
                this.Accept(cultureCollectorVisitor);
                return cultureCollectorVisitor.Cultures;
            }
        }

        /// <summary>
        /// Each collection must be listed here and in MergeFrom; a collection missing from this
        /// list is skipped by every visitor, so its cultures are not collected and its dirty flags
        /// are not cleared.
        /// </summary>
        public void Accept(LocalizerVisitor visitor)
        {
            Entities.Accept(visitor);
            EntityViews.Accept(visitor);
            Actions.Accept(visitor);
            NamedSetDefinitions.Accept(visitor);
            GenericKeys.Accept(visitor);
            Permissions.Accept(visitor);
        }

        public void ClearDirtyFlag()
        {
            var visitor = new ClearDirtyFlagVisitor();
            this.Accept(visitor);
        }

        /// <summary>
        /// Merges collection by collection with no null check, so source must not be null; how
        /// conflicts between entries are settled is left to each collection's MergeFrom.
        /// </summary>
        public void MergeFrom(DefaultLocalizer source)
        {
            Entities.MergeFrom(source.Entities);
            EntityViews.MergeFrom(source.EntityViews);
            Actions.MergeFrom(source.Actions);
            NamedSetDefinitions.MergeFrom(source.NamedSetDefinitions);
            GenericKeys.MergeFrom(source.GenericKeys);
            Permissions.MergeFrom(source.Permissions);
        }

        #region Private fields

        private LocalizerCollection<EntityLocalizer> entities = new LocalizerCollection<EntityLocalizer>();
        private LocalizerCollection<EntityViewLocalizer> entityViews = new LocalizerCollection<EntityViewLocalizer>();
        private LocalizerCollection<ActionLocalizer> actions = new LocalizerCollection<ActionLocalizer>();
        private LocalizerCollection<NamedSetDefinitionLocalizer> namedSetDefinitions = new LocalizerCollection<NamedSetDefinitionLocalizer>();
        private GenericKeysCollection genericKeys = new GenericKeysCollection();
        private LocalizerCollection<PermissionLocalizer> permissions = new LocalizerCollection<PermissionLocalizer>();
        #endregion
    }

    public class DistinctCultureCollectVisitor : LocalizerVisitorBase
    {
        /// <summary>
        /// Exposes the live set, so running Accept again with the same visitor adds to the earlier
        /// result instead of replacing it.
        /// </summary>
        public IEnumerable<string> Cultures => cultures;

        public override void Visit(StringLocalizer stringLocalizer)
        {
            foreach (var culture in stringLocalizer.Cultures)
                cultures.Add(culture);
        }

        #region Data members

        /// <summary>
        /// Uses the default string comparer, which is case-sensitive, so "en" and "EN" count as two
        /// cultures; a culture found in many strings is kept once.
        /// </summary>
        System.Collections.Generic.HashSet<string> cultures = new System.Collections.Generic.HashSet<string>();

        #endregion
    }

    public static class DistinctCultureCollectVisitorHelper
    {
        public static IEnumerable<string> GetCultures(this ModelElementLocalizer localizer)
        {
            var visitor = new DistinctCultureCollectVisitor();
            localizer.Accept(visitor);
            return visitor.Cultures;
        }

        public static IEnumerable<string> GetCultures<T>(this LocalizerCollection<T> localizerCollection) where T : ModelElementLocalizer
        {
            var visitor = new DistinctCultureCollectVisitor();
            localizerCollection.Accept(visitor);
            return visitor.Cultures;
        }
    }
}
