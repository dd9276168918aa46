/*
 * Adds server-side details to an exception: a server message, stack trace and exception type, kept
 * through binary serialization. The two longer constructors chain to the two-argument one and then
 * fill the extra properties, with ServerMessage taking the same message text given to the base
 * exception. GetObjectData writes the three values under keys that the protected constructor reads
 * back, so those key strings must match.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace DaldaVia.Data.DataModel
{
  [Serializable]
  public class JsonDeserializationException : Exception
  {
    public JsonDeserializationException(string message, Exception innerException, string serverStackTrace, string serverExceptionType)
      : this(message, innerException)
    {
      this.ServerStackTrace = serverStackTrace;
      this.ServerMessage = message;
      this.ServerExceptionType = serverExceptionType;
    }

    /// <summary>
    /// ServerExceptionType stays null with this overload.
    /// </summary>
    public JsonDeserializationException(string message, Exception innerException, string serverStackTrace)
      : this(message, innerException)
    {
      this.ServerStackTrace = serverStackTrace;
      this.ServerMessage = message;
    }

    public JsonDeserializationException(string message, Exception innerException) 
      : base(message, innerException)
    {
    }

    protected JsonDeserializationException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
      // GetString throws if a key is missing, so data stored without these entries cannot be
      // deserialized here.
      this.ServerMessage = info.GetString("ServerMessage");
      this.ServerStackTrace = info.GetString("ServerStackTrace");
      this.ServerExceptionType = info.GetString("ServerExceptionType");
    }

    public string ServerMessage { get; private set; }
    public string ServerStackTrace { get; private set; }
    public string ServerExceptionType { get; private set; }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("ServerMessage", this.ServerMessage);
      info.AddValue("ServerStackTrace", this.ServerStackTrace);
      info.AddValue("ServerExceptionType", this.ServerExceptionType);
    }
  }
}
