using DaldaVia.Data.Database;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlIsInSchemaTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlIsInSchemaTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlIsInSchemaTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void IsInSchema(string schema)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write("[table_schema] = \'");
                    this.Write(this.ToStringHelper.ToStringWithCulture(schema));
                    this.Write("\'");
                    break;
                default:
                    this.Write("1 = 1");
                    break;
            }
        }
    }
}
