using System.CodeDom;
using System.ComponentModel.Composition;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.ServiceModel;

using DaldaVia.SignalTracker;

namespace DaldaVia.SignalTracker
{
  /// <summary>
  /// WCF serializes only types it knows; ServiceKnownType makes it call the static GetKnownTypes
  /// method on SignalTrackerManager so that subclasses of SignalTrackerBaseConfig can cross the
  /// wire as that base type.
  /// </summary>
  [ServiceContract]
  [ServiceKnownType("GetKnownTypes", typeof(SignalTrackerManager))]
  public interface ISignalTrackerManager
  {
    #region Properties
    /// <summary>
    /// Gets a list of the names of the installed signal trackers.
    /// </summary>
    string[] Installed
    {
      // A property cannot itself be an operation, so the attribute sits on the accessor, which WCF
      // exposes as its own operation.
      [OperationContract]
      get;
    }

    /// <summary>
    /// Gets a list of the names of the signal trackers that are currently running.
    /// </summary>
    string[] Running
    {
      [OperationContract]
      get;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the processing of signals is paused or not.
    /// </summary>
    bool Paused
    {
      [OperationContract]
      get;
      // The setter is a separate operation from the getter, so clients reading and writing Paused
      // make two independent calls.
      [OperationContract]
      set;
    }
    #endregion Properties

    #region Operations
    /// <summary>
    /// Gets a signal tracker's current configuration.
    /// </summary>
    /// <param name="signalTrackerName">The signal tracker name.</param>
    /// <returns>The configuration object.</returns>
    [OperationContract]
    SignalTrackerBaseConfig GetConfiguration(string signalTrackerName);

    /// <summary>
    /// Gets a signal tracker's default configuration.
    /// </summary>
    /// <param name="signalTrackerName">The signal tracker name.</param>
    /// <returns>The default configuration object.</returns>
    [OperationContract]
    SignalTrackerBaseConfig GetDefaultConfiguration(string signalTrackerName);

    /// <summary>
    /// Updates the configuration for a signal tracker.
    /// </summary>
    /// <param name="signalTrackerName">The signal tracker name.</param>
    /// <param name="config">The new configuration.</param>
    [OperationContract]
    void SetConfiguration(string signalTrackerName, SignalTrackerBaseConfig config);

    /// <summary>
    /// Starts a signal tracker.
    /// </summary>
    /// <param name="signalTrackerName">The signal tracker name.</param>
    [OperationContract]
    void Start(string signalTrackerName);

    /// <summary>
    /// Stops a signal tracker.
    /// </summary>
    /// <param name="signalTrackerName">The signal tracker name.</param>
    [OperationContract]
    void Stop(string signalTrackerName);
    #endregion Operations
  }

  /// <summary>
  /// The explicit values are part of the wire and stored form; renumbering them changes the meaning
  /// of existing data.
  /// </summary>
  public enum TimeInterval : int
  {
    Seconds = 0,
    Minutes = 1,
  }
}
