/*
 * Status, purge and calibration state codes of IPS devices, plus the generic change-event
 * delegates.
 */
using System.Collections.Generic;
using ici.abbr;
namespace ici.ips
{
  #region Enumerator Data types
  public enum StatusCode
  {
    Ok = 0,
    Locked,
    Disabled,
    Disconnected,
    StoppedByChild,
    StoppedByAlarm,
    Offline,
    /// <summary>
    /// Unknown is fixed at 7, and the codes after it count on from 8.
    /// </summary>
    Unknown = 7,
    ConfigurationError,
    Fatal,
    HardwareProblem,
    InputError,
    Warning,
    Answers
  }

  public enum PurgeState
  {
    Initializing = 0,
    WaitingForHighFlow,
    Purging,
    WaitingForNormalFlow,
    PurgingComplete,
    NonEx
  }

  public enum CalibrationState
  {
    /// <summary>
    /// Unknown is -1, outside the 0-based reported states.
    /// </summary>
    Unknown = -1,
    Executing = 0,
    Success,
    Error
  }

  public enum Status
  {
    NotOK = 0,
    OK
  }

  public enum Existing
  {
    Unknown = -1,
    False = 0,
    True
  }
  #endregion

  #region Delegates
  public delegate void ChangedEventHandler<TSender>(TSender sender);
  /// <summary>
  /// The bulk form passes the sender with the list of signal changes.
  /// </summary>
  public delegate void ChangedBulkEventHandler<TSender>(TSender sender, IList<SignalChange> changes);
  #endregion
}
