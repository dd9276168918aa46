using System;
using System.Globalization;
using System.Linq;
using DaldaVia.Data.DataModel;

namespace DaldaVia.Data.QueryLanguage
{
	/// <summary>
	/// Use this class to specify parameters for the query.
	/// </summary>
	public sealed class QueryParameter
	{
		private string name;
		private object value;
		private bool userProvided = true;

		/// <summary>
		/// Initializes a new instance of the QueryParameter class for setting the value of the Parameter before working with a Queryhandle
		/// </summary>
		/// <param name="name">The name of the parameter. Must not have a language-specific prefix.</param>
		public QueryParameter(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the QueryParameter class for setting the value with Initializing
		/// </summary>
		/// <param name="name">The name of the parameter. Must not have a language-specific prefix.</param>
		/// <param name="value">The value of the parameter to use during execution.</param>
		public QueryParameter(string name, object value)
		{
			this.Name = name;
			this.Value = value;
		}

		private QueryParameter(string name, object value, bool userProvided)
		{
			this.Name = name;
			this.Value = value;
			this.userProvided = userProvided;
		}
		
		/// <summary>
		/// Gets or sets the name of the parameter to use during query execution.
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set
			{
				string parameterName;
				// A leading "@" is stripped so callers may pass names with or without it; null
				// input throws in StartsWith.
				if (value.StartsWith("@", StringComparison.CurrentCulture))
				{
					parameterName = value.Substring(1);
				}
				else
				{
					parameterName = value;
				}

				// The name is checked after stripping, so "@x" is stored as "x".
				if (ModelElement.IsValidIdentifier(parameterName))
				{
					this.name = parameterName;
				}
				else
				{
					throw new ArgumentException(String.Format(CultureInfo.InvariantCulture, "'{0}' is not a valid identifier.", parameterName));
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of the parameter to use during query execution.
		/// </summary>
		public object Value
		{
			get
			{
				// Byte arrays come back reversed on little-endian machines, e.g. {1,2} reads as
				// {2,1}; the stored array is left as it was.
				if (value is byte[] && BitConverter.IsLittleEndian)
				{
					return ((byte[])value).Reverse().ToArray();
				}
				
				// Int32 values are returned as decimal, e.g. 5 becomes 5m.
				if (value is Int32)
				{
					return Convert.ToDecimal(value);
				}

				return value;
			}
			set { this.value = value; }
		}

		internal string FullName
		{
			// User-provided parameters get a "_" prefix, so "x" becomes "_x"; internal ones keep
			// the bare name, and the two cannot collide.
			get { return !UserProvided ? Name : "_" + Name; }
		}

		internal bool UserProvided
		{
			get { return this.userProvided; }
		}

		/// <summary>
		/// Internal parameters are the only ones created with userProvided set to false.
		/// </summary>
		internal static QueryParameter CreateInternal(string name, object value)
		{
			return new QueryParameter(name, value, false);
		}
	}
}
