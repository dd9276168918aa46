/*
 * Emits Python source that builds an EntityView from a model view and then sets its ElementGuid.
 * Each WriteEntityView call appends a dictionary-literal assignment to GenerationEnvironment, and
 * TransformText returns that accumulated text. So all views must be written before TransformText
 * is called. Passing a StringBuilder to the constructor hands it to the base class, so several
 * writers can fill one buffer.
 */
#pragma warning disable 1591

namespace DaldaVia.Data.Export.Model {
    using System.Text;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Common.T4;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class EntityViewPythonGenerator : FastTransformBase
    {
        public EntityViewPythonGenerator()
        {
        }

        public EntityViewPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }

        /// <summary>
        /// Writes nothing itself and only returns what earlier WriteEntityView calls appended.
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        /// <summary>
        /// viewName is written unescaped as a Python identifier, and TargetEntity must be non-null
        /// because its Name is read.
        /// </summary>
        public void WriteEntityView(EntityView targetView, string viewName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(viewName));
            this.Write(" = EntityView({\r\n\t\"Name\" : \"");
            this.Write(EscapePython(this.ToStringHelper.ToStringWithCulture(targetView.Name)));
            this.Write("\",\r\n\t\"InvariantFriendlyName\" : \"");
            this.Write(EscapePython(this.ToStringHelper.ToStringWithCulture(targetView.InvariantFriendlyName)));
            this.Write("\",\r\n\t\"Ownership\": ");
            this.Write(PythonSyntax.EnumValue(targetView.Ownership));
            this.Write(",\r\n\t\"TargetEntity\" : model.");
            // The target entity is emitted as an attribute of `model`, not as a quoted string.
            this.Write(this.ToStringHelper.ToStringWithCulture(targetView.TargetEntity.Name));
            // TypeName and ConfigurationMarkup are wrapped in triple-quoted Python strings so
            // multi-line markup survives; the markup is escaped for the literal, TypeName is written as is.
            this.Write(",\r\n\t\"TypeName\" : \'\'\'");
            this.Write(this.ToStringHelper.ToStringWithCulture(targetView.TypeName));
            this.Write("\'\'\',\r\n\t\"ConfigurationMarkup\" : \'\'\'");
            this.Write(EscapePython(this.ToStringHelper.ToStringWithCulture(targetView.ConfigurationMarkup)));
            this.Write("\'\'\',\r\n})\r\n");
            // ElementGuid is set in a separate statement after the EntityView is constructed.
            this.Write(this.ToStringHelper.ToStringWithCulture(viewName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(targetView.ElementGuid));
            this.Write("\")\r\n");
        }

        private static string EscapePython(string value)
        {
            // Backslashes are doubled first so those added before quotes are not doubled again,
            // for example a"b becomes a\"b; null is returned unchanged.
            return value == null ? value : value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'");
        }
    }
}

#pragma warning restore 1591
