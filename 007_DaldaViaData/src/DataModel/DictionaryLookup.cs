/*
 * Looks up string-keyed dictionary entries through the strategy delegates on Prefixes, in normal
 * or reverse lookup order. The public wrappers only pick a strategy and pass it on, together with
 * the dictionary's own TryGetValue. GetValue and Contains fall back to the exact key when the
 * strategy finds nothing, but TryGetValue does not.
 */
using System;
using System.Collections.Generic;

namespace DaldaVia.Data.DataModel
{
    internal class DictionaryLookup
    {
        /// <summary>
        /// Strategy signature: it receives the key and the dictionary's TryGetValue, tries the
        /// lookup, and reports a hit through result.
        /// </summary>
        internal delegate bool PerformTryGet<T>(string key, Prefixes.TryGetDelegate<T> lookup, out T result);

        internal static bool TryGetValue<T>(IDictionary<string, T> items, string key, out T value) where T : class
        {
            return TryGetValue(items, key, Prefixes.PerformTryGet, out value);
        }

        internal static bool TryGetValueInReverseOrder<T>(IDictionary<string, T> items, string key, out T value) where T : class
        {
            return TryGetValue(items, key, Prefixes.PerformTryGetInReverseLookupOrder, out value);
        }

        internal static T GetValue<T>(IDictionary<string, T> items, string key)
        {
            return GetValue(items, Prefixes.PerformTryGet, key);
        }

        internal static T GetValueInReverseOrder<T>(IDictionary<string, T> items, string key)
        {
            return GetValue(items, Prefixes.PerformTryGetInReverseLookupOrder, key);
        }

        internal static bool Contains<T>(IDictionary<string, T> items, string key)
        {
            if (Prefixes.PerformCheck(key, items.ContainsKey))
            {
                return true;
            }

            return items.ContainsKey(key);
        }

        /// <summary>
        /// A strategy miss returns false with value set to null, which the class constraint allows.
        /// </summary>
        private static bool TryGetValue<T>(IDictionary<string, T> items, string key, PerformTryGet<T> lookup, out T value)
            where T : class
        {
            T innerValue;
            if (lookup(key, items.TryGetValue, out innerValue))
            {
                value = innerValue;
                return true;
            }

            value = null;
            return false;
        }

        private static T GetValue<T>(IDictionary<string, T> items, PerformTryGet<T> lookup, string key)
        {
            T innerValue;
            if (lookup(key, items.TryGetValue, out innerValue))
            {
                return innerValue;
            }
            
            // Reached only on a strategy miss. Indexing by the raw key either returns that entry
            // or throws, and a KeyNotFoundException is rethrown with a message that names the key.
            try
            {
                return items[key];
            }
            catch (KeyNotFoundException e)
            {
                throw new KeyNotFoundException(string.Format("The given key '{0}' was not present in the dictionary.", key), e.InnerException);
            }
            catch (Exception e)
            {
                throw e;
            }

        }
    }
}
