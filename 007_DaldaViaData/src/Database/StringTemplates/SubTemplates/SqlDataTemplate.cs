using DaldaVia.Data.Database;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlDataTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlDataTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlDataTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void CleanupBlobGarbageCollection(string schema)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write("DELETE FROM ");
                    this.SchemaTemplate(schema);
                    this.Write("[SYS_BlobGarbage]\r\nWHERE SYS_BlobGarbageUuid IN ( SELECT bg.ElementUuid FROM @BlobGarbage bg )");
                    break;
                case SqlDialect.SqlCompact:
                    this.Write("DELETE FROM ");
                    this.SchemaTemplate(schema);
                    this.Write("[SYS_BlobGarbage]\r\nWHERE SYS_BlobGarbageUuid = @BlobGarbage");
                    break;
            }
        }
    }
}
