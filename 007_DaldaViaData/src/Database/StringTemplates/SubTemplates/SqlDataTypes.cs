using DaldaVia.Data.Database;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    /// <summary>
    /// Class to produce the template output
    /// </summary>
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SqlDataTypes : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlDataTypes(SqlDialect dialect)
            : base(dialect)
        {
        }

        public SqlDataTypes(System.Text.StringBuilder generationEnvironment, SqlDialect dialect)
            : base(generationEnvironment, dialect)
        {
        }

        public void DataType(StorageColumn column)
        {
            if (column.IsString)
            {
                if (column.IsMaxSize)
                {
                    switch (this.Dialect)
                    {
                        case SqlDialect.SqlAzure:
                            this.Write("NVARCHAR(MAX)\r\n");
                            break;
                        case SqlDialect.SqlCompact:
                            this.Write("\t\tNVARCHAR(4000)\r\n");
                            break;
                    }
                }
                else
                {
                    switch (this.Dialect)
                    {
                        case SqlDialect.SqlAzure:
                            this.Write("NVARCHAR(");
                            this.Write(this.ToStringHelper.ToStringWithCulture(column.Size));
                            this.Write(")\r\n");
                            break;
                        case SqlDialect.SqlCompact:
                            this.Write("\t\tNVARCHAR(");
                            this.Write(this.ToStringHelper.ToStringWithCulture(column.Size));
                            this.Write(")\r\n");
                            break;
                    }
                }
            }
            if (column.IsBoolean)
            {
                switch (this.Dialect)
                {
                    case SqlDialect.SqlAzure:
                        this.Write("BIT\r\n");
                        break;
                    case SqlDialect.SqlCompact:
                        this.Write("\tBIT\r\n");
                        break;
                }
            }
            if (column.IsDecimal)
            {
                switch (this.Dialect)
                {
                    case SqlDialect.SqlAzure:
                        this.Write("DECIMAL(");
                        this.Write(this.ToStringHelper.ToStringWithCulture(column.Precision));
                        this.Write(", ");
                        this.Write(this.ToStringHelper.ToStringWithCulture(column.Scale));
                        this.Write(")\r\n");
                        break;
                    case SqlDialect.SqlCompact:
                        this.Write("\tDECIMAL(");
                        this.Write(this.ToStringHelper.ToStringWithCulture(column.Precision));
                        this.Write(", ");
                        this.Write(this.ToStringHelper.ToStringWithCulture(column.Scale));
                        this.Write(")\r\n");
                        break;
                }
            }
            if (column.IsGuid)
            {
                switch (this.Dialect)
                {
                    case SqlDialect.SqlAzure:
                        this.Write("UNIQUEIDENTIFIER\r\n");
                        break;
                    case SqlDialect.SqlCompact:
                        this.Write("\tUNIQUEIDENTIFIER\r\n");
                        break;
                }
            }
            if (column.IsDateTime)
            {
                switch (this.Dialect)
                {
                    case SqlDialect.SqlAzure:
                        this.Write("DATETIME2(");
                        this.Write(this.ToStringHelper.ToStringWithCulture(column.Precision));
                        this.Write(")\r\n");
                        break;
                    case SqlDialect.SqlCompact:
                        this.Write("\tDATETIME\r\n");
                        break;
                }
            }
            if (column.IsBinary)
            {
                if (column.IsStoredOnBlobStorage)
                {
                    this.Write("\t\tUNIQUEIDENTIFIER");
                }
                else if (column.IsMaxSize)
                {
                    switch (this.Dialect)
                    {
                        case SqlDialect.SqlAzure:
                            this.Write("\t\t\tVARBINARY(MAX)");
                            break;
                        case SqlDialect.SqlCompact:
                            this.Write("\t\tIMAGE");
                            break;
                    }
                }
                else
                {
                    switch (this.Dialect)
                    {
                        case SqlDialect.SqlAzure:
                            this.Write("\t\t\tVARBINARY(");
                            this.Write(this.ToStringHelper.ToStringWithCulture(column.Size));
                            this.Write(")");
                            break;
                        case SqlDialect.SqlCompact:
                            this.Write("\t\tIMAGE");
                            break;
                    }
                }
            }
        }
    }
}
