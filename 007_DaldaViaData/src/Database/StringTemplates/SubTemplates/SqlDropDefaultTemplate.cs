using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlDropDefaultTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlDropDefaultTemplate(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlDropDefaultTemplate(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void DropDefault(ModelElement parentElement, StorageColumn column)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.Write(" DROP CONSTRAINT DF_");
                    this.TableName(parentElement);
                    this.Write("_");
                    this.ColumnName(column);
                    break;
                case SqlDialect.SqlCompact:
                    this.Write(" ALTER COLUMN ");
                    this.ColumnName(column);
                    this.Write(" drop default");
                    break;
            }
            
        }
    }
}
