namespace DaldaVia.UI.Common.Modularity
{
    /// <summary>
    /// Marks the configuration an application part or module is loaded with (see
    /// <see cref="ConfigurationViewModel"/>).
    /// </summary>
    public interface IApplicationPartConfiguration
    {
    }
}
