/*
 * Type helpers that treat Nullable<T> and T as matching when comparing types.
 */
using System;

namespace DaldaVia.Data
{
    public static class TypeExtension
    {
        public static Boolean IsNullableType(this Type type)
        {
            return type != null && type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Returns true for identical types, or when one type is Nullable&lt;T&gt; of the other.
        /// For example, int? with int gives true, but int? with long gives false because the
        /// wrapped int differs from long.
        /// </summary>
        public static Boolean HasEqualBaseType(this Type sourceType, Type typeToCompare)
        {
            if (sourceType == typeToCompare)
            {
                return true;
            }

            if (sourceType != typeToCompare &&
                sourceType.IsNullableType() &&
                sourceType.GetGenericArguments()[0] != typeToCompare &&
                typeToCompare != null)
            {
                return false;
            }

            if (sourceType != typeToCompare &&
                typeToCompare.IsNullableType() &&
                typeToCompare.GetGenericArguments()[0] != sourceType &&
                sourceType != null)
            {
                return false;
            }

            return sourceType.IsNullableType() || typeToCompare.IsNullableType();
        }
    }
}
