namespace DaldaVia.Data.Export.Model
{
    #region Using statements

    using System.CodeDom.Compiler;
    using System.Text;
    using DaldaVia.Common.T4;
    using DaldaVia.Data.Localization.Default;

    #endregion

    /// <summary>
    /// Writes the translations of a model element as Python assignments on the user localizations
    /// of the script's Context, e.g. localizer.Entities["Customer"].FriendlyName["de"] = '''Kunde'''.
    /// </summary>
    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class LocalizerPythonGenerator : FastTransformBase
    {
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public LocalizerPythonGenerator()
        {
        }

        public LocalizerPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }

        #region Write methods

        public void WritePreamble(string localizerVariableName)
        {
            this.Write("from DaldaVia.Data.Localization.Default import DefaultLocalizationManager\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(localizerVariableName));
            this.Write(" = DefaultLocalizationManager.GetUserLocalizations(Context)\r\n");
        }

        public void WriteEntityLocalizer(string localizerVariableName, EntityLocalizer entityLocalizer)
        {
            string path = localizerVariableName + ".Entities[\"" + entityLocalizer.Name + "\"]";
            this.WritePermissionedElement(path, entityLocalizer);
            foreach (var property in entityLocalizer.Properties)
            {
                this.WritePermissionedElement(path + ".Properties[\"" + property.Name + "\"]", property);
            }

            foreach (var relation in entityLocalizer.Relations)
            {
                string relationPath = path + ".Relations[\"" + relation.Name + "\"]";
                this.WritePermissionedElement(relationPath, relation);
                this.WriteStringLocalizer(relationPath + ".BackReferenceFriendlyName", relation.BackReferenceFriendlyName);
            }

            foreach (var relation in entityLocalizer.LogicalRelations)
            {
                this.WritePermissionedElement(path + ".LogicalRelations[\"" + relation.Name + "\"]", relation);
            }

            foreach (var rule in entityLocalizer.ValidationRules)
            {
                string rulePath = path + ".ValidationRules[\"" + rule.Name + "\"]";
                this.WriteStringLocalizer(rulePath + ".FriendlyName", rule.FriendlyName);
                this.WriteStringLocalizer(rulePath + ".ErrorMessage", rule.ErrorMessage);
            }
        }

        public void WriteEntityViewLocalizer(string localizerVariableName, EntityViewLocalizer entityViewLocalizer)
        {
            this.WritePermissionedElement(localizerVariableName + ".EntityViews[\"" + entityViewLocalizer.Name + "\"]", entityViewLocalizer);
        }

        public void WriteActionLocalizer(string localizerVariableName, ActionLocalizer actionLocalizer)
        {
            this.WritePermissionedElement(localizerVariableName + ".Actions[\"" + actionLocalizer.Name + "\"]", actionLocalizer);
        }

        public void WriteEnd(string localizerVariableName)
        {
            this.Write("DefaultLocalizationManager.SaveDirtyUserLocalizations(Context, ");
            this.Write(this.ToStringHelper.ToStringWithCulture(localizerVariableName));
            this.Write(")\r\n");
        }

        private void WritePermissionedElement(string path, PermissionedElementLocalizer localizer)
        {
            this.WriteStringLocalizer(path + ".FriendlyName", localizer.FriendlyName);
            foreach (var permission in localizer.Permissions)
            {
                string permissionPath = path + ".Permissions[\"" + permission.Name + "\"]";
                this.WriteStringLocalizer(permissionPath + ".FriendlyName", permission.FriendlyName);
                this.WriteStringLocalizer(permissionPath + ".ErrorMessage", permission.ErrorMessage);
            }
        }

        private void WriteStringLocalizer(string path, StringLocalizer stringLocalizer)
        {
            foreach (var localization in stringLocalizer)
            {
                this.Write(this.ToStringHelper.ToStringWithCulture(path));
                this.Write("[\"");
                this.Write(this.ToStringHelper.ToStringWithCulture(localization.Culture));
                this.Write("\"] = '''");
                this.Write(this.ToStringHelper.ToStringWithCulture(localization.Text));
                this.Write("'''\r\n");
            }
        }

        #endregion
    }
}
