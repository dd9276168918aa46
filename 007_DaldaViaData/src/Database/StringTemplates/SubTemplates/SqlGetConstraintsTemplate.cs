namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlGetConstraintsTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlGetConstraintsTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlGetConstraintsTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }
        
        public void GetConstraints(string schema)
        {
            switch (this.Dialect)
                {
                case SqlDialect.SqlAzure:
                    this.Write("SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS\r\nWHERE CONSTRAINT_SCHEMA = '");
                    this.Write(this.ToStringHelper.ToStringWithCulture(schema));
                    this.Write("'");
                    break;
                case SqlDialect.SqlCompact:
                    this.Write("SELECT CONSTRAINT_NAME FROM INFORMATION_SCHEMA.REFERENTIAL_CONSTRAINTS");
                    break;
            }
        }
    }
}
