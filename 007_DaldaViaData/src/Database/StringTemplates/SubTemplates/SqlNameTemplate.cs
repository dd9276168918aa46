namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    using Antlr3.ST;
    using DaldaVia.Data.DataModel;
    using System.Text;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "11.0.0.0")]
    public class SqlNameTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public SqlNameTemplate(SqlDialect dialect):base(dialect)
        {
        }
        public SqlNameTemplate(StringBuilder generationEnvironment, SqlDialect dialect):base(generationEnvironment,dialect)
        {
        }

        public void TableName(ModelElement element)
        {
            if (element.IsSystemElement)
            {
                this.Write(element.Name);
                return;
            }

            if (element.IsApplicationSpecificElement)
            {
                this.Write(element.Name);
                return;
            }

            if (element.IsUserElement)
            {
                this.Write(element.Name);
            }
        }

        public void DatabaseName(ModelElement element)
        {
            if (element.IsSystemElement)
            {
                this.Write(element.Name);
                return;
            }

            if (element.IsApplicationSpecificElement)
            {
                this.Write(element.Name);
                return;
            }

            if (element.IsUserElement)
            {
                this.Write(element.Name);
            }
        }

        public void RelationName(Relation relation)
        {
            if (relation.IsSystemElement)
            {
                this.Write("Relation_");
                this.Write(ToStringHelper.ToStringWithCulture(relation.Name));
                return;
            }

            if (relation.IsApplicationSpecificElement)
            {
                this.Write("Relation_");
                this.Write(ToStringHelper.ToStringWithCulture(relation.Name));
                return;
            }

            if (relation.IsUserElement)
            {
                this.Write("Relation_");
                this.Write(ToStringHelper.ToStringWithCulture(relation.Name));
            }
        }

        public void HierRelationName(HierarchicalRelation relation)
        {
            if (relation.IsSystemElement)
            {
                this.Write("Relation_");
                this.Write(ToStringHelper.ToStringWithCulture(relation.RelationName));
                return;
            }

            if (relation.IsApplicationSpecificElement)
            {
                this.Write("Relation_");
                this.Write(ToStringHelper.ToStringWithCulture(relation.RelationName));
                return;
            }

            if (relation.IsUserElement)
            {
                this.Write("Relation_");
                this.Write(ToStringHelper.ToStringWithCulture(relation.RelationName));
            }
        }

        public void ColumnName(StorageColumn property)
        {
            if (property.IsRelation)
            {
                if (property.IsSystemElement)
                {
                    this.Write(property.Name);
                    return;
                }

                if (property.IsApplicationSpecificElement)
                {
                    this.Write(property.Name);
                    return;
                }

                if (property.IsUserElement)
                {
                    this.Write(property.Name);
                    return;
                }
            }
            else
            {
                if (property.IsSystemElement)
                {
                    this.Write(property.Name);
                    return;
                }

                if (property.IsApplicationSpecificElement)
                {
                    this.Write(property.Name);
                    return;
                }

                if (property.IsUserElement)
                {
                    this.Write(property.Name);
                }
            }
        }

    }
}
