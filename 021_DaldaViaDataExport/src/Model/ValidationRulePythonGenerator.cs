/*
 * Writes Python source that rebuilds one validation rule as a ValidationRule dictionary call, then
 * assigns its ElementGuid on a separate line. Each Write call appends to the GenerationEnvironment
 * buffer, and TransformText only returns that buffer. Callers therefore call WriteValidationRule
 * first, as often as needed, and call TransformText afterwards.
 */
#pragma warning disable 1591

namespace DaldaVia.Data.Export.Model {
    
    /// <summary>
    /// Class to produce Python code based on the current session.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class ValidationRulePythonGenerator : global::DaldaVia.Common.T4.FastTransformBase {
        
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText() {
            // Produces no text of its own and only hands back what earlier WriteValidationRule
            // calls appended.
            return this.GenerationEnvironment.ToString();
        }
        
        public ValidationRulePythonGenerator() {
        }
        
        public ValidationRulePythonGenerator(global::System.Text.StringBuilder generationEnvironment) : base(generationEnvironment) {
        }
        
        /// <summary>
        /// validationRuleName is written unquoted as the Python variable, both as the assignment
        /// target and before .ElementGuid, so it must be a usable Python identifier.
        /// </summary>
        public void WriteValidationRule(global::DaldaVia.Data.DataModel.ValidationRule validationRule, string validationRuleName) {
            this.Write(this.ToStringHelper.ToStringWithCulture(validationRuleName));
            this.Write(" = ValidationRule({\r\n\t\"Name\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(validationRule.Name));
            this.Write("\",\r\n\t\"InvariantFriendlyName\" : \"");
            this.Write(this.ToStringHelper.ToStringWithCulture(validationRule.InvariantFriendlyName));
            this.Write("\",\r\n\t\"Ownership\" : ");
            this.Write(PythonSyntax.EnumValue(validationRule.Ownership));
            // Condition and Message go inside triple single quotes, with backslashes and single
            // quotes escaped so the text stays literal inside the Python string.
            this.Write(",\r\n\t\"Condition\" : \'\'\'");
            // Backslashes are doubled before quotes are escaped, so a'b becomes a\'b; the reverse
            // order would turn it into a\\'b, which ends the string early.
            this.Write(this.ToStringHelper.ToStringWithCulture(validationRule.Condition).Replace("\\", "\\\\").Replace("\'", "\\\'"));
            this.Write("\'\'\',\r\n\t\"Message\" : \'\'\'");
            this.Write(this.ToStringHelper.ToStringWithCulture(validationRule.Message).Replace("\\", "\\\\").Replace("\'", "\\\'"));
            this.Write("\'\'\'\r\n})\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(validationRuleName));
            this.Write(".ElementGuid = Guid(\"");
            // The Guid's text is written inside double quotes as the argument to Guid.
            this.Write(this.ToStringHelper.ToStringWithCulture(validationRule.ElementGuid));
            this.Write("\")\r\n");
        }
    }
}

#pragma warning restore 1591
