/*
 * Caches deserialized entity objects per entity and object UUID in nested concurrent dictionaries,
 * so rows that repeat an object resolve to one instance.
 */
using System;
using System.Collections.Concurrent;

using DaldaVia.Data.DataModel;
using DaldaVia.Data.QueryLanguage;
using DaldaVia.Data.Security;
using DaldaVia.Common;
using DaldaVia.Data.Database.Install;
using System.Xaml;

namespace DaldaVia.Data.Database
{
	/// <summary>
	/// The row cache for the select operation.
	/// </summary>
	public class SelectCache
	{
		/// <summary>
		/// All caches grouped by the entity.
		/// </summary>
		private ConcurrentDictionary<ModelEntityBase, ConcurrentDictionary<Guid, EntityObject>> Caches
		{
			get;
			set;
		}

		internal SelectCache()
		{
			Caches = 
				new ConcurrentDictionary<ModelEntityBase, ConcurrentDictionary<Guid, EntityObject>>();
		}

		/// <summary>
		/// Creates a new, empty cache.
		/// </summary>
		/// <returns>cache.</returns>
		public static SelectCache CreateInstance()
		{
			return new SelectCache();
		}

		/// <summary>
		/// Returns the cached entity object of a specific entity.
		/// </summary>
		/// <returns>true if the cache element is available.</returns>
		public bool TryGetValue(ModelEntityBase entity, Guid guid, out EntityObject entityObject)
		{
			ConcurrentDictionary<Guid, EntityObject> cache = null;

			// Returns false when the entity has no inner dictionary yet, without creating one.
			if (Caches.TryGetValue(entity, out cache))
			{
				return cache.TryGetValue(guid, out entityObject);
			}

			entityObject = null;
			return false;
		}

		/// <summary>
		/// Returns or adds the cached entity object of a specific entity.
		/// </summary>
		/// <returns>cache element.</returns>
		public EntityObject GetOrAdd(ModelEntityBase entity, Guid guid, Func<Guid, EntityObject> factory)
		{
			// The inner dictionary is created on first use of an entity. factory(guid) runs on
			// every call before the lookup, and when the UUID is already present the stored object
			// is returned and the new one dropped.
			return Caches.GetOrAdd(entity, _ =>
				new ConcurrentDictionary<Guid, EntityObject>()
				).GetOrAdd(guid, factory(guid));
		}
	}
}
