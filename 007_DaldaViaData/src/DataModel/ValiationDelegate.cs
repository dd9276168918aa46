namespace DaldaVia.Data.DataModel
{
    using DaldaVia.Data.QueryLanguage;

    /// <summary>
    /// A custom check run on the source context of a compiled expression.
    /// </summary>
    internal delegate void ValiationDelegate(AstSourceContext sourceContext);
}
