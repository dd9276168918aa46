using DaldaVia.Data.Database;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlAddIdentifierTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlAddIdentifierTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlAddIdentifierTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void AddIdentifier()
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write("c.");
                    break;
                case SqlDialect.SqlCompact:
                    this.WriteLine();
                    break;
            }
        }
    }
}
