using System;
using System.Linq;
using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlAddProperty : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlAddProperty(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlAddProperty(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void AddProperty(string schema, ModelProperty property, StorageColumn[] columns)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    this.AddPropertySqlAzure(schema, property, columns);
                    break;
                case SqlDialect.SqlCompact:
                    this.AddPropertySqlCompact(schema, property, columns);
                    break;
            }
        }

        private void AddPropertySqlAzure(string schema, ModelProperty property, StorageColumn[] columns)
        {
            foreach (var column in columns)
            {
                this.Write("DECLARE @ExecuteString NVARCHAR(MAX)\r\nDECLARE @df  NVARCHAR(MAX)\r\n");
                this.Write("\tSET @ExecuteString = ''\r\n\tSET @ExecuteString = \r\n\t'ALTER TABLE ");
                this.SchemaTemplate(schema);
                this.Write("[");
                this.TableName(property.Parent);
                this.Write("] ADD [");
                this.Write(this.ToStringHelper.ToStringWithCulture(column.Name));
                this.Write("] ");
                this.DataType(column); if (column.IsBinary)
                {
                    if (column.IsStoredOnBlobStorage) { if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(",\'\'00000000-0000-0000-0000-000000000000\'\') "); } }
                    else if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(",0x0) "); }
                }
                else if (column.IsDateTime)
                {
                    if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(",\'\'"); this.Write(this.ToStringHelper.ToStringWithCulture(property.DefaultValue).Replace("\'", "\'\'\'\'")); this.Write("\'\', 104) "); }
                }
                else
                {
                    if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(", \'\'"); this.Write(this.ToStringHelper.ToStringWithCulture(property.DefaultValue).Replace("\'", "\'\'\'\'")); this.Write("\'\') "); }
                } this.Write("\'\r\n\t\t\r\n\tEXECUTE (@ExecuteString)\r\n\t"); if (!property.IsNullable)
                {
                    this.Write("\t\t\t\t"); this.GO(); this.Write("\t\tALTER TABLE "); this.SchemaTemplate(schema); this.Write("["); this.TableName(property.Parent); this.Write("] ALTER COLUMN ["); this.ColumnName(column); this.Write("] "); this.DataType(column); this.Write(" NOT NULL \r\n\t");
                } if (column != columns.Last()) { this.Write("  go  "); }

            }
        }

        private void AddPropertySqlCompact(string schema, ModelProperty property, StorageColumn[] columns)
        {
            foreach (var column in columns)
            {
                this.Write("\tALTER TABLE ");
                this.SchemaTemplate(schema);
                this.Write("[");
                this.TableName(property.Parent);
                this.Write("] ADD [");
                this.ColumnName(column);
                this.Write("] ");
                this.DataType(column); this.Write("\t"); if (column.IsBinary)
                {
                    if (column.IsStoredOnBlobStorage) { if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(",\'00000000-0000-0000-0000-000000000000\') "); } }
                    else if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(",0x0) "); }
                }
                else if (column.IsDateTime)
                {
                    if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(",\'"); this.Write(this.ToStringHelper.ToStringWithCulture(property.DefaultValue)); this.Write("\', 104) "); }
                }
                else if (column.IsString)
                {
                    if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT \'"); this.Write(this.ToStringHelper.ToStringWithCulture(property.DefaultValue).Replace("\'", "\'\'")); this.Write("\' "); }
                }
                else
                {
                    if (!String.IsNullOrEmpty(property.DefaultValueExpression)) { this.Write(" CONSTRAINT [DF_"); this.TableName(property.Parent); this.Write("_"); this.ColumnName(column); this.Write("] DEFAULT CONVERT("); this.DataType(column); this.Write(", \'"); this.Write(this.ToStringHelper.ToStringWithCulture(property.DefaultValue)); this.Write("\') "); }
                } if (!property.IsNullable)
                {
                    this.GO();
                    this.Write("\t\tALTER TABLE ");
                    this.SchemaTemplate(schema);
                    this.Write("[");
                    this.TableName(property.Parent);
                    this.Write("] ALTER COLUMN [");
                    this.ColumnName(column);
                    this.Write("] ");
                    this.DataType(column);
                    this.Write(" NOT NULL \r\n\t");
                } if (column != columns.Last()) { this.Write(" go "); }

            }
        }
    }
}
