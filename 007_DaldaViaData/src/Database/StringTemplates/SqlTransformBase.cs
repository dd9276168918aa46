/*
 * Base machinery for text templates that build SQL scripts for two dialects, SqlAzure and
 * SqlCompact. Each template appends text to a StringBuilder through Write and WriteLine, and
 * TransformText returns the accumulated text. Helpers such as SchemaTemplate, TableName and
 * DataType write shared fragments, and the dialect set at construction decides what they emit.
 * SqlToStringHelper turns values into SQL text without depending on the current culture.
 */
namespace DaldaVia.Data.Database.StringTemplates
{
    using System;
    using System.Text;
    using DaldaVia.Data.Database.StringTemplates.SubTemplates;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.QueryLanguage;

    public class SqlToStringHelper
    {
        /// <summary>
        /// Tests in order: AstLiteral, boxed long, any other non-null object, then null, which
        /// gives an empty string. Only a boxed long matches the number test, so a boxed int falls
        /// through to its own ToString.
        /// </summary>
        public string ToStringWithCulture(object o)
        {
            var number = o as long?;
            var literal = o as AstLiteral;
            if (literal != null)
            {
                var valueType = literal.Value.GetType();
                if (valueType == typeof(decimal)) return ((decimal)literal.Value).ToString(System.Globalization.CultureInfo.InvariantCulture);
                // The sortable "s" pattern gives the date, a 'T', then the time, and the replace
                // turns the 'T' into a space.
                if (valueType == typeof(DateTime)) return ((DateTime)literal.Value).ToString("s", System.Globalization.CultureInfo.InvariantCulture).Replace('T', ' ');
                if (valueType == typeof(TimeSpan)) return ((TimeSpan)literal.Value).ToString();
                // Writes the fixed words "True" or "False", whatever the current culture.
                if (valueType == typeof(bool)) return (bool)literal.Value ? "True" : "False";
                return literal.ToString();
            }
            if (number.HasValue)
                return number.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (o != null)
                return o.ToString();
            return String.Empty;
        }

        /// <summary>
        /// String arguments bind to this overload and are returned exactly as given.
        /// </summary>
        public string ToStringWithCulture(string s)
        {
            return s;
        }
    }

    /// <summary>
    /// Class to produce the template output
    /// </summary>

    public abstract class SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public abstract string TransformText();
        
        public SqlTransformBase(SqlDialect dialect)
        {
            this.GenerationEnvironment = new System.Text.StringBuilder();
            this.ToStringHelper = new Database.StringTemplates.SqlToStringHelper();
            this.Dialect = dialect;
        }

        /// <summary>
        /// Passing an existing builder lets this template append into a buffer that another
        /// template already owns.
        /// </summary>
        public SqlTransformBase(StringBuilder generationEnvironment, SqlDialect dialect)
        {
            this.GenerationEnvironment = generationEnvironment;
            this.ToStringHelper = new Database.StringTemplates.SqlToStringHelper();
            this.Dialect = dialect;
        }

        public SqlDialect Dialect { get; private set; }

        public Culture PrimaryCulture { get; internal set; }

        public StringBuilder GenerationEnvironment { get; set; }

        public SqlToStringHelper ToStringHelper { get; set; }

        public void Write(string str)
        {
            this.GenerationEnvironment.Append(str);
        }

        public void WriteLine()
        {
            this.GenerationEnvironment.AppendLine();
        }

        public void WriteLine(string textToAppend)
        {
            this.GenerationEnvironment.AppendLine(textToAppend);
        }

        /// <summary>
        /// Only SqlAzure writes a prefix, and only for a non-empty name, so "dbo" becomes "[dbo].";
        /// any other dialect writes nothing.
        /// </summary>
        public void SchemaTemplate(string name)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    if (!String.IsNullOrEmpty(name))
                    {
                        this.Write("[");
                        this.Write(this.ToStringHelper.ToStringWithCulture(name));
                        this.Write("].");
                    }
                    break;
            }
        }

        /// <summary>
        /// For SqlAzure a non-empty name gives " = 'name'" and an empty name writes nothing. For
        /// SqlCompact "IS NULL" is written whatever the name is.
        /// </summary>
        public void SchemaTemplateWithEquals(string name)
        {
            switch (this.Dialect)
            {
                case SqlDialect.SqlAzure:
                    if (!String.IsNullOrEmpty(name))
                    {
                        this.Write(" = '" + this.ToStringHelper.ToStringWithCulture(name) + "'");
                    }
                    break;
                case SqlDialect.SqlCompact:
                    this.Write("IS NULL");
                    break;
            }
        }

        /// <summary>
        /// Writes the batch separator padded with spaces, so it can sit inline between statements.
        /// </summary>
        public void GO()
        {
            this.Write("  go  ");
        }

        /// <summary>
        /// Builds a separate SqlDataTypes template with its own buffer and appends its finished
        /// text here.
        /// </summary>
        public void DataType(StorageColumn column)
        {
            SqlDataTypes template = new SqlDataTypes(this.Dialect);
            template.DataType(column);
            this.Write(template.TransformText());
        }

        /// <summary>
        /// Writes the name only when the element is flagged as a system, application-specific or
        /// user element; if no flag is set, nothing is written.
        /// </summary>
        public void TableName(ModelElement element)
        {
            if (element.IsSystemElement)
            {
                this.Write(element.Name);
            }
            else if (element.IsApplicationSpecificElement)
            {
                this.Write(element.Name);
            }
            else if (element.IsUserElement)
            {
                this.Write(element.Name);
            }
        }

        public void DatabaseName(ModelElement element)
        {
            if (element.IsSystemElement)
            {
                this.Write(element.Name);
            }
            else if (element.IsApplicationSpecificElement)
            {
                this.Write(element.Name);
            }
            else if (element.IsUserElement)
            {
                this.Write(element.Name);
            }
        }

        /// <summary>
        /// Adds the "Relation_" prefix under the same three flags, so "Orders" becomes
        /// "Relation_Orders".
        /// </summary>
        public void RelationName(RelationBase relation)
        {
            if (relation.IsSystemElement)
            {
                this.Write("Relation_");
                this.Write(relation.Name);
            }
            else if (relation.IsApplicationSpecificElement)
            {
                this.Write("Relation_");
                this.Write(relation.Name);
            }
            else if (relation.IsUserElement)
            {
                this.Write("Relation_");
                this.Write(relation.Name);
            }
        }
        
        /// <summary>
        /// Both branches write the bare name under the same three flags, so IsRelation does not
        /// change the output.
        /// </summary>
        public void ColumnName(StorageColumn property)
        {
            if (property.IsRelation)
            {
                if (property.IsSystemElement)
                {
                    this.Write(property.Name);
                }
                else if (property.IsApplicationSpecificElement)
                {
                    this.Write(property.Name);
                }
                else if (property.IsUserElement)
                {
                    this.Write(property.Name);
                }
            }
            else
            {
                if (property.IsSystemElement)
                {
                    this.Write(property.Name);
                }
                else if (property.IsApplicationSpecificElement)
                {
                    this.Write(property.Name);
                }
                else if (property.IsUserElement)
                {
                    this.Write(property.Name);
                }
            }
        }

        /// <summary>
        /// Checks no element flags and always writes the name plus the culture suffix, so "Title"
        /// with DatabaseName "de" gives "Title_de".
        /// </summary>
        public void ColumnNameWithCulture(StorageColumn property, Culture culture)
        {
            this.Write(property.Name + "_" + culture.DatabaseName);
        }
    }
}
