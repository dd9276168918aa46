namespace DaldaVia.Data.Database
{
    /// <summary>
    /// How the installation manager handles a component: None only records it as installed, Install only
    /// runs it, RememberAndInstall records and runs it.
    /// </summary>
    public enum ComponentInstallationOptions
    {
        None,
        Install,
        RememberAndInstall
    }
}
