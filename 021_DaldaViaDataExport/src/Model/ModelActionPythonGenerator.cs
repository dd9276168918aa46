namespace DaldaVia.Data.Export.Model
{
    #region Using statements

    using System.CodeDom.Compiler;
    using System.Text;
    using DaldaVia.Common.T4;
    using DaldaVia.Data.DataModel.Actions;

    #endregion

    /// <summary>
    /// Writes a model action, with its source code binding, parameter, entity type conditions and
    /// permissions, as Python assignments.
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ModelActionPythonGenerator : FastTransformBase
    {
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public ModelActionPythonGenerator()
        {
        }

        public ModelActionPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }

        #region Write methods

        public void WriteModelAction(ModelAction modelAction, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(" = ModelAction({\r\n\t\"Name\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelAction.Name));
            this.Write("\",\r\n\t\"InvariantFriendlyName\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelAction.InvariantFriendlyName));
            this.Write("''',\r\n\t\"Ownership\" : ");
            this.Write(PythonSyntax.EnumValue(modelAction.Ownership));
            this.Write(",\r\n\t\"RunsOnUIThread\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelAction.RunsOnUIThread));
            this.Write(",\r\n\t\"ExecuteWithoutPrompt\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelAction.ExecuteWithoutPrompt));
            this.Write(",\r\n\t\"ShowInFormsExpression\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelAction.ShowInFormsExpression));
            this.Write("''',\r\n\t\"ShowInListsExpression\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelAction.ShowInListsExpression));
            this.Write("'''\r\n\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelAction.ElementGuid));
            this.Write("\")\r\n");

            var binding = modelAction.Binding as SourceCodeBinding;
            if (binding != null)
            {
                this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
                this.Write(".Binding = ");
                this.Write(this.ToStringHelper.ToStringWithCulture(binding.GetType().Name));
                this.Write("(Name = \"");
                this.Write(this.ToStringHelper.ToStringWithCulture(binding.Name));
                this.Write("\", SourceCode = '''");
                this.Write(this.ToStringHelper.ToStringWithCulture(binding.SourceCode));
                this.Write("''')\r\n");
            }

            var parameter = modelAction.Parameter as TypedParameter;
            if (parameter != null)
            {
                this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
                this.Write(".Parameter = TypedParameter({ \"ModelEntityName\" : \"");
                this.Write(this.ToStringHelper.ToStringWithCulture(parameter.ModelEntityName));
                this.Write("\", \"ModelEntityForm\" : \"");
                this.Write(this.ToStringHelper.ToStringWithCulture(parameter.ModelEntityForm));
                this.Write("\" })\r\n");
            }

            foreach (var condition in modelAction.Conditions)
            {
                var entityTypeCondition = condition as ModelEntityTypeCondition;
                if (entityTypeCondition != null)
                {
                    this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
                    this.Write(".Conditions.Add(ModelEntityTypeCondition({ \"ModelEntityName\" : \"");
                    this.Write(this.ToStringHelper.ToStringWithCulture(entityTypeCondition.ModelEntityName));
                    this.Write("\", \"MinimumInputSetSize\" : ");
                    this.Write(this.ToStringHelper.ToStringWithCulture(entityTypeCondition.MinimumInputSetSize));
                    this.Write(" }))\r\n");
                }
            }

            var permissionGenerator = new ModelPermissionPythonGenerator(this.GenerationEnvironment);
            foreach (var permission in modelAction.Permissions)
            {
                string permissionVariableName = variableName + "_perm_" + permission.Name;
                permissionGenerator.WritePermission(permission, permissionVariableName);
                this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
                this.Write(".Permissions.Add(");
                this.Write(this.ToStringHelper.ToStringWithCulture(permissionVariableName));
                this.Write(")\r\n");
            }
        }

        #endregion
    }
}
