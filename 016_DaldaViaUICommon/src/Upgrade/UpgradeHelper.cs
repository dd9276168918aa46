namespace DaldaVia.UI.Common.Upgrade
{
    /// <summary>
    /// The observer the programs register at start (an upgrade dialog); it is shown the steps of a
    /// database upgrade and told of each step's end (see DaldaViaApplication.UpgradeDatabase).
    /// </summary>
    public static class UpgradeHelper
    {
        public static IUpgradeObserver Observer { get; set; }
    }
}
