namespace DaldaVia.Data
{
    /// <summary>
    /// Where a data context works: on the local client database or on the server.
    /// </summary>
    public enum DataContextType
    {
        NotSet,
        Client,
        Server,
        Configuration,

        // Names under which callers ask for the same kinds.
        Local = Client,
        Remote = Server
    }
}
