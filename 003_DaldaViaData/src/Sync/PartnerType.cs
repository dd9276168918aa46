namespace DaldaVia.Data.Sync
{
    /// <summary>
    /// The partner sync type
    /// </summary>
    internal enum PartnerType
    {
        /// <summary>
        ///	Specifies the Client location.
        /// </summary>
        Client,

        /// <summary>
        /// Specifies the Server location.
        /// </summary>
        Server
    }
}
