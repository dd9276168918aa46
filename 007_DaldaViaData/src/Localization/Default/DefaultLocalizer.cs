/*
 * Groups the translations of a data model into six keyed collections: entities, entity views,
 * actions, named set definitions, generic keys and permissions. Visitors, merging and clearing of
 * dirty flags each reach every collection through the same fan-out, so a new collection must be
 * added to Accept and MergeFrom. DefaultLocalizationManager fills one instance per load, and the
 * save methods merge stored state into it before writing.
 */
using System.Collections.Generic;

namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// A new instance is empty, which the save methods use to clear the stored translations.
    /// </summary>
    public class DefaultLocalizer
    {
        private LocalizerCollection<EntityLocalizer> entities = new LocalizerCollection<EntityLocalizer>();
        private LocalizerCollection<EntityViewLocalizer> entityViews = new LocalizerCollection<EntityViewLocalizer>();
        private LocalizerCollection<ActionLocalizer> actions = new LocalizerCollection<ActionLocalizer>();
        private LocalizerCollection<NamedSetDefinitionLocalizer> namedSetDefinitions = new LocalizerCollection<NamedSetDefinitionLocalizer>();
        private GenericKeysCollection genericKeys = new GenericKeysCollection();
        private LocalizerCollection<PermissionLocalizer> permissions = new LocalizerCollection<PermissionLocalizer>();

        public LocalizerCollection<EntityLocalizer> Entities
        {
            get
            {
                return this.entities;
            }
        }

        public LocalizerCollection<EntityViewLocalizer> EntityViews
        {
            get
            {
                return this.entityViews;
            }
        }

        public LocalizerCollection<ActionLocalizer> Actions
        {
            get
            {
                return this.actions;
            }
        }

        public LocalizerCollection<NamedSetDefinitionLocalizer> NamedSetDefinitions
        {
            get
            {
                return this.namedSetDefinitions;
            }
        }

        public GenericKeysCollection GenericKeys
        {
            get
            {
                return this.genericKeys;
            }
        }

        public LocalizerCollection<PermissionLocalizer> Permissions
        {
            get
            {
                return this.permissions;
            }
        }

        // Gets all the cultures for which translations are present in this localization
        public IEnumerable<string> Cultures
        {
            get
            {
                // The list is built by a visitor on each read, so it reflects the current content
                // and is not cached.
                DistinctCultureCollectVisitor cultureCollector = new DistinctCultureCollectVisitor();
                this.Accept(cultureCollector);
                return cultureCollector.Cultures;
            }
        }

        /// <summary>
        /// Sends the visitor into every collection in a fixed order, so cultures or dirty flags are
        /// seen from all parts of the model.
        /// </summary>
        public void Accept(LocalizerVisitor visitor)
        {
            this.Entities.Accept(visitor);
            this.EntityViews.Accept(visitor);
            this.Actions.Accept(visitor);
            this.NamedSetDefinitions.Accept(visitor);
            this.GenericKeys.Accept(visitor);
            this.Permissions.Accept(visitor);
        }

        /// <summary>
        /// Clears the flags through a visitor instead of per collection, so nested localizers are
        /// covered as well.
        /// </summary>
        public void ClearDirtyFlag()
        {
            ClearDirtyFlagVisitor clearDirtyFlagVisitor = new ClearDirtyFlagVisitor();
            this.Accept(clearDirtyFlagVisitor);
        }

        /// <summary>
        /// Merges collection by collection; how conflicting entries are resolved is decided by each
        /// collection's MergeFrom.
        /// </summary>
        public void MergeFrom(DefaultLocalizer source)
        {
            this.Entities.MergeFrom(source.Entities);
            this.EntityViews.MergeFrom(source.EntityViews);
            this.Actions.MergeFrom(source.Actions);
            this.NamedSetDefinitions.MergeFrom(source.NamedSetDefinitions);
            this.GenericKeys.MergeFrom(source.GenericKeys);
            this.Permissions.MergeFrom(source.Permissions);
        }
    }
}
