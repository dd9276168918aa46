namespace DaldaVia.Data.Database
{
    /// <summary>
    /// Where binary properties stored outside the database go; Default picks Azure for the server and Local for the client.
    /// </summary>
    public enum BlobStorageType
    {
        Default,
        Local,
        Azure,
        None
    }

    /// <summary>
    /// How the cloud blob storage authenticates: with the account key or with a shared access signature.
    /// </summary>
    public enum BlobStorageAccessType
    {
        Default,
        SharedAccessKey
    }

    /// <summary>
    /// Whether a client keeps its connection open between operations or closes it when no transaction is open.
    /// </summary>
    public enum DatabaseConnectionMode
    {
        KeepOpen,
        CloseAndReopen,
        ImplicitTransaction
    }
}
