namespace DaldaVia.Data.DataModel
{
    /// <summary>Who owns a model element; stored by name in the SYS_Ownership columns, and giving the SYS_, APP_ and USR_ name prefixes.</summary>
    public enum Ownership
    {
        None,
        System,
        ApplicationSpecific,
        User,

        /// <summary>Elements only the web server holds; the shell's count of unsent changes leaves them out.</summary>
        WebServer
    }
}
