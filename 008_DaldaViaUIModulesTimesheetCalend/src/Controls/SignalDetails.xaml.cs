/*
 * Hosts the signal details view. The constructor fetches SignalDetailsViewModel from the
 * composition catalog, exposes it under the resource key SignalDetailsViewModel, and uses its
 * TimesheetCalendarViewModel as the data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Map;
using DaldaVia.SignalProcessing.Details;
using DaldaVia.UI.Common;
using DaldaVia.UI.Common.Composition;

namespace DaldaVia.UI.Modules.TimesheetCalendar.Controls
{
    /// <summary>
    /// Interaktionslogik für SignalDetails.xaml
    /// </summary>
    public partial class SignalDetails : UserControl
    {
        /// <summary>
        /// The zoom step and upper zoom limit are static, so every instance shares them.
        /// </summary>
        private static double zoomFactor = 1.3;
        private static double maxZoom = 80;
        private double? selectionStart;
        private Border locationMapChartPlotArea;
        private PanZoomBar locationMapChartPanZoomBar;
        private DispatcherTimer locationMapChartSelectionUpdateTimer;
        private LocationRect lastLocationMapPosition;
        private SignalDetailsViewModel signalDetailsViewModel;

        public SignalDetails()
        {
            signalDetailsViewModel = CompositionCatalog.Current.GetExportedValue<SignalDetailsViewModel>();
            // The resource is added before InitializeComponent so that markup referring to this
            // key can resolve it while loading.
            Resources.Add("SignalDetailsViewModel", signalDetailsViewModel);
            DataContext = signalDetailsViewModel.TimesheetCalendarViewModel;
            InitializeComponent();
        }
    }
}
