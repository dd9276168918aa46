namespace DaldaVia.Common.T4
{
    using System;
    using System.Globalization;
    using System.Text;

    public class ToStringHelper
    {
        /// <summary>
        /// Formats values with the invariant culture; null writes nothing.
        /// </summary>
        public string ToStringWithCulture(object o)
        {
            var formattable = o as IFormattable;
            if (formattable != null)
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            return o != null ? o.ToString() : String.Empty;
        }
    }

    /// <summary>
    /// Base of the preprocessed text templates: they append their output to GenerationEnvironment,
    /// which templates can share to write into one text.
    /// </summary>
    public abstract class FastTransformBase
    {
        /// <summary>
        /// Create the template output
        /// </summary>
        public abstract string TransformText();

        public FastTransformBase()
            : this(new StringBuilder())
        {
        }

        public FastTransformBase(StringBuilder generationEnvironment)
        {
            this.GenerationEnvironment = generationEnvironment;
            this.ToStringHelper = new ToStringHelper();
        }

        public StringBuilder GenerationEnvironment { get; set; }

        public ToStringHelper ToStringHelper { get; set; }

        public void Write(string str)
        {
            this.GenerationEnvironment.Append(str);
        }

        public void WriteLine()
        {
            this.GenerationEnvironment.AppendLine();
        }

        public void WriteLine(string textToAppend)
        {
            this.GenerationEnvironment.AppendLine(textToAppend);
        }
    }
}
