namespace DaldaVia.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines a comparer for <see cref="EntityObject"/> type
    /// </summary>
    public sealed class EntityObjectComparer : IEqualityComparer<EntityObject>
    {
        /// <summary>
        /// Indicates whether the specified <see cref="EntityObject"/> objects are equal.
        /// </summary>
        /// <param name="x">The first object to compare.</param>
        /// <param name="y">The second object to compare.</param>
        /// <returns>A <see cref="bool"/> value that indicates whether the given objects are equal.</returns>
        public bool Equals(EntityObject x, EntityObject y)
        {
            // Records are equal by ObjectUuid alone, so two copies of the same record with
            // different values are equal. Two nulls are equal; null and non-null are not.
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.ObjectUuid.Equals(y.ObjectUuid);
        }

        /// <summary>
        /// Check whether the hashcodes of given <see cref="EntityObject"/> instances are equal.
        /// </summary>
        /// <param name="obj">The object to provide hashcode.</param>
        /// <returns>A <see cref="int"/> value with the hashcode of the given obj</returns>
        public int GetHashCode(EntityObject obj)
        {
            // Hashes the same ObjectUuid that Equals compares, so equal records share a hash. Null
            // maps to 0.
            if (obj == null)
            {
                return 0;
            }

            return obj.ObjectUuid.GetHashCode();
        }
    }
}
