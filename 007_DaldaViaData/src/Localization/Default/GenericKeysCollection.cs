/*
 * Maps free-standing text keys to StringLocalizer instances that belong to no model element. The
 * indexer creates a localizer on first use, which is how FromJson adds keys it has not seen, while
 * TryGetLocalizer only looks up. MergeFrom and the copy constructor store new StringLocalizer
 * instances built from the source, and Accept hands every localizer to a visitor, e.g. for
 * collecting cultures.
 */
using System.Collections;
using System.Collections.Generic;


namespace DaldaVia.Data.Localization.Default
{
    /// <summary>
    /// Represents a collection of <see cref="StringLocalizer"/> instances for by name.
    /// </summary>
    public class GenericKeysCollection : IEnumerable<KeyValuePair<string,StringLocalizer>>
    {
        /// <summary>
        /// Contains the localizers by key.
        /// </summary>
        private Dictionary<string, StringLocalizer> genericKeys;

        /// <summary>
        /// Constructs a new <see cref"GenericKeysCollection"/> instance.
        /// </summary>
        public GenericKeysCollection()
        {
            genericKeys = new Dictionary<string, StringLocalizer>();
        }

        /// <summary>
        /// Constructs a new <see cref="GenericKeysCollection"/> based on the specified <paramref name="source"/>.
        /// </summary>
        /// <param name="source">The orginal <see cref="GenericKeysCollection"/> instance/</param>
        public GenericKeysCollection(GenericKeysCollection source)
        {
            // Each entry gets a new StringLocalizer built from the source entry, so the two
            // collections never hold the same StringLocalizer instance.
            genericKeys = new Dictionary<string, StringLocalizer>();

            foreach (KeyValuePair<string, StringLocalizer> sl in source)
                genericKeys.Add(sl.Key, new StringLocalizer(sl.Value));
        }

        /// <summary>
        /// Gets the <see cref="StringLocalizer"/> associated with the specified <paramref name="index"/>.
        /// A new <see cref="StringLocalizer"/> is created if it doesn't exist.
        /// </summary>
        /// <param name="index">The <see cref="string"/> containg the unique name of the localizer.</param>
        /// <returns>The <see cref="StringLocalizer"/> associated with the specified <paramref name="index"/> or a new <see cref="StringLocalizer"/> if no instance was found.</returns>
        public StringLocalizer this[string index]
        {
            get
            {
                // Dictionary lookups throw on a null key, so a null index returns null instead.
                if (index == null)
                    return null;

                StringLocalizer stringLocalizer = null;

                if (!genericKeys.TryGetValue(index, out stringLocalizer))
                {
                    // Every localizer created here is named GenericKey; the dictionary key, not
                    // that name, identifies the entry. Reading an absent key therefore also adds
                    // it, e.g. reading this["Save"] on an empty collection leaves one entry
                    // behind.
                    stringLocalizer = new StringLocalizer("GenericKey");
                    genericKeys.Add(index, stringLocalizer);
                }

                return stringLocalizer;
            }
        }


        #region Methods

        /// <summary>
        /// Tries to get the localizer associated with the specified name.
        /// </summary>
        /// <param name="index">The <see cref="string"/> indicating the unique <see cref="StringLocalizer"/> name.</param>
        /// <param name="stringLocalizer">The <see cref="StringLocalizer"/> found.</param>
        /// <returns>True if the <see cref="StringLocalizer"/> was found.</returns>
        public bool TryGetLocalizer(string index, out StringLocalizer stringLocalizer)
        {
            stringLocalizer = null;

            // Same null guard as the indexer; unlike the indexer, a miss adds nothing and leaves
            // stringLocalizer null.
            if (index == null)
                return false;

            return genericKeys.TryGetValue(index, out stringLocalizer);
        }


        /// <summary>
        /// Merges all localizers from the specified <paramref name="sourceKeys"/> into this <see cref="GenericKeysCollection"/> instance.
        /// </summary>
        /// <param name="sourceKeys">The <see cref="GenericKeysCollection"/> to merge.</param>
        public void MergeFrom(GenericKeysCollection sourceKeys)
        {
            foreach (KeyValuePair<string, StringLocalizer> sl in sourceKeys)
            {
                StringLocalizer stringLocalizer = null;

                // An existing key merges the source texts into the current localizer and a new key
                // gets a copy; keys present only here stay as they are.
                if (genericKeys.TryGetValue(sl.Key, out stringLocalizer))
                    stringLocalizer.MergeFrom(sl.Value);
                else
                    genericKeys.Add(sl.Key, new StringLocalizer(sl.Value));
            }
        }

        /// <summary>
        /// Accepts the specified <paramref name="visitor"/> and passes it down to contained localizers.
        /// </summary>
        /// <param name="visitor"></param>
        public void Accept(LocalizerVisitor visitor)
        {
            // Only the contained StringLocalizers are visited; the collection itself gets no Visit
            // or PostVisit call.
            foreach (KeyValuePair<string, StringLocalizer> sl in genericKeys)
                visitor.Visit(sl.Value);
        }

        #endregion


        #region IEnumerable

        /// <summary>
        /// Gets an enumerator that can be used to iterate through contained <see cref="StringLocalizer"/> instances.
        /// </summary>
        /// <returns>An enumerator for the contained <see cref="StringLocalizer"/> instances.</returns>
        public IEnumerator<KeyValuePair<string, StringLocalizer>> GetEnumerator()
        {
            // Enumerates the dictionary directly, so the order is unspecified and changing the
            // collection during enumeration throws; ToJson sorts the keys to get a fixed order.
            return genericKeys.GetEnumerator();
        }

        /// <summary>
        /// Gets an enumerator that can be used to iterate through contained <see cref="StringLocalizer"/> instances.
        /// </summary>
        /// <returns>An enumerator for the contained <see cref="StringLocalizer"/> instances.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
