namespace DaldaVia.Data.Database
{
    using System;

    /// <summary>
    /// How the installed batches of a database compare with the components the binaries bring.
    /// </summary>
    [Flags]
    public enum InstallationComponentStatus
    {
        Matching = 0,
        DatabaseContainsMore = 1,
        DatabaseContainsMoreMandatory = 2,
        BinariesContainsMore = 4,
        BinariesContainsMoreMandatory = 8,
        ValuesFromDatabaseMissing = 16,
        ValuesFromBinariesMissing = 32,
        ClientOutdated = 64
    }
}
