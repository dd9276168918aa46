namespace DaldaVia.Data
{
  using System;
  using System.Linq;

  /// <summary>
  /// Extension method that helps to check a <see cref="Type"/>
  /// </summary>
  public static class TypeExtension
  {
    /// <summary>
    /// Checks if a type is from Nullable
    /// </summary>
    /// <param name="type">The nullable type.</param>
    /// <returns>
    ///   <c>true</c> if the specified type is nullable type; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsNullableType(this Type type)
    {
      // The method returns true only for closed Nullable<T>; a null type gives false.
      return type != null && type.IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
    }

    /// <summary>
    /// Determines whether a type is nullable or not and copmares with the given type.
    /// </summary>
    /// <param name="sourceType">The type that is tested.</param>
    /// <param name="typeToCompare">The type me has to compare to.</param>
    /// <returns>
    ///   <c>true</c> if the specified source type has equal base type; otherwise, <c>false</c>.
    /// </returns>
    public static bool HasEqualBaseType(this Type sourceType, Type typeToCompare)
    {
      if (sourceType == typeToCompare)
      {
        return true;
      }

      // A nullable source whose underlying type differs from a non-null target is rejected.
      if (sourceType != typeToCompare && sourceType.IsNullableType() && sourceType.GetGenericArguments()[0] != typeToCompare && typeToCompare != null)
      {
        return false;
      }

      // When the source is null and the target is Nullable<T>, this calls a method on the null
      // source.
      if (sourceType != typeToCompare && typeToCompare.IsNullableType() && typeToCompare.GetGenericArguments()[0] != sourceType && sourceType != null)
      {
        return false;
      }

      return sourceType == null || typeToCompare == null || sourceType.IsNullableType() || typeToCompare.IsNullableType();
    }
  }
}
