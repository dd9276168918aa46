namespace DaldaVia.Data.Export.Model
{
    #region Using

    using System.CodeDom.Compiler;
    using System.Text;
    using DaldaVia.Common.T4;
    using DaldaVia.Data;

    #endregion Using

    [GeneratedCode("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
    public class NavigationCommandPythonGenerator : FastTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }
        public NavigationCommandPythonGenerator()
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
        public NavigationCommandPythonGenerator(StringBuilder generationEnvironment)
            : base(generationEnvironment)
        {
        }
        #region Write methods

        /// <summary>
        /// Writes a navigation command entity object to the stream in Python
        /// </summary>
        /// <param name="navigationCommand">An entity object of type navigationcommand</param>
        /// <param name="commandName">The variable name the command is assigned to in the generated script</param>
        public void WriteNavigationCommand(EntityObject navigationCommand, string commandName)
        {
            var navigationSection = (EntityObject) navigationCommand.GetMember("NavigationSection");
            if (navigationSection != null)
            {
                this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
                this.Write("_section = Context.SelectSingle(\"From S In NavigationSection Where S.NavigationSectionName = '");
                this.Write(this.ToStringHelper.ToStringWithCulture(navigationSection.GetMember("NavigationSectionName")));
                this.Write("' Select S\")\r\n");
            }
            else
            {
                this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
                this.Write("_section = None\r\n");
             }

            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write(" = Context.CreateNavigationCommand()\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write(".NavigationCommandName = '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationCommand.GetMember("NavigationCommandName")));
            this.Write("'''\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write(".NavigationCommandInvariantFriendlyName = '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationCommand.GetMember("NavigationCommandInvariantFriendlyName")));
            this.Write("'''\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write(".SortOrder = ");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationCommand.GetMember("SortOrder")));
            this.Write("\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write(".ApplicationPartTypeName = '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationCommand.GetMember("ApplicationPartTypeName")));
            this.Write("'''\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write(".NavigationSection = ");
            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write("_section\r\n");
            this.Write(this.ToStringHelper.ToStringWithCulture(commandName));
            this.Write(".Configuration = '''");
            this.Write(this.ToStringHelper.ToStringWithCulture(navigationCommand.GetMember("Configuration")));
            this.Write("'''\r\n");
        }
        #endregion
    }
}
