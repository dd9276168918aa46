using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlDropDefaultConstraintTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlDropDefaultConstraintTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlDropDefaultConstraintTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void DropDefaultConstraint(string schema, ModelElement parentElement, StorageColumn column)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write("IF EXISTS(select 1 from sys.default_constraints c inner join sys.schemas s on c.schema_id" +
                            " = s.schema_id where c.name = \'DF_");
                    this.TableName(parentElement);
                    this.Write("_");
                    this.ColumnName(column);
                    this.Write("\' and s.name = \'");
                    this.Write(this.ToStringHelper.ToStringWithCulture(schema));
                    this.Write("\')\r\n\tBEGIN\r\n\t\tALTER TABLE ");
                    this.SchemaTemplate(schema);
                    this.Write("[");
                    this.TableName(parentElement);
                    this.Write("] ");
                    this.DropDefault(parentElement, column);
                    this.Write("\tEND\r\n");
                    break;
                case SqlDialect.SqlCompact:
                    this.Write(" ALTER TABLE ");
                    this.SchemaTemplate(schema);
                    this.Write("[");
                    this.TableName(parentElement);
                    this.Write("] ");
                    this.DropDefault(parentElement, column);
                    break;
            }
            
        }
        
        public void DropDefault(ModelElement element, StorageColumn column)
        {
            DaldaVia.Data.Database.StringTemplates.SubTemplates.SqlDropDefaultTemplate template = new DaldaVia.Data.Database.StringTemplates.SubTemplates.SqlDropDefaultTemplate(Dialect);
            template.DropDefault(element, column);
            this.Write(template.TransformText());
        }
    }
}
