/*
 * Bundles one model entity with its properties, relations, validation rules, implemented
 * interfaces, permissions and triggers. They are grouped in a dictionary keyed by localized
 * resource captions, with one entry per group.
 */
using DaldaVia.Data.DataModel;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using DaldaVia.Data.DataModel.Triggers;
using DaldaVia.Data.Security;
using System.ComponentModel.Composition;
using DaldaVia.UI.Common;
namespace DaldaVia.UI.Modules.Administration
{
    public class ObjectExplorerEntity
    {
        public ObjectExplorerEntity(ModelEntityBase entity)
        {
            this.Entity = entity;

            // Cast is deferred, so each entry enumerates the entity's current collection when
            // read, and an element of the wrong type throws only then. Two equal captions would
            // make Add throw ArgumentException.
            this.Elements = new Dictionary<string, IEnumerable>();
            this.Elements.Add(Properties.Resources.ObjectExplorer_Properties, this.Entity.Properties.Cast<ModelProperty>());
            this.Elements.Add(Properties.Resources.ObjectExplorer_Relations, this.Entity.Relations.Cast<Relation>());
            this.Elements.Add(Properties.Resources.ObjectExplorer_ValidationRules, this.Entity.ValidationRules.Cast<ValidationRule>());
            this.Elements.Add(Properties.Resources.ObjectExplorer_Interfaces, this.Entity.ImplementedInterfaces.Cast<ModelEntityInterface>());
            this.Elements.Add(Properties.Resources.ObjectExplorer_Permissions, this.Entity.Permissions.Cast<DaldaVia.Data.Security.Permission>());
            this.Elements.Add(Properties.Resources.ObjectExplorer_Triggers, this.Entity.Triggers.Cast<DaldaVia.Data.DataModel.Triggers.Trigger>());
        }

        public ModelEntityBase Entity { get; private set; }

        public Dictionary<string, IEnumerable> Elements { get; private set; }

    }
}
