using System.Collections.Generic;
using DaldaVia.Data;

namespace DaldaVia.UI.Modules.TimesheetCalendar
{
    /// <summary>
    /// A template query (APP_TemplateQuery) with the timesheets it returned, offered as templates.
    /// </summary>
    public class TemplateQueryContainer
    {
        public EntityObject TemplateQuery { get; set; }

        public List<TemplateObject> TemplateObjects { get; set; }
    }
}
