namespace DaldaVia.Data.Extensibility
{
    /// <summary>
    /// A type configured from outside, named by its assembly.
    /// </summary>
    public class ExternalType
    {
        public string AssemblyName { get; set; }
    }
}
