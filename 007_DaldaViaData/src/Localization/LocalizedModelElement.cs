using System.Globalization;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.Localization
{
    /// <summary>
    /// A model element together with its friendly name in the current UI culture, e.g. for lists a user picks from.
    /// </summary>
    public class LocalizedModelElement<T> where T : ModelElement
    {
        public LocalizedModelElement(T element, NameLocalizer localizer)
        {
            this.Element = element;
            this.FriendlyName = localizer.GetLocalizedFriendlyName(element, CultureInfo.CurrentUICulture);
        }

        public T Element { get; private set; }

        public string FriendlyName { get; private set; }
    }
}
