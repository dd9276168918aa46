/*
 * Defines the serializable exception for semantic errors in queries. The parameterless and
 * message-only constructors chain to the message-plus-inner constructor, filling in an empty
 * message and a null inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Data.QueryLanguage
{
	#region 002 "Semantic exceptions"

	/// <summary>
	/// 002 "Semantic exceptions" (AstException)
	/// </summary>
	[Serializable]
	public class SemanticException : Exception, ISerializable
	{
		public SemanticException()
			: this(String.Empty, null)
		{
		}

		public SemanticException(String message)
			: this(message, null)
		{
		}

		public SemanticException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected SemanticException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// The protected constructor and this override both defer to Exception, so serialization
		/// round-trips only the base exception state.
		/// </summary>
		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}
	}

	#endregion 002 "Semantic exceptions" (AstException)
}
