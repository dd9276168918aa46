namespace DaldaVia.UI.Common.Version
{
    /// <summary>Whether a batch method runs when its feature is installed or uninstalled.</summary>
    public enum BatchMode
    {
        Install,
        Uninstall
    }
}
