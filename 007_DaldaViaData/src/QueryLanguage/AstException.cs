/*
 * Defines the serializable base exception for syntax tree errors. The parameterless and
 * message-only constructors chain to the message-plus-inner constructor, filling in an empty
 * message and a null inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Data.QueryLanguage
{
	#region 000 base (AstException)

	/// <summary>
	/// 000 Base (AstException)
	/// Base AST exception, all syntax tree exceptions are derived from here
	/// </summary>
	[Serializable]
	public class AstException : Exception, ISerializable
	{
		public AstException()
			: this(String.Empty, null)
		{
		}

		public AstException(String message)
			: this(message, null)
		{
		}

		public AstException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AstException(SerializationInfo info, StreamingContext context)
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

	#endregion 000 base (AstException)
}
