/*
 * ReportingServicesViewFromFile is a report view loaded from a file. Unlike the other view
 * properties, FileName has a public setter.
 */
using System;
using System.Windows;

namespace DaldaVia.Windows.Controls.ModelEntityControls.ResultViews
{
    public class ReportingServicesViewFromFile : ReportingServicesView
    {
        public String FileName { get; set; }
    }
}
