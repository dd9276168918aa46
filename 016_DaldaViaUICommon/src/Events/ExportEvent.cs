/*
 * Bundles the items to export with the list definition, export parameters and filter settings into
 * one payload for an export request. All values are set once in the constructor and exposed
 * read-only. Sequences are kept as passed, so a lazy item query runs only when the handler
 * enumerates it.
 */
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Export;
using DaldaVia.UI.Modules.Timesheet.Events.Presentation;
using System.Collections.Generic;

namespace DaldaVia.UI.Common.Events
{
    public class ExportEvent : CompositePresentationEvent<ExportEventArgs>
    {
    }

    public class ExportEventArgs
    {
        public ExportEventArgs(IEnumerable<EntityObject> items, List listDefinition, IEnumerable<ExportParameter> parameters, bool quickExport, bool exportFilterForm, EntityObject filterObject, string listName)
        {
            Items = items;
            ListDefinition = listDefinition;
            Parameters = parameters;
            QuickExport = quickExport;
            ExportFilterForm = exportFilterForm;
            FilterObject = filterObject;
            ListName = listName;
        }

        public IEnumerable<EntityObject> Items { get; private set; }

        /// <summary>
        /// List is a non-generic list-definition type from the imported data namespaces, not the
        /// generic collection.
        /// </summary>
        public List ListDefinition { get; private set; }

        public bool QuickExport { get; private set; }

        public IEnumerable<ExportParameter> Parameters { get; private set; }

        public bool ExportFilterForm { get; private set; }

        public EntityObject FilterObject { get; private set; }

        public string ListName { get; private set; }
    }
}
