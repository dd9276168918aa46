namespace DaldaVia.Data.Security
{
    /// <summary>Access granted by a permission; the values are the ones of the JSON wire format.</summary>
    [System.Flags]
    public enum PermissionType
    {
        None = 0,
        Read = 1,
        Insert = 2,
        Update = 4,
        Delete = 8,
        Write = 15,
        Execute = 16,
        Allowed = 32
    }
}
