/*
 * Models one row of the localization tree grid: a key, a row type, child rows in Items, and two
 * string localizers. The user localizer holds overrides of the application localizer's texts. Cell
 * view models are created lazily per culture and cached. Edits go through SetTextForCulture, which
 * writes or removes the user override, marks the row dirty and refreshes every cached cell. Dirty
 * clearing and culture deletion both recurse through Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using DaldaVia.Common;
using DaldaVia.Data.Localization.Default;

namespace DaldaVia.UI.Modules.Administration.LocalizationGrid
{
    public class RowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Cells are cached by culture name. GetViewModelForCulture adds entries and nothing
        /// removes them, so only cultures that have been requested appear here.
        /// </summary>
        private Dictionary<string, CellViewModel> cellViewModels = new Dictionary<string, CellViewModel>();

        private bool dirty;

        private string key;

        public RowViewModel(string key, RowType rowType, StringLocalizer appLocalizer, StringLocalizer userLocalizer)
        {
            this.Items = new ObservableCollection<RowViewModel>();

            this.RowType = rowType;
            this.Key = key;
            this.AppLocalizer = appLocalizer;
            this.UserLocalizer = userLocalizer;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event KeyChangedEventHandler KeyChanged;

        public delegate void KeyChangedEventHandler(RowViewModel source, string oldValue, string newValue);

        public string Key
        {
            get
            {
                return this.key;
            }
            set
            {
                // Only real changes count. Because the field starts null, the constructor's
                // assignment of a non-null key already marks a new row dirty.
                if (this.key != value)
                {
                    var oldValue = this.key;
                    this.key = value;
                    this.Dirty = true;
                    this.OnPropertyChanged(nameof(Key));

                    if (KeyChanged != null)
                    {
                        this.KeyChanged.Invoke(this, oldValue, value);
                    }
                }
            }
        }

        public string SearchSummary
        {
            get
            {
                // Builds the key followed by the text of each cached cell, one per line, treating
                // null text as empty. The capacity is an estimate from the summed lengths.
                // Cultures never requested through GetViewModelForCulture are left out.
                var result = new StringBuilder(this.Key.Length + this.cellViewModels.Sum(x => (x.Value.Text ?? String.Empty).Length) + this.cellViewModels.Count + 1);

                result.AppendLine(this.Key);

                foreach (var kv in this.cellViewModels)
                {
                    result.AppendLine(kv.Value.Text ?? String.Empty);
                }

                return result.ToString();
            }
        }

        public bool KeyIsReadOnly
        {
            get
            {
                return true;
            }
        }

        public ObservableCollection<RowViewModel> Items { get; private set; }

        public RowType RowType { get; private set; }

        public StringLocalizer AppLocalizer { get; private set; }
        public StringLocalizer UserLocalizer { get; private set; }

        public bool IsCollectionMarker { get { return this.RowType == RowType.CollectionMarker; } }

        /// <summary>
        /// True when an application localizer exists but reports no cultures, so this row's texts
        /// can come only from the user localizer.
        /// </summary>
        public bool IsPurelyUserDefined { get { return AppLocalizer != null && this.AppLocalizer.Cultures.IsEmpty(); } }

        public bool Dirty
        {
            get
            {
                return this.dirty;
            }

            private set
            {
                if (this.dirty != value)
                {
                    this.dirty = value;
                    this.OnPropertyChanged(nameof(Dirty));
                }
            }
        }

        public void MarkAsDirty()
        {
            this.Dirty = true;
        }

        public void DeleteCultures()
        {
            if (this.UserLocalizer != null)
            {
                // Loops over a snapshot so RemoveCulture can change the culture collection during
                // the loop. Only cells that are already cached are told to refresh, and then each
                // child row does the same.
                foreach (var culture in this.UserLocalizer.Cultures.ToArray())
                {
                    this.UserLocalizer.RemoveCulture(culture);

                    CellViewModel cell = null;

                    if (this.cellViewModels.TryGetValue(culture, out cell))
                    {
                        cell.NotifyFieldsUpdated();
                    }
                }
            }

            foreach (var item in this.Items)
            {
                item.DeleteCultures();
            }
        }

        /// <summary>
        /// Searches direct children only, comparing both localizers with ==. Returns the first
        /// match, or null if there is none.
        /// </summary>
        public RowViewModel FindItem(StringLocalizer app, StringLocalizer user)
        {
            foreach (var item in this.Items)
            {
                if (item.AppLocalizer == app && item.UserLocalizer == user)
                {
                    return item;
                }
            }

            return null;
        }

        public RowViewModel FindItem(string key)
        {
            foreach (var item in this.Items)
            {
                if (item.Key == key)
                {
                    return item;
                }
            }

            return null;
        }

        public string GetTextForCulture(string culture)
        {
            string result = null;

            // A user override wins when its culture is present and its text is not null. Otherwise
            // the application text for the culture is returned, or null if neither localizer has
            // that culture.
            if (this.UserLocalizer.ContainsCulture(culture))
            {
                result = this.UserLocalizer[culture];

                if (result != null)
                {
                    return result;
                }
            }

            if (this.AppLocalizer.ContainsCulture(culture))
            {
                result = this.AppLocalizer[culture];

                return result;
            }

            return result;
        }

        public void SetTextForCulture(string culture, string text)
        {
            string original = null;

            LocalizedString ls;

            if (this.AppLocalizer.TryGetLocalization(culture, out ls))
            {
                original = ls.Text;
            }

            // An override is stored only when it is non-empty and differs from the application
            // text; otherwise the user entry is removed. For example, with application text
            // "Save", entering "Save" or an empty string removes the override, while "Store"
            // becomes the override.
            if (!string.IsNullOrEmpty(text) && original != text)
            {
                this.UserLocalizer[culture] = text;
            }
            else
            {
                this.UserLocalizer.RemoveCulture(culture);
            }

            // Creates the cell for this culture if needed, so the edited culture is included when
            // every cached cell is refreshed below.
            this.GetViewModelForCulture(culture).NotifyFieldsUpdated();

            this.Dirty = true;

            foreach (var kvp in this.cellViewModels)
            {
                kvp.Value.NotifyFieldsUpdated();
            }
        }

        public CellViewModel GetViewModelForCulture(string culture)
        {
            CellViewModel result = null;

            if (!this.cellViewModels.TryGetValue(culture, out result))
            {
                result = new CellViewModel(this, culture);

                this.cellViewModels.Add(culture, result);
            }

            return result;
        }

        public bool IsUserDefined(string culture)
        {
            return this.UserLocalizer.ContainsCulture(culture);
        }

        public void ClearDirty()
        {
            // Writes the field directly, so no Dirty change notification is raised, and then
            // clears every descendant.
            this.dirty = false;

            foreach (var item in this.Items)
            {
                item.ClearDirty();
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
