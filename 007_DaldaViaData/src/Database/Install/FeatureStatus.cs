namespace DaldaVia.Data.Database.Install
{
    /// <summary>Whether a feature is recorded as installed in the database.</summary>
    public enum FeatureStatus
    {
        NotInstalled,
        Installed
    }
}
