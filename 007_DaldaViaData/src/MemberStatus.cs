namespace DaldaVia.Data
{
    /// <summary>
    /// State of one member of an <see cref="EntityObject"/>.
    /// </summary>
    public enum MemberStatus
    {
        NotInitialized,
        Initialized,
        Changed
    }
}
