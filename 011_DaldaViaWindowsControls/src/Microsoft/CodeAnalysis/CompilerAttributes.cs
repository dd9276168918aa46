/*
 * Declares internal attribute types in the Microsoft.CodeAnalysis and
 * System.Runtime.CompilerServices namespaces so that the assembly carries its own copies.
 * NullableAttribute and NullableContextAttribute store nullability flags as raw bytes.
 */
using System;
namespace Microsoft.CodeAnalysis
{
	internal sealed class EmbeddedAttribute : Attribute
	{
		public EmbeddedAttribute()
		{ }
	}
}
namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	internal sealed class NullableAttribute : Attribute
	{
		public readonly byte[] NullableFlags;

		/// <summary>
		/// The single-byte form wraps its argument into a one-element array, so NullableFlags is
		/// always an array.
		/// </summary>
		public NullableAttribute(byte value)
		{
			NullableFlags = new byte[] { value };
		}
		public NullableAttribute(byte[] value)
		{
			// The given array is stored as is, without copying, so later changes to it show
			// through NullableFlags.
			NullableFlags = value;
		}
	}
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
	internal sealed class NullableContextAttribute : Attribute
	{
		public readonly byte Flag;

		public NullableContextAttribute(byte value)
		{
			Flag = value;
		}
	}
}
