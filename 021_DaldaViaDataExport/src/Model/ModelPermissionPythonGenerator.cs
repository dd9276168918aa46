namespace DaldaVia.Data.Export.Model
{
    #region Using statements

    using System.CodeDom.Compiler;
    using System.Text;
    using DaldaVia.Common.T4;
    using DaldaVia.Data.Security;

    #endregion

    /// <summary>
    /// Writes a permission as a Python assignment followed by its ElementGuid.
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ModelPermissionPythonGenerator : FastTransformBase
    {
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public ModelPermissionPythonGenerator()
        {
        }

        public ModelPermissionPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }

        #region Write methods

        public void WritePermission(Permission permission, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(" = Permission({\r\n\t\"Name\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(permission.Name));
            this.Write("\",\r\n\t\"InvariantFriendlyName\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(permission.InvariantFriendlyName));
            this.Write("''',\r\n\t\"Ownership\" : ");
            this.Write(PythonSyntax.EnumValue(permission.Ownership));
            this.Write(",\r\n\t\"AccessType\" : ");
            this.Write(PythonSyntax.EnumValue(permission.AccessType));
            this.Write(",\r\n\t\"Condition\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(permission.Condition).Replace("\\", "\\\\").Replace("\'", "\\\'"));
            this.Write("''',\r\n\t\"Message\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(permission.Message).Replace("\\", "\\\\").Replace("\'", "\\\'"));
            this.Write("''',\r\n\t\"IsDisabled\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(permission.IsDisabled));
            this.Write("\r\n\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(permission.ElementGuid));
            this.Write("\")\r\n");
        }

        #endregion
    }
}
