namespace DaldaVia.Data.Export.Model
{
    #region Using statements

    using System.CodeDom.Compiler;
    using System.Text;
    using DaldaVia.Common.T4;
    using DaldaVia.Data.DataModel;

    #endregion

    /// <summary>
    /// Writes a script that adds a model entity, with its properties (which carry the default display
    /// property), relations, validation rules and permissions, to the writable model of the script's
    /// Context and saves that model.
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ModelEntityPythonGenerator : FastTransformBase
    {
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public ModelEntityPythonGenerator()
        {
        }

        public ModelEntityPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }

        #region Write methods

        public void WritePreamble(string modelVariableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(modelVariableName));
            this.Write(" = Context.GetWritableModel()\r\n");
        }

        public void WriteModelEntity(ModelEntity entity, string variableName, string modelVariableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(" = ModelEntity({\r\n\t\"Name\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(entity.Name));
            this.Write("\",\r\n\t\"InvariantFriendlyName\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(entity.InvariantFriendlyName));
            this.Write("''',\r\n\t\"Ownership\" : ");
            this.Write(PythonSyntax.EnumValue(entity.Ownership));
            this.Write(",\r\n");
            this.WriteOptional("ReadOnlyExpression", entity.ReadOnlyExpression);
            this.WriteOptional("DefaultListName", entity.DefaultListName);
            this.WriteOptional("DefaultFormName", entity.DefaultFormName);
            this.WriteOptional("DefaultRelationListName", entity.DefaultRelationListName);
            this.Write("\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(entity.ElementGuid));
            this.Write("\")\r\n");

            var propertyGenerator = new ModelPropertyPythonGenerator(this.GenerationEnvironment);
            foreach (ModelProperty property in entity.Properties)
            {
                string propertyVariableName = variableName + "_" + property.Name;
                propertyGenerator.WriteProperty(property, propertyVariableName);
                this.WriteAdd(variableName, "Properties", propertyVariableName);
            }

            // The entity is in the model before its relations are written, so a relation to the
            // entity itself finds its target there.
            this.Write(this.ToStringHelper.ToStringWithCulture(modelVariableName));
            this.Write(".Entities.Add(");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(")\r\n");

            foreach (Relation relation in entity.Relations)
            {
                string relationVariableName = variableName + "_" + relation.Name;
                propertyGenerator.WriteRelation(relation, relationVariableName, modelVariableName);
                this.WriteAdd(variableName, "Relations", relationVariableName);
            }

            var validationRuleGenerator = new ValidationRulePythonGenerator(this.GenerationEnvironment);
            foreach (ValidationRule validationRule in entity.ValidationRules)
            {
                string ruleVariableName = variableName + "_rule_" + validationRule.Name;
                validationRuleGenerator.WriteValidationRule(validationRule, ruleVariableName);
                this.WriteAdd(variableName, "ValidationRules", ruleVariableName);
            }

            var permissionGenerator = new ModelPermissionPythonGenerator(this.GenerationEnvironment);
            foreach (var permission in entity.Permissions)
            {
                string permissionVariableName = variableName + "_perm_" + permission.Name;
                permissionGenerator.WritePermission(permission, permissionVariableName);
                this.WriteAdd(variableName, "Permissions", permissionVariableName);
            }
        }

        public void WriteEnd(string modelVariableName)
        {
            this.Write("Context.SaveModel(");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelVariableName));
            this.Write(")\r\n");
        }

        private void WriteOptional(string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                this.Write("\t\"");
                this.Write(name);
                this.Write("\" : '''");
                this.Write(this.ToStringHelper.ToStringWithCulture(value));
                this.Write("''',\r\n");
            }
        }

        private void WriteAdd(string variableName, string collectionName, string elementVariableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".");
            this.Write(collectionName);
            this.Write(".Add(");
            this.Write(this.ToStringHelper.ToStringWithCulture(elementVariableName));
            this.Write(")\r\n");
        }

        #endregion
    }
}
