/*
 * Keeps named model elements in a dictionary keyed by name and exposes them as a list, through a
 * string indexer and through dynamic member lookup. Additions go through the private Add, which
 * rejects unnamed items and same-name items of equal ownership, raises CollectionChanged, aligns a
 * child's ownership and persist behavior with its parent, and takes the item out again if any step
 * throws. Removals end in TryRemoveExactWithNotification, which puts the item back if a handler
 * throws. Positions follow the dictionary's enumeration order; index reads walk that order, while
 * inserting, removing or looking up an index through IList<T> throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using DaldaVia.Common;

namespace DaldaVia.Data.DataModel
{
    [CollectionDataContract]
    public sealed class ModelCollection<T> : DynamicObject, IList<T>, IList, INotifyCollectionChanged
        where T : NamedDynamicObject    
    {
        #region Fields

        /// <summary>
        /// Maps each item's name to the item; counts, positions and enumeration all come from this
        /// dictionary, so a name can be held only once.
        /// </summary>
        private Dictionary<string, T> items = new Dictionary<string, T>();

        #endregion

        public ModelCollection()
        {
            if (!typeof(NamedDynamicObject).IsAssignableFrom(typeof(T)))
            {
                throw new System.InvalidOperationException("The type of the list must be of type NamedDynamicObject.");
            }
        }
        
        #region Events

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion
        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)items).IsSynchronized; }
        }


        object ICollection.SyncRoot
        {
            get { return ((ICollection)items).SyncRoot; }
        }

        /// <summary>
        /// Position reads walk the enumeration with ElementAt, so their cost grows with the index;
        /// setting by position always throws NotSupportedException.
        /// </summary>
        T IList<T>.this[int index]
        {
            get { return items.ElementAt(index).Value; }
            set { throw new NotSupportedException(); }
        }

        object IList.this[int index]
        {
            get { return items.ElementAt(index).Value; }
            set { throw new NotSupportedException(); }
        }

        public T this[string key]
        {
            get { return DictionaryLookup.GetValue(items, key); }
        }

        /// <summary>
        /// The seven method names are checked before item names and map to delegates bound to this
        /// collection, so an item named, for example, "Add" is reachable only through the string
        /// indexer. The Contains and Remove delegates take a name string, not an item.
        /// </summary>
        public override object GetMember(string name)
        {
            if (name == "Add")
            {
                return new Action<T>(t => this.Add(t));
            }

            if (name == "Clear")
            {
                return new Action(() => this.Clear());
            }

            if (name == "Contains")
            {
                return new Func<string, bool>(t => this.Contains(t));
            }

            if (name == "Remove")
            {
                return new Func<string, bool>(t => this.Remove(t));
            }

            if (name == "RemoveAt")
            {
                return new Action<int>(t => this.RemoveAt(t));
            }

            if (name == "IndexOf")
            {
                return new Func<T, int>(t => this.IndexOf(t));
            }

            if (name == "Insert")
            {
                return new Action<T, int>((t, i) => this.Insert(i, t));
            }

            if (Contains(name))
            {
                return this[name];
            }

            return base.GetMember(name);
        }
        
        private static readonly string[] MemberNames = new string[]
        {
            "Add",
            "Clear",
            "Contains",
            "Remove",
            "RemoveAt",
            "IndexOf",
            "Insert"
        };

        /// <summary>
        /// The custom meta object makes member discovery list the fixed method names together with
        /// the current item names.
        /// </summary>
        public override System.Dynamic.DynamicMetaObject GetMetaObject(Expression parameter)
        {
            return new ModelCollectionMetaObject(this, parameter);
        }

        private class ModelCollectionMetaObject : DynamicMetaObject
        {
            public ModelCollectionMetaObject(ModelCollection<T> modelCollection, Expression parameter)
                : base(modelCollection, parameter)
            {
                this.ModelCollection = modelCollection;
            }

            private ModelCollection<T> ModelCollection { get; set; }

            public override IEnumerable<string> GetDynamicMemberNames()
            {
                // Union drops duplicates, so an item named like one of the methods is listed once.
                return MemberNames.Union(ModelCollection.items.Select(i => i.Key)).ToArray();
            }
        }

        #region Public Methods

        #region Add

        public void Add(T item)
        {
            Add(item, true);
        }

        /// <summary>
        /// The input is materialized once so the same list is both added and reported in a single
        /// Add notification, with per-item notifications suppressed. If an item fails part way,
        /// earlier items stay added and no notification is raised.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            var listOfItems = items.ToList();

            foreach (var item in listOfItems)
            {
                Add(item, false);
            }

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, listOfItems));
        }

        int IList.Add(object value)
        {
            if (value is T)
            {
                this.Add((T)value);
                // The index is the item's actual position in enumeration order, which need not be
                // last once entries have been removed.
                return items.Values.ToList().IndexOf((T)value);
            }

            throw new ArgumentException("Value must be of type {T}", "value");
        }

        #endregion

        #region Clear

        /// <summary>
        /// The count is read up front because each removal shrinks the dictionary; always removing
        /// the first element raises one Remove notification per item.
        /// </summary>
        public void Clear()
        {
            for (int i = 0, count = items.Values.Count; i < count; i++)
            {
                Remove(items.Values.ElementAt(0));
            }
        }

        #endregion

        #region Contains

        public bool Contains(T item)
        {
            return items.ContainsValue(item);
        }

        public bool Contains(string item)
        {
            return DictionaryLookup.Contains(items, item);
        }

        bool IList.Contains(object value)
        {
            if (value is T)
            {
                return Contains((T)value);
            }

            throw new ArgumentException("Value must be of type {T}", "value");
        }

        public bool TryGetValue(string key, out T value)
        {
            return DictionaryLookup.TryGetValue(items, key, out value);
        }

        /// <summary>
        /// Will use the default or reverse namespace prefix list to get the value
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool TryGetValueInReverseOrder(string key, out T value)
        {
            return DictionaryLookup.TryGetValueInReverseOrder(items, key, out value);
        }

        #endregion

        #region CopyTo

        public void CopyTo(T[] array, int arrayIndex)
        {
            items.Values.CopyTo(array, arrayIndex);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            items.Values.ToArray().CopyTo(array, index);
        }

        #endregion

        #region Remove

        /// <summary>
        /// An exact key is removed directly; otherwise the name is resolved through the string
        /// overload, which throws KeyNotFoundException instead of returning false when nothing
        /// matches.
        /// </summary>
        public bool Remove(T item)
        {
            return items.ContainsKey(item.Name) ? TryRemoveExactWithNotification(item.Name) : Remove(item.Name);
        }

        /// <summary>
        /// If the part before the first underscore is one of the database prefixes, the name counts
        /// as a full key that must match exactly, and a miss is logged and thrown. Otherwise each
        /// prefix is tried in turn as prefix + "_" + name, and the first key found is removed. For
        /// "Orders", every "&lt;prefix&gt;_Orders" key is tested in prefix order before "Orders"
        /// itself.
        /// </summary>
        public bool Remove(string item)
        {
            var tokens = item.Split(new[] { '_' });

            if (!string.IsNullOrEmpty(tokens[0]) && Prefixes.DatabasePrefixes.Any(s => s == tokens[0]))
            {
                if (items.ContainsKey(item))
                {
                    return TryRemoveExactWithNotification(item);
                }
                
                const string message = "The specified item was not found in the collection";

                Logger.Write(LogLevel.Critical, message);

                throw new KeyNotFoundException(message);
            }

            // test for each of the prefixes

            foreach (var prefix in Prefixes.DatabasePrefixes)
            {
                var test = prefix + "_" + item;
                if (items.ContainsKey(test))
                {
                    return TryRemoveExactWithNotification(test);
                }
            }

            // Reached only when no prefixed key matched; a miss here throws, so this overload
            // returns true or throws.
            var success = TryRemoveExactWithNotification(item);

            if (!success)
            {
                throw new KeyNotFoundException(String.Format("The specified item '{0}' was not found in the collection", item));
            }

            return success;
        }

        void IList.Remove(object value)
        {
            if (!(value is T))
            {
                throw new ArgumentException("Value must be of type {T}", "value");
            }

            Remove((T)value);
        }

        public void RemoveAt(int index)
        {
            throw new InvalidOperationException("Removing elements by index is not allowed in this collection.");
        }

        #endregion

        #region IndexOf

        public int IndexOf(T item)
        {
            throw new InvalidOperationException("Getting the index of an element is not allowed in this collection.");
        }

        /// <summary>
        /// Compares values with Equals in enumeration order; when the loop runs out, index equals
        /// Count and becomes -1. With three items and no match the loop ends at 3, giving -1.
        /// </summary>
        int IList.IndexOf(object value)
        {
            var index = 0;

            for (index = 0; index < items.Count; index++)
            {
                if (items.ElementAt(index).Value.Equals((T)value))
                {
                    break;
                }
            }

            if (index >= items.Count)
            {
                index = -1;                
            }
            
            return index;
        }

        #endregion

        #region Insert

        public void Insert(int index, T item)
        {
            throw new InvalidOperationException("Inserting items at a specified index is not allowed in this collection.");
        }

        void IList.Insert(int index, object value)
        {
            throw new InvalidOperationException("Inserting items at a specified index is not allowed in this collection.");
        }

        #endregion

        public IEnumerator<T> GetEnumerator()
        {
            return items.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.Values.GetEnumerator();
        }

        /// <summary>
        /// Removes the item stored under exactly this name, with no prefix resolution, and returns
        /// false without any notification when the name is absent.
        /// </summary>
        public bool TryRemoveExactWithNotification(string name)
        {
            T itemToRemove = default(T);
            if (items.TryGetValue(name, out itemToRemove))
            {
                // The position is taken before removal, since afterwards the key is gone; it
                // becomes the index in the Remove notification.
                var indexToRemove = items.Keys.ToList().IndexOf(name);

                items.Remove(name);

                try
                {
                    OnCollectionChanged(
                        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, itemToRemove,
                                                             indexToRemove));
                }
                catch
                {
                    // A throwing handler gets the item put back under the same name before the
                    // exception is rethrown, so a failed notification does not leave it removed.
                    items.Add(name, itemToRemove);
                    throw;
                }

                return true;
            }

            return false;
        }

        #endregion

        #region Private Methods

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }
        }

        /// <summary>
        /// fireCollectionChanged is false only for AddRange, which raises one combined notification
        /// itself.
        /// </summary>
        private void Add(T item, bool fireCollectionChanged)
        {
            var dynamicObject = item as NamedDynamicObject;
            if (dynamicObject.Name == null)
            {
                throw new ArgumentException("Name of item must be set.", "item");
            }

            T existingItem = default(T);
            // Only a clash with equal ownership is logged and rejected here; for a same-name item
            // of another ownership, the dictionary insert below throws ArgumentException itself.
            if (items.TryGetValue(dynamicObject.Name, out existingItem)
              && (existingItem as ModelElement).Ownership == (dynamicObject as ModelElement).Ownership)
            {
                string error = string.Format(CultureInfo.InvariantCulture, "Entity, property or relation with name {0} cannot be added as there already exists an entity, property or relation with the same ownership and name.", dynamicObject.Name);
                Logger.Write(LogLevel.Critical, error);
                throw new ArgumentException(error);
            }

            var element = item as ModelElement;
            items.Add(item.Name, item);
            try
            {
                if (fireCollectionChanged)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, items.Keys.ToList().IndexOf(dynamicObject.Name)));
                }

                // Under a parent that is not the Model, a System- or User-owned parent forces its
                // ownership onto a differing child. The entry is then re-keyed under element.Name
                // as read after that change; if that insert throws ArgumentException, the old
                // ownership is restored before rethrowing. Parents with any other ownership leave
                // the child unchanged.
                if (element != null && element.Parent != null && !(element.Parent is Model))
                {
                    if (element != null && element.Parent != null)
                    {
                        if ((element.Parent.Ownership == Ownership.System && element.Ownership != Ownership.System)
                           || (element.Parent.Ownership == Ownership.User && element.Ownership != Ownership.User))
                        {
                            var oldName = element.Name;
                            var oldOwnership = element.Ownership;
                            element.Ownership = element.Parent.Ownership;
                            items.Remove(oldName);
                            try
                            {
                                items.Add(element.Name, element as T);
                            }
                            catch (ArgumentException)
                            {
                                element.Ownership = oldOwnership;
                                throw;
                            }

                            // The parent entity's content map is rebuilt only for single adds, not
                            // during AddRange.
                            if (fireCollectionChanged && element.Parent is ModelEntityBase)
                            {
                                (element.Parent as ModelEntityBase).RebuildContentMap();
                            }
                        }
                    }
                }

                // A property or relation still at Full persistence under a parent that is not Full
                // inherits the parent's persist behavior.
                var property = item as ModelProperty;
                if (property != null && property.Parent != null && property.Parent.PersistBehavior != PersistBehavior.Full && property.PersistBehavior == PersistBehavior.Full)
                {
                    property.PersistBehavior = property.Parent.PersistBehavior;
                }

                var relation = item as Relation;
                if (relation != null && relation.Parent != null && relation.Parent.PersistBehavior != PersistBehavior.Full && relation.PersistBehavior == PersistBehavior.Full)
                {
                    relation.PersistBehavior = relation.Parent.PersistBehavior;
                }
            }
            catch (Exception)
            {
                // Any failure after the insert, including a throwing CollectionChanged handler,
                // removes the item again by name before rethrowing.
                items.Remove(dynamicObject.Name);
                throw;
            }
        }

        #endregion
    }
}
