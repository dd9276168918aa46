using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace DaldaVia.UI.Common.Regions
{
    /// <summary>
    /// Holds the views that modules and the shell show in the named regions of the shell window
    /// ("Content", "StatusBar") and the ribbon tabs of the loaded modules. The shell shows what each
    /// region holds.
    /// </summary>
    public class RegionManager
    {
        private static readonly RegionManager current = new RegionManager();

        private readonly Dictionary<string, ObservableCollection<object>> regions = new Dictionary<string, ObservableCollection<object>>();

        private RegionManager()
        {
            this.RibbonTabs = new ObservableCollection<RadRibbonTab>();
        }

        public static RegionManager Current
        {
            get { return current; }
        }

        public ObservableCollection<RadRibbonTab> RibbonTabs { get; private set; }

        /// <summary>
        /// The views active in a region, in the order they were activated; created on first use.
        /// </summary>
        public ObservableCollection<object> GetRegion(string regionName)
        {
            ObservableCollection<object> region;
            if (!this.regions.TryGetValue(regionName, out region))
            {
                region = new ObservableCollection<object>();
                this.regions.Add(regionName, region);
            }

            return region;
        }

        public void ActivateView(string regionName, object view)
        {
            var region = this.GetRegion(regionName);
            if (!region.Contains(view))
            {
                region.Add(view);
            }
        }

        public void DeactivateView(string regionName, object view)
        {
            this.GetRegion(regionName).Remove(view);
        }

        public void ActivateRibbonTab(RadRibbonTab ribbonTab, string title)
        {
            ribbonTab.Header = title;
            if (!this.RibbonTabs.Contains(ribbonTab))
            {
                this.RibbonTabs.Add(ribbonTab);
            }
        }

        public void DeactivateRibbonTab(RadRibbonTab ribbonTab)
        {
            this.RibbonTabs.Remove(ribbonTab);
        }
    }
}
