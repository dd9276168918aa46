/*
 * Keeps an ObservableCollection sortable in place: each Sort overload orders the current items
 * with LINQ OrderBy, and InternalSort then moves every item into its sorted slot through Move, so
 * bindings receive move notifications and not a new collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.UI.Common.Collections
{
	public class SortableObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
	{
		#region Constructors and Destructors

		public SortableObservableCollection()
		{
			 
		}

		public SortableObservableCollection(IEnumerable<T> items)
			: base(items)
		{
			
		}

		#endregion

		#region Public Methods

		public void Sort<TKey>(Func<T, TKey> keySelector)
		{
			InternalSort(this.Items.OrderBy(keySelector));
		}

		public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
		{
			InternalSort(this.Items.OrderBy(keySelector, comparer));
		}

		#endregion

		#region Methods

		private void InternalSort(IEnumerable<T> sortedItems)
		{
			// Materialised before Move changes Items, and gives the target positions.
			var sortedItemsList = sortedItems.ToList();

			for (int i = 0; i < sortedItemsList.Count; i++)
			{
				int oldIndex = i;
				// Positions before i already hold their sorted items, so the search starts at i;
				// for [3,1,2] it finds 1 at index 1 and moves it to 0, giving [1,3,2], then finds
				// 2 at index 2 and moves it to 1.
				while (!EqualityComparer<T>.Default.Equals(this.Items[oldIndex], sortedItemsList[i]))
				{
					oldIndex++;
				}
				Move(oldIndex, i);
			}
		}

		#endregion
	}
}
