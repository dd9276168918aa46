using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using DaldaVia.Data.DataModel;
using System;

namespace DaldaVia.Data.Localization
{
    /// <summary>
    /// Represents a dictionary of <see cref="LocalizedValue"/>s that can be accessed dynamically. 
    /// </summary>
    public class LocalizedValueCollection : DynamicObject, IDictionary<string, LocalizedValue>
    {
        /// <summary>
        /// The initializer is replaced by the constructor argument, so the collection wraps the
        /// caller's dictionary rather than a copy and sees later changes made to it.
        /// </summary>
        private IDictionary<string, LocalizedValue> localizedValues = new Dictionary<string, LocalizedValue>();

        /// <summary>
        /// Creates a new <see cref="LocalizedValueCollection"/> from the local values in the dictionary.
        /// </summary>
        internal LocalizedValueCollection(IDictionary<string, LocalizedValue> localizedValues)
        {
            this.localizedValues = localizedValues;
        }

        /// <summary>
        /// Returns the number of items in the dictionary.
        /// </summary>
        public int Count
        {
            get { return localizedValues.Count; }
        }

        /// <summary>
        /// Returns true if the underlying dictionary is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get { return localizedValues.IsReadOnly; }
        }

        /// <summary>
        /// Returns an enumerable collection of all the keys in the dictionary, in an undefined order.
        /// </summary>
        public ICollection<string> Keys
        {
            get { return localizedValues.Keys; }
        }

        /// <summary>
        /// Returns an enumerable collection of all the values in the dictionary, in an undefined order.
        /// </summary>
        public ICollection<LocalizedValue> Values
        {
            get { return localizedValues.Values; }
        }

        /// <summary>
        /// Gets a <see cref="LocalizedValue"/> with the specified key.
        /// </summary>
        public LocalizedValue this[string key]
        {
            // Reads go through GetValueInReverseOrder while ContainsKey and TryGetValue go
            // straight to the dictionary, so the indexer may resolve a key differently from those
            // two.
            get { return DictionaryLookup.GetValueInReverseOrder(localizedValues, key); }
            // The setter writes to the wrapped dictionary even though Add, Remove and Clear throw,
            // so this is the only mutation path.
            set { localizedValues[key] = value; }
        }

        /// <summary>
        /// Invoked on dynamic member invoke.
        /// Enables member invokation on <see cref="LocalizedValueCollection"/> like this: <c>localizedValueCollection.LocalizedTextTrue</c>
        /// </summary>
        public override object GetMember(string name)
        {
            LocalizedValue localizedValue = null;
            // A missing name leaves localizedValue null, which makes the call fall through to the
            // DynamicObject member lookup below.
            DictionaryLookup.TryGetValue(localizedValues, name, out localizedValue);

            return localizedValue ?? base.GetMember(name);
        }

        #region IDictionary<string, LocalizedValue>

        /// <summary>
        /// Actions are not allowed on the <see cref="LocalizedValueCollection"/>.
        /// </summary>
        public void Add(string key, LocalizedValue value)
        {
            // Add, Remove and Clear always throw; callers that treat this as an ordinary
            // IDictionary must expect InvalidOperationException.
            throw new System.InvalidOperationException("Not allowed!");
        }

        /// <summary>
        /// Returns true if a value with the specified key exists in the dictionary.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return localizedValues.ContainsKey(key);
        }

        /// <summary>
        /// Actions are not allowed on the <see cref="LocalizedValueCollection"/>.
        /// </summary>
        public bool Remove(string key)
        {
            throw new System.InvalidOperationException("Not allowed!");
        }
        /// <summary>
        /// Returns true if a value with the specified key exists in the dictionary
        /// and sets the given value if there is one.
        /// </summary>
        public bool TryGetValue(string key, out LocalizedValue value)
        {
            return localizedValues.TryGetValue(key, out value);
        }
        #endregion

        #region ICollection<KeyValuePair<string, LocalizedValue>>

        /// <summary>
        /// Actions are not allowed on the <see cref="LocalizedValueCollection"/>.
        /// </summary>
        public void Add(KeyValuePair<string, LocalizedValue> item)
        {
            throw new System.InvalidOperationException("Not allowed!");
        }

        /// <summary>
        /// Actions are not allowed on the <see cref="LocalizedValueCollection"/>.
        /// </summary>
        public void Clear()
        {
            throw new System.InvalidOperationException("Not allowed!");
        }

        /// <summary>
        /// Returns true if the specified item is found in the collection.
        /// </summary>
        public bool Contains(KeyValuePair<string, LocalizedValue> item)
        {
            return localizedValues.Contains(item);
        }

        /// <summary>
        /// Copies the elements to an array.
        /// </summary>
        public void CopyTo(KeyValuePair<string, LocalizedValue>[] array, int arrayIndex)
        {
            localizedValues.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Actions are not allowed on the <see cref="LocalizedValueCollection"/>.
        /// </summary>
        public bool Remove(KeyValuePair<string, LocalizedValue> item)
        {
            throw new System.InvalidOperationException("Not allowed!");
        }
        #endregion

        #region IEnumerable<KeyValuePair<string, LocalizedValue>>

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="LocalizedValueCollection"/>.
        /// </summary>
        public IEnumerator<KeyValuePair<string, LocalizedValue>> GetEnumerator()
        {
            return localizedValues.GetEnumerator();
        }

        /// <summary>
        /// The non-generic enumerator forwards to the typed one so both iterate the same pairs.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
