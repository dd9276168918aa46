/*
 * Accumulates generated report text in a lazily created StringBuilder and turns values into text.
 * Derived templates append with Write and format values through ToStringHelper; assigning
 * GenerationEnvironment redirects later writes to another builder.
 */
using System;
using System.Globalization;
using System.Text;

namespace DaldaVia.Windows.Controls.Reporting
{
    /// <summary>
    /// Base class of the preprocessed report template: collects the written text and formats values
    /// culture-invariantly (report definitions need "1.5", not "1,5").
    /// </summary>
    public abstract class ReportTemplateBase
    {
        private StringBuilder generationEnvironment;

        private readonly ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

        protected StringBuilder GenerationEnvironment
        {
            // Created on first read, so Write needs no setup; assigning null makes the next read
            // start a fresh empty builder.
            get { return this.generationEnvironment ?? (this.generationEnvironment = new StringBuilder()); }
            set { this.generationEnvironment = value; }
        }

        public ToStringInstanceHelper ToStringHelper
        {
            get { return this.toStringHelper; }
        }

        public void Write(string textToAppend)
        {
            this.GenerationEnvironment.Append(textToAppend);
        }

        public class ToStringInstanceHelper
        {
            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException("objectToConvert");
                }
                var formattable = objectToConvert as IFormattable;
                // Only IFormattable values get the invariant culture, e.g. 1234.5 becomes
                // "1234.5"; other objects use their own ToString.
                return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : objectToConvert.ToString();
            }
        }
    }
}
