using System;
using System.Windows;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls.ResultViews
{
    /// <summary>
    /// Report view whose definition comes from stored data, carrying its key and sort position.
    /// </summary>
    public class ReportingServicesViewFromDatabase : ReportingServicesView
    {
        public Guid ReportingServicesViewUuid { get; internal set; }
        public int SortOrder { get; internal set; }
    }
}
