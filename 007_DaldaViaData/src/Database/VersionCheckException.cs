/*
 * Carries a version mismatch between an install script and the tenant database, with an optional
 * InstallationComponentStatus attached by the thrower. The parameterless and message-only
 * constructors chain to the message-and-inner constructor. The protected constructor and
 * GetObjectData support runtime serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using DaldaVia.Data.Install;

namespace DaldaVia.Data.Database
{
  /// <summary>
  /// Exception if the Version of the Install Script is not equal to the the version in the tenant database.
  /// </summary>
  [Serializable]
  public class VersionCheckException : Exception, ISerializable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="VersionCheckException"/> class.
    /// </summary>
    public VersionCheckException() : this(string.Empty, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VersionCheckException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public VersionCheckException(string message) : this(message, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VersionCheckException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="innerException">The inner exception.</param>
    public VersionCheckException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="VersionCheckException"/> class.
    /// </summary>
    /// <param name="info">The info.</param>
    /// <param name="context">The context.</param>
    protected VersionCheckException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    /// <summary>
    /// Set only after construction, since no constructor accepts it; until then it holds its type's
    /// default value.
    /// </summary>
    public InstallationComponentStatus InstallationComponentStatus { get; set; }

    /// <summary>
    /// The demand requires the serialization formatter permission from callers before the base
    /// exception state is written.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
  }
}
