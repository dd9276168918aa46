namespace DaldaVia.Data.QueryLanguage.Functions
{
	using System;

	/// <summary>
	/// Marks the method of an in-memory function that is called when the function is loaded.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class OnLoadAttribute : Attribute
	{
		/// <summary>
		/// Marks a method to be found by FindOverloadOfOnLoadMethod.
		/// </summary>
		public OnLoadAttribute()
		{
		}
	}
}
