namespace DaldaVia.Data.DataModel
{
    /// <summary>
    /// A model member (property or relation) that may or may not hold null.
    /// </summary>
    public interface INullable
    {
        bool IsNullable { get; set; }
    }
}
