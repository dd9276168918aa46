namespace DaldaVia.Data.Localization.Default
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The texts of one localizable string (e.g. the friendly name of an element), one per culture. Setting a
    /// text marks it dirty; removed cultures are remembered in <see cref="DeletedCultures"/> until the dirty
    /// flags are cleared, so that their removal can be saved.
    /// </summary>
    public class StringLocalizer : IEnumerable<LocalizedString>
    {
        private readonly Dictionary<string, LocalizedString> localizations = new Dictionary<string, LocalizedString>();
        private readonly HashSet<string> deletedCultures = new HashSet<string>();

        public StringLocalizer(string technicalName)
        {
            this.TechnicalName = technicalName;
        }

        public StringLocalizer(StringLocalizer source)
        {
            this.TechnicalName = source.TechnicalName;
            foreach (var localization in source.localizations.Values)
            {
                this.localizations.Add(localization.Culture, new LocalizedString(localization));
            }

            this.deletedCultures.UnionWith(source.deletedCultures);
        }

        /// <summary>
        /// Gets the name of the localized member, e.g. "FriendlyName" or "ErrorMessage".
        /// </summary>
        public string TechnicalName { get; private set; }

        public IEnumerable<string> Cultures
        {
            get { return this.localizations.Keys; }
        }

        public IEnumerable<string> DeletedCultures
        {
            get { return this.deletedCultures; }
        }

        /// <summary>
        /// Gets the text of a culture (null if there is none) or sets it, marking it dirty when it changes.
        /// </summary>
        public string this[string culture]
        {
            get
            {
                LocalizedString localization;
                return this.localizations.TryGetValue(culture, out localization) ? localization.Text : null;
            }

            set
            {
                LocalizedString localization;
                if (this.localizations.TryGetValue(culture, out localization))
                {
                    localization.Text = value;
                }
                else
                {
                    this.localizations.Add(culture, new LocalizedString(culture, value, true));
                }

                this.deletedCultures.Remove(culture);
            }
        }

        public bool ContainsCulture(string culture)
        {
            return this.localizations.ContainsKey(culture);
        }

        public bool TryGetLocalization(string culture, out LocalizedString localization)
        {
            return this.localizations.TryGetValue(culture, out localization);
        }

        public void RemoveCulture(string culture)
        {
            if (this.localizations.Remove(culture))
            {
                this.deletedCultures.Add(culture);
            }
        }

        public void RemoveAllCultures()
        {
            foreach (var culture in this.localizations.Keys.ToList())
            {
                this.RemoveCulture(culture);
            }
        }

        /// <summary>
        /// Takes over the texts of the source; cultures the source has removed are removed here too. A culture
        /// changed (dirty) or removed here keeps its own state, so saving merges the stored texts under the edits.
        /// </summary>
        public void MergeFrom(StringLocalizer source)
        {
            foreach (var localization in source.localizations.Values.Where(l => !this.IsChanged(l.Culture)))
            {
                this[localization.Culture] = localization.Text;
            }

            foreach (var culture in source.deletedCultures.Where(c => !this.IsChanged(c)))
            {
                this.RemoveCulture(culture);
            }
        }

        private bool IsChanged(string culture)
        {
            LocalizedString localization;
            return this.deletedCultures.Contains(culture) || (this.localizations.TryGetValue(culture, out localization) && localization.Dirty);
        }

        public void ClearDirtyFlag()
        {
            foreach (var localization in this.localizations.Values)
            {
                localization.ClearDirtyFlag();
            }

            this.deletedCultures.Clear();
        }

        public IEnumerator<LocalizedString> GetEnumerator()
        {
            return this.localizations.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
