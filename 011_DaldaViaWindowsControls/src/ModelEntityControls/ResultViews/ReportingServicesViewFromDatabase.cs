/*
 * ReportingServicesViewFromDatabase is a report view stored in the database, identified by its
 * Uuid and ordered by SortOrder among other views.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DaldaVia.Data.DataModel.View;

namespace DaldaVia.Windows.Controls.ModelEntityControls.ResultViews
{
    public class ReportingServicesViewFromDatabase : ReportingServicesView
    {
        public Guid ReportingServicesViewUuid { get; internal set; }
        public int SortOrder { get; internal set; }

        /// <summary>
        /// The stored report object (entity APP_EntityViewReport, uuid <see cref="ReportingServicesViewUuid"/>).
        /// </summary>
        public KeyValuePair<string, Guid> Identifier
        {
            // A new pair is built on each read. If ReportingServicesViewUuid was never set, it
            // carries Guid.Empty.
            get { return new KeyValuePair<string, Guid>("APP_EntityViewReport", this.ReportingServicesViewUuid); }
        }
    }
}
