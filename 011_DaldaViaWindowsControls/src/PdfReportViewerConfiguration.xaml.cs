using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;

using DaldaVia.Data;
using DaldaVia.Data.DataModel;
using DaldaVia.Data.DataModel.View;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.UI.Common.Modularity;
using System.Runtime.Serialization;
using DaldaVia.UI.Common;
using DaldaVia.Common;


namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// Interaction logic for PdfReportViewerConfigurationView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PdfReportViewerConfigurationView : ConfigurationControl
    {
        public PdfReportViewerConfigurationView()
        {
            InitializeComponent();
            // The configuration view model becomes the data context, so the view's bindings read
            // and write its properties directly.
            this.DataContext = Configuration;
        }
    }

    /// <summary>
    /// Settings for the PDF report viewer. Each property is a data member so the whole
    /// configuration round-trips through data contract serialization, and each is backed by a
    /// dependency property so the configuration view can bind to it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [DataContract]
    public class PdfReportViewerConfiguration : ConfigurationViewModel
    {
        /// <summary>
        /// Gets or sets a value that indicates the (Select) Query the ReportViewer uses to query objects.
        /// </summary>
        [DataMember]
        public string Query
        {
            // Holds the select query text as a string; the query is not parsed or checked when it
            // is set.
            get { return (string)GetValue(QueryProperty); }
            set { SetValue(QueryProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DaldaVia.Windows.Controls.PdfReportViewerConfiguration.Query"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty QueryProperty =
            DependencyProperty.Register("Query", typeof(string), typeof(PdfReportViewerConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the title of the PdfReportViewer
        /// </summary>
        [DataMember]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DaldaVia.Windows.Controls.PdfReportViewerConfiguration.Title"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(PdfReportViewerConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value that indicates the parameters the query of the ReportViewer uses to query objects.
        /// </summary>
        [DataMember]
        public List<QueryParameter> QueryParameters
        {
            // Defaults to null rather than an empty list, so callers must handle a missing
            // parameter list.
            get { return (List<QueryParameter>)GetValue(QueryParametersProperty); }
            set { SetValue(QueryParametersProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DaldaVia.Windows.Controls.PdfReportViewerConfiguration.QueryParameters"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty QueryParametersProperty =
            DependencyProperty.Register("QueryParameters", typeof(List<QueryParameter>), typeof(PdfReportViewerConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the List the search condition can be specified for.
        /// </summary>
        [DataMember]
        public List List
        {
            get { return (List)GetValue(ListProperty); }
            set { SetValue(ListProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DaldaVia.Windows.Controls.PdfReportViewerConfiguration.List"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ListProperty =
            DependencyProperty.Register("List", typeof(List), typeof(PdfReportViewerConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Form that is used as the ReportViewer's filter.
        /// </summary>
        [DataMember]
        public Form FilterForm
        {
            get { return (Form)GetValue(FilterFormProperty); }
            set { SetValue(FilterFormProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DaldaVia.Windows.Controls.PdfReportViewerConfiguration.FilterForm"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterFormProperty =
            DependencyProperty.Register("FilterForm", typeof(Form), typeof(PdfReportViewerConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// Entity object that holds the values entered on the filter form; null until one is
        /// assigned.
        /// </summary>
        [DataMember]
        public EntityObject FilterObject
        {
            get { return (EntityObject)GetValue(FilterObjectProperty); }
            set { SetValue(FilterObjectProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="DaldaVia.Windows.Controls.PdfReportViewerConfiguration.FilterObject"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterObjectProperty =
            DependencyProperty.Register("FilterObject", typeof(EntityObject), typeof(PdfReportViewerConfiguration), new PropertyMetadata(null));

        /// <summary>
        /// Nothing to persist here; values live on the dependency properties and are serialized
        /// through their data member attributes.
        /// </summary>
        public override void Save()
        {
        }

    }
}
