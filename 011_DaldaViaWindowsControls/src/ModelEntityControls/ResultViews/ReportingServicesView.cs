/*
 * ReportingServicesView is a result view that carries a report definition string, settable only
 * inside this assembly.
 */
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls.ResultViews
{
    public class ReportingServicesView : ResultViewBase
    {
        public string ReportDefinition { get; internal set; }
    }
}
