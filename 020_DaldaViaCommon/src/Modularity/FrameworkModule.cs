namespace DaldaVia.Common.Modularity
{
    /// <summary>
    /// A module that sets up a part of the framework when it is created. Modules are exported with
    /// <see cref="FrameworkModuleMetadata"/>; the programs create every one at start.
    /// </summary>
    public abstract class FrameworkModule
    {
    }
}
