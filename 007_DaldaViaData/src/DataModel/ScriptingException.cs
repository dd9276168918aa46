using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace DaldaVia.Data.DataModel
{

	/// <summary>
	/// Scripting exception is thrown when error occurs while executing scripts.
	/// </summary>
	[Serializable]
	public class ScriptingException: ValidationException
	{
		/// <summary>
		/// The title is never written into the serialized data; the serialization constructor
		/// leaves it null.
		/// </summary>
		private string title;

		/// <summary>
		/// Instantiates a new instance of the ScriptingException class with a specified error message.
		/// </summary>
		/// <param name="message">The exception message.</param>
		public ScriptingException( string message )
			: this( null, message, null )
		{
		}
        
		/// <summary>
		/// Instantiates a new instance of the ScriptingException class with a specified error message and inner exception.
		/// </summary>
		/// <param name="message">The exception message.</param>
        /// <param name="innerException">the exception that is the cause of the current exception. If not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public ScriptingException(string message, Exception innerException)
			: base( message, innerException )
		{
			// Constructors taking only a message leave the title null, so callers of Title must
			// handle null.
			this.title = null;
		}

		/// <summary>
		/// Instantiates a new instance of the ScriptingException class with a specified error message.
		/// </summary>
		/// <param name="title">The exception title.</param>
		/// <param name="message">The exception message.</param>
		public ScriptingException( string title, string message )
			: this( title, message, null )
		{
			// This assignment repeats what the chained three-argument constructor already did.
			this.title = title;
		}

		/// <summary>
		/// Instantiates a new instance of the ScriptingException class with a specified error message and title.
		/// </summary>
		/// <param name="title">The exception title.</param>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">the exception that is the cause of the current exception. If not a null reference (Nothing in Visual Basic), the current exception is raised in a catch block that handles the inner exception.</param>
        public ScriptingException(string title, string message, Exception innerException)
			: base( message, innerException )
		{
			// Message and inner exception go to ValidationException; only the title is stored
			// here.
			this.title = title;
		}

		/// <summary>
		/// Instantiates a new instance of the ScriptingException class.
		/// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
		protected ScriptingException(SerializationInfo info, StreamingContext context)
			: base( info, context )
		{ }

		/// <summary>
		/// Gets the title of the ScriptingException.
		/// </summary>
		public string Title
		{
			// Null unless one of the title-taking constructors was used, and always null after
			// deserialization.
			get { return title ; }
		}
	}
}
