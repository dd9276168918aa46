/*
 * Exception type with the standard constructors and serialization support. The parameterless
 * constructor uses an empty message, and GetObjectData only passes the data on to the base class,
 * under a demand for serialization formatter permission.
 */
using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace DaldaVia.Data.QueryLanguage
{
  [Serializable()]
  public class MissingEnvironmentException : Exception
  {
    public MissingEnvironmentException()
      : this(String.Empty, null)
    { }
    public MissingEnvironmentException(string message)
      : this(message, null)
    { }
    public MissingEnvironmentException(string message, System.Exception innerException)
      : base(message, innerException) { }
    protected MissingEnvironmentException(SerializationInfo info, StreamingContext context) : base(info, context) { }

    [SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
  }
}
