using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace DaldaVia.Windows.Controls
{
    /// <summary>
    /// A localized string by its key ("Source:Key"): read from the string resources the parts put into the
    /// application's resources (their resource holders); the key itself where none holds it.
    /// </summary>
    public class TranslationBinding : MarkupExtension
    {
        public TranslationBinding(string path)
        {
            this.Path = path;
        }

        public string Path { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var key = this.Path.Substring(this.Path.IndexOf(':') + 1);
            var strings = Application.Current == null ? Enumerable.Empty<object>() : Application.Current.Resources.Values.Cast<object>();
            foreach (var holder in strings.Where(s => s != null && !(s is IEnumerable)))
            {
                var property = holder.GetType().GetProperty(key);
                if (property != null && property.PropertyType == typeof(string))
                {
                    return property.GetValue(null, null) ?? key;
                }
            }

            return key;
        }
    }
}
