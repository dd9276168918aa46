namespace DaldaVia.Data.Export.Model
{
    #region Using

    using System;
    using System.CodeDom.Compiler;
    using System.Text;
    using DaldaVia.Common.T4;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Export.Model;

    #endregion Using

    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class NamedSetDefinitionPythonGenerator : FastTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }
        public NamedSetDefinitionPythonGenerator()
        {
        }

        /// <summary>
        /// Constructs a new instance of this generator which uses the specifed
        /// generation environment.
        /// </summary>
        /// <param name="generationEnvironment">
        /// The environment that will should be used by the generated code when TransformText
        /// is called.
        /// </param>
        public NamedSetDefinitionPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }

        #region Write methods

        public void WriteNamedSetDefinition(NamedSetDefinition namedSetDefinition, string namedSetDefinitionName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(namedSetDefinitionName));
            this.Write(" = NamedSetDefinition({\r\n\t\"Name\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(namedSetDefinition.Name));
            this.Write("\",\r\n");
            this.Write("\t\"InvariantFriendlyName\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(namedSetDefinition.InvariantFriendlyName));
            this.Write("\",\r\n");
            this.Write("\t\"Ownership\" : ");
            this.Write(PythonSyntax.EnumValue(namedSetDefinition.Ownership));
            this.Write(",\r\n\t\"Query\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(namedSetDefinition.Query));
            this.Write("''',\r\n})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(namedSetDefinitionName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(namedSetDefinition.ElementGuid));
            this.Write("\")\r\n");
        }

        #endregion
    }
}
