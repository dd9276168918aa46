namespace DaldaVia.Data.Export.Model
{
    #region Using statements

    using System.CodeDom.Compiler;
    using System.Globalization;
    using DaldaVia.Common.T4;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Export.Model;

    #endregion

    public static class ScriptingHelper
    {
        public static string GenerateGetResultModelEntityStub(EntityObject entityObject,
            GetResultModelEntityOptions options = null)
        {
            if (options == null)
                options = new GetResultModelEntityOptions();

            SimplifiedEntityPythonGenerator generator = new SimplifiedEntityPythonGenerator(options);
            generator.WriteGetResultModelEntity(entityObject.Entity);
            return generator.TransformText();
        }
    }


    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class SimplifiedEntityPythonGenerator : FastTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        private GetResultModelEntityOptions Options { get; set; }

        public SimplifiedEntityPythonGenerator(GetResultModelEntityOptions options)
        {
            this.Options = options;
        }

        #region Write methods

        public void WriteGetResultModelEntity(ModelEntityBase entity)
        {
            this.Write("def getResultModelEntity(context):\n\tentity = ModelEntity({ \"Name\": \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(string.IsNullOrEmpty(Options.ResultEntityName) ? "Result" : Options.ResultEntityName));
            this.Write("\" })\n");

            // properties
            foreach (ModelProperty property in entity.Properties)
            {
                WriteProperty(property);
            }

            // relations
            foreach (Relation relation in entity.Relations)
            {
                WriteRelation(relation);
            }

            this.Write("\treturn entity\n\t\t");
        }
        private void WriteProperty(ModelProperty property)
        {
            this.Write("\tentity.Properties.Add(");
            this.Write(this.ToStringHelper.ToStringWithCulture(GetPropertyTypeName(property)));
            this.Write("({ \"Name\": \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(property.NonPrefixedName));
            this.Write("\"");
            if (property is NumericProperty)
            {
                if (!string.IsNullOrEmpty(Options.DefaultNumericFormatPattern))
                {
                    this.Write(", \"FormatPattern\": \"");
                    this.Write(this.ToStringHelper.ToStringWithCulture(Options.DefaultNumericFormatPattern));
                    this.Write("\"");
                }

                if (Options.DefaultNumericPrecision.HasValue)
                {
                    this.Write(", \"Precision\": ");
                    this.Write(this.ToStringHelper.ToStringWithCulture(Options.DefaultNumericPrecision.Value.ToString(CultureInfo.InvariantCulture)));
                }

                if (Options.DefaultNumericScale.HasValue)
                {
                    this.Write(", \"Scale\": ");
                    this.Write(this.ToStringHelper.ToStringWithCulture(Options.DefaultNumericScale.Value.ToString(CultureInfo.InvariantCulture)));
                }
            }
            else if (property is DateTimeProperty && !string.IsNullOrEmpty(Options.DefaultDateTimeFormatPattern))
            {
                this.Write(", \"FormatPattern\": \"");
                this.Write(this.ToStringHelper.ToStringWithCulture(Options.DefaultDateTimeFormatPattern));
                this.Write("\"");
            }
            else if (property is TextProperty)
            {
                if (Options.DefaultTextStorageSize.HasValue)
                {
                    this.Write(", \"MaxStorageSize\": ");
                    this.Write(this.ToStringHelper.ToStringWithCulture(Options.DefaultTextStorageSize.Value.ToString(CultureInfo.InvariantCulture)));
                }
            }

            this.Write(" }))\n");
        }

        private void WriteRelation(Relation relation)
        {
            this.Write("\tentity.Relations.Add(Relation({ \"Name\": \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.NonPrefixedName));
            this.Write("\", \"Target\": context.Model.Entities[\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.Target.Name));
            this.Write("\"] }))\r\n");
        }

        private string GetPropertyTypeName(ModelProperty property)
        {
            return property.GetType().Name;
        }
        #endregion
    }
}
