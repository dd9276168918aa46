using DaldaVia.Data.Database;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlGetUtcDateTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlGetUtcDateTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlGetUtcDateTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void GetUtcDate()
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write("select GetUtcDate()");
                    break;
                case SqlDialect.SqlCompact:
                    this.Write("select @date");
                    break;
            }
        }
    }
}
