namespace DaldaVia.Data.QueryLanguage
{
    internal static class TcqlTreeTranslator
    {
        /// <summary>
        /// preserveEscapedFormOfLiteral is not read; the output comes only from the template.
        /// </summary>
        public static string ConvertToString(DaldaViaCommonTree ast, bool preserveEscapedFormOfLiteral = false)
        {
            StringTemplates.TcqlTemplate t = new StringTemplates.TcqlTemplate();
            t.abstractSyntaxTree(ast);
            return t.TransformText();
        }
    }
}
