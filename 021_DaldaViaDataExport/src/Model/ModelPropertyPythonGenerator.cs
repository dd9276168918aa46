namespace DaldaVia.Data.Export.Model
{
    #region Using statements

    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Linq;
    using DaldaVia.Common.T4;
    using DaldaVia.Data.DataModel;
    using DaldaVia.Data.Export.Model;

    #endregion

    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ModelPropertyPythonGenerator : FastTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }
        public ModelPropertyPythonGenerator()
        {
        }
        /// <summary>
        /// Constructs a new instance of this generator which uses the specifed
        /// generation environment.
        /// </summary>
        /// <param name="generatorEnvironment">
        /// The environment that will should be used by the generated code when TransformText
        /// is called.
        /// </param>
        public ModelPropertyPythonGenerator(System.Text.StringBuilder generatorEnvironment)
            : base(generatorEnvironment)
        {
        }

        #region Write methods
        /// <summary>
        /// Writes an array of strings in Python.
        /// </summary>
        /// <param name="arr">string array</param>
        public void WriteStringArray(IEnumerable<string> arr)
        {
            this.Write("Array[str](");
            this.Write(Environment.NewLine);
            this.Write("[ ");
            this.Write(String.Join(", ", arr.Select(x => "'" + x + "'")));
            this.Write("]");
            this.Write(Environment.NewLine);
            this.Write(")");

        }

        public void WriteProperty(ModelProperty property, string variableName)
        {
            if (property is TextProperty)
                WriteTextProperty((TextProperty)property, variableName);
            else if (property is NumericProperty)
                WriteNumericProperty((NumericProperty)property, variableName);
            else if (property is BooleanProperty)
                WriteBooleanProperty((BooleanProperty)property, variableName);
            else if (property is DateTimeProperty)
                WriteDateTimeProperty((DateTimeProperty)property, variableName);
            else if (property is DateProperty)
                WriteDateProperty((DateProperty)property, variableName);
            else if (property is GuidProperty)
                WriteGuidProperty((GuidProperty)property, variableName);
            else if (property is CalculatedProperty)
                WriteCalculatedProperty((CalculatedProperty)property, variableName);
            else if (property is FileProperty)
                WriteFileProperty((FileProperty)property, variableName);
            else if (property is BinaryProperty)
                WriteBinaryProperty((BinaryProperty)property, variableName);

            foreach (var permission in property.Permissions)
            {
                string permissionVariableName = property.Name + "_perm_" + permission.Name;
                ModelPermissionPythonGenerator permissionGenerator = new ModelPermissionPythonGenerator(this.GenerationEnvironment);
                permissionGenerator.WritePermission(permission, permissionVariableName);
                this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
                this.Write(".Permissions.Add(");
                this.Write(this.ToStringHelper.ToStringWithCulture(permissionVariableName));
                this.Write(")\r\n");
            }
        }

        public void WriteRelation(Relation relation, string variableName, string targetModelVariableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(" = Relation({ \n\t\"Name\": \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.Name));
            this.Write("\", \n\t\"InvariantFriendlyName\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.InvariantFriendlyName));
            this.Write("''',\n\t\"Ownership\": ");
            this.Write(PythonSyntax.EnumValue(relation.Ownership));
            this.Write(",\n\t\"IsNullable\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.IsNullable ? "True": "False"));
            this.Write(",\n\t\"Target\": ");
            this.Write(this.ToStringHelper.ToStringWithCulture(targetModelVariableName));
            this.Write(".");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.Target.Name));
            this.Write(", \n\t\"BackReferenceInvariantFriendlyName\": '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.BackReferenceInvariantFriendlyName));
            this.Write("''', \n\t\"BackReferenceName\": '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.BackReferenceName));
            this.Write("''',\n\t\"DefaultValueExpression\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(relation.DefaultValueExpression));
            this.Write("'''\n\t})\n");
        }

        public void WriteStandardProperty(ModelProperty modelProperty)
        {
            this.Write("\t\"Name\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelProperty.Name));
            this.Write("\",\r\n\t\"InvariantFriendlyName\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelProperty.InvariantFriendlyName));
            this.Write("''',\r\n\t\"Ownership\" : ");
            this.Write(PythonSyntax.EnumValue(modelProperty.Ownership));
            this.Write(",\r\n\t\"IsNullable\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelProperty.IsNullable));
            this.Write(",\r\n\t\"IsDefaultDisplayProperty\" :  ");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelProperty.IsDefaultDisplayProperty));
            this.Write(",\r\n\t\"DefaultValueExpression\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelProperty.DefaultValueExpression).Replace("\\", "\\\\").Replace("'", "\\'"));
            this.Write("''',\r\n\t\"EvaluateDefaultValueExpression\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(modelProperty.EvaluateDefaultValueExpression));
            this.Write("''',\r\n\t\"DefaultAggregateFunction\" : ");
            this.Write(PythonSyntax.EnumValue(modelProperty.DefaultAggregateFunction));
            this.Write(",\r\n");
        }

        public void WriteTextProperty(TextProperty textProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(" = TextProperty({\r\n");
            this.WriteStandardProperty(textProperty);
            this.Write("\t\"MaxStorageSize\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(textProperty.MaxStorageSize));
            this.Write(",\r\n\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(textProperty.ElementGuid));
            this.Write("\")\r\n");
        }

        public void WriteNumericProperty(NumericProperty numericProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(" = NumericProperty({\r\n");
            this.WriteStandardProperty(numericProperty);
            this.Write("\t\"Precision\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(numericProperty.Precision));
            this.Write(",\r\n\t\"Scale\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(numericProperty.Scale));
            this.Write(",\r\n\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(numericProperty.ElementGuid));
            this.Write("\")\r\n");
        }
        public void WriteBooleanProperty(BooleanProperty booleanProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write("= BooleanProperty({\r\n");
            this.WriteStandardProperty(booleanProperty);
            this.Write("\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(booleanProperty.ElementGuid));
            this.Write("\")\r\n");
        }
        public void WriteDateTimeProperty(DateTimeProperty dateTimeProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write("= DateTimeProperty({\r\n");
            this.WriteStandardProperty(dateTimeProperty);
            this.Write("\t\"Precision\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateTimeProperty.Precision));
            this.Write(",\r\n\t\"ShowTime\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateTimeProperty.ShowTime));
            this.Write(",\r\n\t\"FractionalSecondsPrecision\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateTimeProperty.FractionalSecondsPrecision));
            this.Write(",\r\n\t\"FormatPattern\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateTimeProperty.FormatPattern));
            this.Write("'''\r\n\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateTimeProperty.ElementGuid));
            this.Write("\")\r\n");
        }
        public void WriteDateProperty(DateProperty dateProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write("= DateProperty({\r\n");
            this.WriteStandardProperty(dateProperty);
            this.Write("\t\"Precision\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateProperty.Precision));
            this.Write(",\r\n\t\"FormatPattern\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateProperty.FormatPattern));
            this.Write("\"\r\n\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(dateProperty.ElementGuid));
            this.Write("\")\r\n");
        }
        public void WriteGuidProperty(GuidProperty guidProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write("= GuidProperty({\r\n");
            this.WriteStandardProperty(guidProperty);
            this.Write("\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(guidProperty.ElementGuid));
            this.Write("\")\r\n");
        }

        public void WriteCalculatedProperty(CalculatedProperty calculatedProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write("= CalculatedProperty({\r\n");
            this.WriteStandardProperty(calculatedProperty);
            this.Write("\t\"Formula\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(calculatedProperty.Formula));
            this.Write("''',\r\n\t\"FormatPattern\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(calculatedProperty.FormatPattern));
            this.Write("''',\r\n");

            if (calculatedProperty.ShowTime)
            {
                this.Write("\t\"ShowTime\" : ");
                this.Write(this.ToStringHelper.ToStringWithCulture(calculatedProperty.ShowTime));
                this.Write("\r\n");
            }

            this.Write("\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(calculatedProperty.ElementGuid));
            this.Write("\")\r\n");
        }

        public void WriteBinaryProperty(BinaryProperty binaryProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write("= BinaryProperty({\r\n");
            this.WriteStandardProperty(binaryProperty);
            this.Write("\t\"StorageType\" : ");
            this.Write(PythonSyntax.EnumValue(binaryProperty.StorageType));
            this.Write(",\r\n\t\"MaxStorageSize\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(binaryProperty.MaxStorageSize));
            this.Write(",\r\n\t\"ContentProcessing\" : ");
            this.Write(PythonSyntax.EnumValue(binaryProperty.ContentProcessing));
            this.Write("\r\n\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(binaryProperty.ElementGuid));
            this.Write("\")\r\n");
        }

        public void WriteFileProperty(FileProperty fileProperty, string variableName)
        {
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write("= FileProperty({\r\n");
            this.WriteStandardProperty(fileProperty);
            this.Write("\t\"StorageType\" : ");
            this.Write(PythonSyntax.EnumValue(fileProperty.StorageType));
            this.Write(",\r\n\t\"MaxStorageSize\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(fileProperty.MaxStorageSize));
            this.Write(",\r\n\t\"ContentProcessing\" : ");
            this.Write(PythonSyntax.EnumValue(fileProperty.ContentProcessing));
            this.Write(",\r\n\t\"FileNameColumn\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(fileProperty.FileNameColumn));
            this.Write("\",\r\n\t\"FileMimeTypeColumn\" : '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(fileProperty.FileMimeTypeColumn));
            this.Write("''',\r\n\t\"FileSizeColumn\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(fileProperty.FileSizeColumn));
            this.Write("\",\r\n\t\"MaxFileSizeInKB\" : ");
            this.Write(this.ToStringHelper.ToStringWithCulture(fileProperty.MaxFileSizeInKB));
            this.Write(",\r\n\t\"AllowedMimeTypes\" : ");
            this.WriteStringArray(fileProperty.AllowedMimeTypes);
            this.Write(",\r\n\t\"AllowedExtensions\" : ");
            this.WriteStringArray(fileProperty.AllowedExtensions);
            this.Write("\t})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(variableName));
            this.Write(".ElementGuid = Guid(\"");
            this.Write(this.ToStringHelper.ToStringWithCulture(fileProperty.ElementGuid));
            this.Write("\")\r\n");
        }

        #endregion
    }
}
