namespace DaldaVia.Data.DataModel
{
    using System.Globalization;

    /// <summary>
    /// One validation finding of a model element: the element type, the property concerned and the message.
    /// </summary>
    public class PropertyValidationMessage
    {
        public string TypeName { get; set; }

        public string PropertyName { get; set; }

        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}: {2}", this.TypeName, this.PropertyName, this.ErrorMessage);
        }
    }
}
