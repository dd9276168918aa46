namespace DaldaVia.Data.Extensibility
{
    using System.Reflection;

    /// <summary>
    /// Loads the assembly that holds an externally configured type.
    /// </summary>
    public interface IAssemblyLoader
    {
        Assembly LoadAssembly(ExternalType typeToLoad);
    }
}
