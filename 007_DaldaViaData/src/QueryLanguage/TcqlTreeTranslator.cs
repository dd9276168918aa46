namespace DaldaVia.Data.QueryLanguage
{
    internal static class TcqlTreeTranslator
    {
        /// <summary>
        /// lineBreakFormat is not read; the output comes only from the template.
        /// </summary>
        public static string ConvertToString(DaldaViaCommonTree ast, bool lineBreakFormat)
        {
            StringTemplates.TcqlTemplate t = new StringTemplates.TcqlTemplate();
            t.abstractSyntaxTree(ast);
            return t.TransformText();
        }
    }
}
