namespace DaldaVia.UI.Common.Version
{
    /// <summary>
    /// When a batch method runs. Uninstall batches run when their feature is removed; every other mode names an
    /// install batch, which runs once when its feature is installed or upgraded.
    /// </summary>
    public enum BatchMode
    {
        Install,
        Uninstall,
        Once,
        Upgrade,
        ExecuteAlways,
        UpdateAndInstall,
        OnceCreateNew,
        UpgradeOnce,
        Update,
        Run,
        Immediate,
        ProcessModel,
        NextPatch,
        Always,
        Version,
        Up,
        PerDatabase,
        Online,
        Initial
    }
}
