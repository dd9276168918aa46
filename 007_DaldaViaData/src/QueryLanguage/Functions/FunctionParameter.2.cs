/*
 * Wraps an optional value and records whether one was ever assigned.
 */
namespace DaldaVia.Data.QueryLanguage.Functions
{
	public class FunctionParameter<T>
	{
		private bool hasValue = false;

		public FunctionParameter()
		{ }

		public FunctionParameter(T value)
		{
			this.Value = value;
		}

		public bool HasValue
		{
			get { return this.hasValue; }
		}
		private T value;

		public T Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
				// Any assignment, even null or default, makes HasValue true.
				this.hasValue = true;
			}
		}
	}
}
