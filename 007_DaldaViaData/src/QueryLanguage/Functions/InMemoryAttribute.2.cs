using System;

namespace DaldaVia.Data.QueryLanguage.Functions {
	/// <summary>
	/// Indicates the method must be executed in-memory. This is especially required for delegate expressions, which must be
	/// conformed to all LINQ providers to ensure successful execution of the expression.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class InMemoryAttribute : Attribute
	{
		/// <summary>
		/// The return type of the main method, recorded for callers that run the function in
		/// memory.
		/// </summary>
		public InMemoryAttribute(Type mainMethodReturnType)
		{
			this.MainMethodReturnType = mainMethodReturnType;
		}

		public Type MainMethodReturnType { get; private set; }
	}
}
