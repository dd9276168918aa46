namespace DaldaVia.Data.QueryLanguage.Functions
{
	using System;

	/// <summary>
	/// Marks a query language function that can be bound by the given name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BindableFunctionAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BindableFunctionAttribute"/> class.
		/// </summary>
		/// <param name="name">The name under which the function is bound.</param>
		public BindableFunctionAttribute(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Gets the name under which the function is bound.
		/// </summary>
		public string Name { get; private set; }
	}
}
