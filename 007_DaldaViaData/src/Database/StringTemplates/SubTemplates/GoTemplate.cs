namespace DaldaVia.Data.Database.StringTemplates.SubTemplates
{
    using Antlr3.ST;
    using DaldaVia.Data.DataModel;
    using System.Text;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "11.0.0.0")]
    public class GoTemplate : SqlTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public override string TransformText()
        {
            return this.GenerationEnvironment.ToString();
        }

        public GoTemplate(SqlDialect dialect):base(dialect)
        {
        }
        public GoTemplate(StringBuilder generationEnvironment, SqlDialect dialect):base(generationEnvironment,dialect)
        {
        }


        public void GO()
        {
            
            this.Write("  go  ");
        }
    }
}
