/*
 * Stores element localizers of one kind, keyed by name. Reads come in two forms: the indexer
 * creates a missing entry on demand, while TryGetLocalizer and ContainsLocalizer never add
 * anything. The copy constructor clones each entry, and MergeFrom merges entries by name.
 */
using System;
using System.Collections.Generic;

namespace DaldaVia.Data.Localization.Default
{
    public class LocalizerCollection<T> : System.Collections.Generic.IEnumerable<T> where T : ModelElementLocalizer
    {
        private Dictionary<string, T> items = new Dictionary<string, T>();

        public LocalizerCollection()
        {
        }

        /// <summary>
        /// Each entry is cloned, so changes to the copy do not reach the source collection's
        /// localizers.
        /// </summary>
        public LocalizerCollection(LocalizerCollection<T> source)
        {
            foreach (var keyvalue in source.items)
            {
                items.Add(keyvalue.Key, (T)keyvalue.Value.Clone());
            }
        }

        public T this[string name]
        {
            get
            {
                // A null name yields null instead of a new entry.
                if (name == null)
                {
                    return null;
                }

                T result = null;
                if (!this.items.TryGetValue(name, out result))
                {
                    // Creating the entry requires T to have a public constructor taking the name
                    // string; Activator throws if there is none.
                    result = (T)Activator.CreateInstance(typeof(T), name);
                    this.items.Add(name, result);
                }

                return result;
            }
        }

        public bool TryGetLocalizer(string name, out T localizer)
        {
            localizer = null;
            if (name == null)
            {
                return false;
            }

            return this.items.TryGetValue(name, out localizer);
        }

        /// <summary>
        /// The entry stays in the collection but has its localizations emptied. The return value
        /// tells whether an entry existed.
        /// </summary>
        public bool RemoveLocalizationsFor(string name)
        {
            T localizer = null;
            if (this.items.TryGetValue(name, out localizer))
            {
                localizer.RemoveLocalizations();
                return true;
            }
            return false;
        }

        public bool ContainsLocalizer(string name)
        {
            if (name == null)
            {
                return false;
            }

            return this.items.ContainsKey(name);
        }

        /// <summary>
        /// Entries are matched by Name. A name missing here gets a new entry through the indexer,
        /// and the source entry is merged into it. The source instance itself is never added.
        /// </summary>
        public void MergeFrom(LocalizerCollection<T> source)
        {
            foreach (var sourceLocalizer in source.items.Values)
            {
                T targetLocalizer = null;
                if (this.items.TryGetValue(sourceLocalizer.Name, out targetLocalizer))
                {
                    targetLocalizer.MergeFrom(sourceLocalizer);
                }
                else 
                {
                    this[sourceLocalizer.Name].MergeFrom(sourceLocalizer);
                }
            }
        }

        public void Accept(LocalizerVisitor visitor)
        {
            foreach(var localizer in this.items)
            {
                localizer.Value.Accept(visitor);
            }
        }

        /// <summary>
        /// Enumerates the localizers in the dictionary's order, not in any order tied to the model.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return this.items.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
