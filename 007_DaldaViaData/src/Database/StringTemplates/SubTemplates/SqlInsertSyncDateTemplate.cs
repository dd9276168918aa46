using DaldaVia.Data.Database;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlInsertSyncDateTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlInsertSyncDateTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlInsertSyncDateTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void InsertSyncDate()
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write("SYSUTCDATETIME()");
                    break;
                case SqlDialect.SqlCompact:
                    this.Write("@lastSuccessfulSync");
                    break;
            }
        }

        public void InsertDeletionDate()
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write("SYSUTCDATETIME()");
                    break;
                case SqlDialect.SqlCompact:
                    this.Write("@deletionDate");
                    break;
            }
        }
    }
}
