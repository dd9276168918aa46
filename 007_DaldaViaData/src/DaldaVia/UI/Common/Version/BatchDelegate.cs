namespace DaldaVia.UI.Common.Version
{
    using DaldaVia.Data.Install;

    /// <summary>
    /// A batch method of a feature; the method carries a <see cref="BatchAttribute"/>.
    /// </summary>
    public delegate void BatchDelegate(BatchParameters parameters);
}
