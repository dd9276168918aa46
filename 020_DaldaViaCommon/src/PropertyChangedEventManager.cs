/*
 * Keeps, for each source, a list of weakly held listeners with their property names, and hooks the
 * source's PropertyChanged once, when its first listener is added. The ConditionalWeakTable lets a
 * source and its list be collected together. Dead listeners are pruned on removal and on every
 * delivery. Delivery takes a snapshot of the matching listeners under the lock and calls them
 * outside it, so a listener may add or remove listeners while it is being called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace DaldaVia.Common
{
    /// <summary>
    /// Hands PropertyChanged events of a source to listeners it holds only weakly, so a listener can
    /// be collected while the source lives. An empty property name listens to every property.
    /// </summary>
    public static class PropertyChangedEventManager
    {
        private static readonly ConditionalWeakTable<INotifyPropertyChanged, List<Tuple<WeakReference, string>>> sources =
            new ConditionalWeakTable<INotifyPropertyChanged, List<Tuple<WeakReference, string>>>();

        public static void AddListener(INotifyPropertyChanged source, IWeakEventListener listener, string propertyName)
        {
            lock (sources)
            {
                List<Tuple<WeakReference, string>> entries;
                if (!sources.TryGetValue(source, out entries))
                {
                    entries = new List<Tuple<WeakReference, string>>();
                    sources.Add(source, entries);
                    // The handler captures this list rather than the table, so listeners added
                    // later to the same list are reached without subscribing again.
                    source.PropertyChanged += (sender, e) => Deliver(entries, sender, e);
                }

                entries.Add(Tuple.Create(new WeakReference(listener), propertyName ?? string.Empty));
            }
        }

        public static void RemoveListener(INotifyPropertyChanged source, IWeakEventListener listener, string propertyName)
        {
            lock (sources)
            {
                List<Tuple<WeakReference, string>> entries;
                if (sources.TryGetValue(source, out entries))
                {
                    // Null and empty names are treated alike, so a listener added with null can be
                    // removed with either one.
                    entries.RemoveAll(x => !x.Item1.IsAlive || (x.Item1.Target == listener && x.Item2 == (propertyName ?? string.Empty)));
                }
            }
        }

        private static void Deliver(List<Tuple<WeakReference, string>> entries, object sender, PropertyChangedEventArgs e)
        {
            IWeakEventListener[] listeners;
            lock (sources)
            {
                entries.RemoveAll(x => !x.Item1.IsAlive);
                listeners = entries
                    .Where(x => x.Item2.Length == 0 || string.IsNullOrEmpty(e.PropertyName) || x.Item2 == e.PropertyName)
                    .Select(x => x.Item1.Target as IWeakEventListener)
                    .Where(x => x != null)
                    .ToArray();
            }

            foreach (var listener in listeners)
            {
                listener.ReceiveWeakEvent(typeof(PropertyChangedEventManager), sender, e);
            }
        }
    }
}
