using System;
using System.Runtime.Serialization;

namespace DaldaVia.Data.Export.Excel
{
    /// <summary>
    /// Represents errors that occurs during execution of <see cref="ClosedXML.Excel"/>.
    /// </summary>
    [Serializable]
    public class ExcelExporterException : Exception
    {
        /// <summary>
        /// Creates a new <see cref="ExcelExporterException"/> exception object.
        /// </summary>
        public ExcelExporterException()
        { }

        /// <summary>
        /// Creates a new <see cref="ExcelExporterException"/> exception object.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ExcelExporterException(string message) : base(message)
        { }

        /// <summary>
        /// Creates a new <see cref="ExcelExporterException"/> exception object.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">The exception thatis the cause of the <see cref="ExcelExporterException"/>.</param>
        public ExcelExporterException(string message, Exception inner) : base(message, inner)
        { }

        /// <summary>
        /// Creates a new <see cref="ExcelExporterException"/> exception object.
        /// </summary>
        /// <remarks>
        /// This contructor does nothing more than calling the based contructor.
        /// </remarks>
        /// <param name="info">Provides information about the remote stack trace.</param>
        /// <param name="context">Supplies the serialization streams.</param>
        protected ExcelExporterException(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
    }
}
