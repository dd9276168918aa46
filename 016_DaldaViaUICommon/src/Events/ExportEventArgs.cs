/*
 * Carries everything one export request needs: the items, the list definition, the parameters, the
 * quick-export and filter-form flags, the filter object and the list name. Each value is fixed at
 * construction.
 */
using System.Collections.Generic;
using DaldaVia.Data;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.Export;

namespace DaldaVia.UI.Common.Events
{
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

        /// <summary>
        /// Holds the reference passed in, so later changes to the source collection show up here.
        /// </summary>
        public IEnumerable<EntityObject> Items { get; private set; }

        public List ListDefinition { get; private set; }

        public bool QuickExport { get; private set; }

        public IEnumerable<ExportParameter> Parameters { get; private set; }

        public bool ExportFilterForm { get; private set; }

        public EntityObject FilterObject { get; private set; }

        public string ListName { get; private set; }
    }
}
