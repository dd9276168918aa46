/*
 * Merges two model collections into one list-like view: Primary items come first, then Secondary
 * items, both in enumeration and in positional reads. Count adds the two counts. The view keeps no
 * items of its own; reads, key lookups and Add all go to the two wrapped collections. Key lookups
 * try Primary before Secondary. Many IList and ICollection members throw NotSupportedException,
 * including setting by position, removal, IndexOf and CopyTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DaldaVia.Data.DataModel
{
	/// <summary>
	/// This class allows combining two ModelCollections into one read-only view.
	/// </summary>
	public class CombinedModelCollectionView<TBase, TPrimary, TSecondary> : IList<TBase>, IList
		where TBase : NamedDynamicObject
		where TPrimary : TBase
		where TSecondary : TBase
	{
		public CombinedModelCollectionView(ModelCollection<TPrimary> primary, ModelCollection<TSecondary> secondary)
		{
			this.Primary = primary;
			this.Secondary = secondary;
		}

		public int Count
		{
			get { return this.Primary.Count + this.Secondary.Count; }
		}

		private ModelCollection<TPrimary> Primary { get; set; }
		private ModelCollection<TSecondary> Secondary { get; set; }

		private IList PrimaryList { get { return this.Primary; } }
		private IList SecondaryList { get { return this.Secondary; } }

		public TBase this[string key]
		{
			get
			{
				TBase value;
				// Goes through TryGetValue, so a key present in both collections returns the
				// Primary item.
				if (TryGetValue(key, out value))
				{
					return value;
				}

				throw new KeyNotFoundException(string.Format("The given key '{0}' was not present in the dictionary.", key));
			}
		}

		/// <summary>
		/// Positions run through Primary, then Secondary, as enumeration does (LINQ reads lists by index);
		/// setting by position is unsupported.
		/// </summary>
		TBase IList<TBase>.this[int index]
		{
			get
			{
				// Maps one combined position onto the two lists. With 3 Primary and 2 Secondary
				// items, index 4 fails 4 < 3 and reads SecondaryList[4 - 3], which is Secondary's
				// item 1. The non-generic lists return object, so the value is cast to the element
				// type and then to TBase.
				return index < this.Primary.Count ? (TBase)(TPrimary)this.PrimaryList[index] : (TBase)(TSecondary)this.SecondaryList[index - this.Primary.Count];
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		object IList.this[int index]
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public int IndexOf(TBase item)
		{
			throw new NotSupportedException();
		}

		public void Insert(int index, TBase item)
		{
			throw new NotSupportedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public void Add(TBase item)
		{
			// The Primary check comes first, so an item that fits both types lands in Primary. A
			// null item fails both `is` tests and throws NotSupportedException.
			if (item is TPrimary)
			{
				this.Primary.Add(item as TPrimary);
			}
			else if (item is TSecondary)
			{
				this.Secondary.Add(item as TSecondary);
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		public void Clear()
		{
			throw new NotSupportedException();
		}

		public bool Contains(TBase item)
		{
			// Each collection is only searched with an item of its own type. A null or unrelated
			// item skips both checks and gives false.
			var primaryItem = item as TPrimary;
			if (primaryItem != null)
			{
				if (this.Primary.Contains(primaryItem))
				{
					return true;
				}
			}

			var secondaryItem = item as TSecondary;
			if (secondaryItem != null)
			{
				if (this.Secondary.Contains(secondaryItem))
				{
					return true;
				}
			}

			return false;
		}

		public bool Contains(string item)
		{
			// Matches by name; Secondary is only searched when Primary has no match.
			return this.Primary.Contains(item) || this.Secondary.Contains(item);
		}

		public void CopyTo(TBase[] array, int arrayIndex)
		{
			throw new NotSupportedException();
		}

		public bool IsReadOnly
		{
			get { throw new NotSupportedException(); }
		}

		public bool Remove(TBase item)
		{
			throw new NotSupportedException();
		}

		public IEnumerator<TBase> GetEnumerator()
		{
			return this.Primary.Cast<TBase>().Concat(this.Secondary.Cast<TBase>()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Uses the same Primary-then-Secondary order as the generic enumerator, so both ways
			// of enumerating agree.
			return this.Primary.Cast<TBase>().Concat(this.Secondary).GetEnumerator();
		}

		#region IList implementation

		public int Add(object value)
		{
			throw new NotSupportedException();
		}

		bool IList.Contains(object value)
		{
			// Passes the raw object to each wrapped list's own Contains and stops at the first
			// match.
			return this.PrimaryList.Contains(value) || this.SecondaryList.Contains(value);
		}

		public int IndexOf(object value)
		{
			throw new NotSupportedException();
		}

		public void Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		public void Remove(object value)
		{
			throw new NotSupportedException();
		}
		#endregion

		/// <summary>
		/// Returns the first match by key. Example: if both collections hold "A", the Primary item
		/// is returned and Secondary is never searched.
		/// </summary>
		public bool TryGetValue(string key, out TBase value)
		{
			TPrimary primaryValue;
			if (this.Primary.TryGetValue(key, out primaryValue))
			{
				value = primaryValue;
				return true;
			}

			TSecondary secondaryValue;
			if (this.Secondary.TryGetValue(key, out secondaryValue))
			{
				value = secondaryValue;
				return true;
			}

			// Because TBase is constrained to a class, a missing key can report null alongside
			// false.
			value = null;
			return false;
		}

		#region ICollection implementation

		public void CopyTo(System.Array array, int index)
		{
			throw new NotSupportedException();
		}

		public bool IsSynchronized
		{
			get { throw new NotSupportedException(); }
		}

		public bool IsFixedSize
		{
			get { throw new NotSupportedException(); }
		}

		object ICollection.SyncRoot
		{
			get { throw new NotSupportedException(); }
		}
		#endregion
	}
}
