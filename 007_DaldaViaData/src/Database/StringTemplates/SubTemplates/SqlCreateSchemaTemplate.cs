using DaldaVia.Data.Database;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlCreateSchemaTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlCreateSchemaTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlCreateSchemaTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void CreateSchema(string schema)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:

                    this.Write("IF NOT EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.SCHEMATA WHERE [SCHEMA_NAME] = \'");
                    this.Write(this.ToStringHelper.ToStringWithCulture(schema));
                    this.Write("\')\r\nbegin\r\n\tEXECUTE sp_executesql N\'CREATE SCHEMA [");
                    this.Write(this.ToStringHelper.ToStringWithCulture(schema));
                    this.Write("] AUTHORIZATION dbo\'\r\nend\r\nelse\r\nbegin\r\n\tprint \'\t-\'\r\nend\r\n");
                    break;
                default:
                    this.WriteLine();
                    break;
            }
        }
    }
}
