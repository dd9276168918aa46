namespace DaldaVia.Data.Export.Model
{
    using System.CodeDom.Compiler;
    using DaldaVia.Common.T4;
    using System.Text;
    using DaldaVia.Data;

    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class NavigationSectionPythonGenerator : FastTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }
        public NavigationSectionPythonGenerator()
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
        public NavigationSectionPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }

        #region Write methods
        /// <summary>
        /// Writes a navigation section entity object model to the stream in Python
        /// </summary>
        /// <param name="navigationSection">An entity object of type navigationsection</param>
        /// <param name="sectionName">The variable name the section is assigned to in the generated script</param>
        public void WriteNavigationSection(EntityObject navigationSection, string sectionName)
        {
            var module = (EntityObject) navigationSection.GetMember("UIModule");
            if (module != null)
            {
                this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
                this.Write("_module = Context.SelectSingle(\"From M In UIModule Where M.UIModuleName = '");
                this.Write(this.ToStringHelper.ToStringWithCulture(module.GetMember("UIModuleName")));
                this.Write("' Select M\")\r\n");
            }
            else
            {
                this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
                this.Write("_module = None\r\n");
            }

            this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
            this.Write(" = Context.CreateNavigationSection()\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
            this.Write(".NavigationSectionName = '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationSection.GetMember("NavigationSectionName")));
            this.Write("'''\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
            this.Write(".NavigationSectionInvariantFriendlyName = '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationSection.GetMember("NavigationSectionInvariantFriendlyName")));
            this.Write("'''\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
            this.Write(".SortOrder = ");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationSection.GetMember("SortOrder")));
            this.Write("\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
            this.Write(".UIModule = ");
            this.Write(this.ToStringHelper.ToStringWithCulture(sectionName));
            this.Write("_module\r\n");
        }

        #endregion
    }
}
