/*
 * Maps generic key names to their StringLocalizer and exposes the pairs through enumeration. The
 * indexer works as get-or-add, so reading an unknown key creates an empty entry, while
 * TryGetLocalizer only looks up. The copy constructor and MergeFrom store new StringLocalizer
 * objects built from the source entries.
 */
using System.Collections.Generic;

namespace DaldaVia.Data.Localization.Default
{
    public class GenericKeysCollection : IEnumerable<KeyValuePair<string, StringLocalizer>>
    {
        private Dictionary<string, StringLocalizer> genericKeys;

        public GenericKeysCollection()
        {
            genericKeys = new Dictionary<string, StringLocalizer>();
        }

        public GenericKeysCollection(GenericKeysCollection source)
        {
            genericKeys = new Dictionary<string, StringLocalizer>();
            foreach (var kvp in source)
            {
                genericKeys.Add(kvp.Key, new StringLocalizer(kvp.Value));
            }
        }

        /// <summary>
        /// Returns null for a null key. For an unknown key it adds and returns a new
        /// StringLocalizer, so even a read grows the dictionary. FromJson relies on this to add
        /// keys found in a file.
        /// </summary>
        public StringLocalizer this[string index]
        {
            get
            {
                if (index == null)
                {
                    return null;
                }

                StringLocalizer v = null;
                if (!genericKeys.TryGetValue(index, out v))
                {
                    v = new StringLocalizer("GenericKey");
                    genericKeys.Add(index, v);
                }

                return v;
            }
        }

        /// <summary>
        /// A lookup with no side effects: it returns false and a null localizer for a null or
        /// unknown key, and never adds an entry.
        /// </summary>
        public bool TryGetLocalizer(string index, out StringLocalizer stringLocalizer)
        {
            stringLocalizer = null;
            if (index == null)
            {
                return false;
            }

            return genericKeys.TryGetValue(index, out stringLocalizer);
        }

        /// <summary>
        /// Keys that already exist merge the source's texts into the current localizer. New keys
        /// get a fresh StringLocalizer built from the source entry, so the two collections do not
        /// share that entry.
        /// </summary>
        public void MergeFrom(GenericKeysCollection sourceKeys)
        {
            foreach (var kvp in sourceKeys)
            {
                StringLocalizer v = null;
                if (genericKeys.TryGetValue(kvp.Key, out v))
                {
                    v.MergeFrom(kvp.Value);
                }
                else
                {
                    genericKeys.Add(kvp.Key, new StringLocalizer(kvp.Value));
                }
            }
        }

        /// <summary>
        /// Only the values are visited, in dictionary enumeration order. The collection itself
        /// receives no Visit or PostVisit call.
        /// </summary>
        public void Accept(LocalizerVisitor visitor)
        {
            foreach (var kvp in genericKeys)
            {
                visitor.Visit(kvp.Value);
            }
        }

        public IEnumerator<KeyValuePair<string, StringLocalizer>> GetEnumerator()
        {
            return genericKeys.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
