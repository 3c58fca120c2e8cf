namespace DRAVEVIO.Robotics.RobotStudio
{
  using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
  using global::RobotStudio.API.Internal;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Abstract base class for various recorders
  /// </summary>
  public abstract class DataRecorderBase
  {
    #region Private fields

    /// <summary>
    /// Maps each signal to the sinks that added it; a signal stays here while at least one sink
    /// still wants it, even while the recorder is stopped.
    /// </summary>
    private Dictionary<DataRecorderSignal, List<DataRecorderSinkBase>> _signalToSinks = new Dictionary<DataRecorderSignal, List<DataRecorderSinkBase>>();
    /// <summary>
    /// Signals currently subscribed at their sources; only filled while running, and only with
    /// signals whose subscription did not fail.
    /// </summary>
    private List<DataRecorderSignal> _enabledSignals = new List<DataRecorderSignal>();

    private DataRecorderSourceCollection _sourceCollection;
    private DataRecorderSinkCollection _sinkCollection;
    private bool _running;

    #endregion

    #region Public interface

    ///<summary>
    ///Gets the current simulation time.
    ///</summary>    
    public abstract double CurrentTime { get; }

    #endregion

    #region Internals

    #region Signal

    /// <summary>
    /// Gets the collection of available sources
    /// </summary>
    public DataRecorderSourceCollection Sources
    {
      get
      {
        // Created on first use, so EnableSignals and DisableSignals depend on Sources having been
        // read before they index _sourceCollection.
        if (_sourceCollection == null)
        {
          _sourceCollection = new DataRecorderSourceCollection(this);
        }

        return _sourceCollection;
      }
    }

    /// <summary>
    /// Finds a signal by complete signal id
    /// </summary>
    /// <param name="id">Full signal id</param>
    /// <returns>Signal or null if it is not found</returns>
    public DataRecorderSignal FindSignal(string id)
    {
      // Searches every source on each call, so the cost grows with the total number of signals.
      return Sources.SelectMany(s => s.GetSignals()).FirstOrDefault(s => s.Id == id);
    }
    #endregion

    #region Sink

    /// <summary>
    /// Gets the collection of available sinks
    /// </summary>
    public DataRecorderSinkCollection Sinks
    {
      get
      {
        if (_sinkCollection == null)
        {
          _sinkCollection = new DataRecorderSinkCollection(this);
        }

        return _sinkCollection;
      }
    }

    #endregion

    #region Data writing

    /// <summary>
    /// Called when a data for a signal is written
    /// </summary>    
    internal void WriteData(double time, string signal, object value)
    {
      //return if the signal is not enabled
      if (_enabledSignals.Where(es => es.Equals(signal)).FirstOrDefault() == null) return;

      //write the data to sinks 
      foreach (KeyValuePair<DataRecorderSignal, List<DataRecorderSinkBase>> pair in _signalToSinks.Where(kv => kv.Key.Equals(signal)))
      {
        // A sink that is disabled still stays in the map but receives no data.
        foreach (var sink in pair.Value.Where(s => s.Enabled))
        {
          try
          {
            sink.InternalOnData(time, pair.Key, value);
          }
          catch (Exception ex)
          {
            // One failing sink is logged and skipped so the remaining sinks still get the value.
            ApplicationLogger.LogExceptionOnce(ex, true);
          }
        }
      }
    }

    #endregion

    #region Signals enable/disable

    #region Add/Remove

    /// <summary>
    /// Called when a sink is adding a signal
    /// </summary>    
    internal void AddSignal(DataRecorderSinkBase sink, DataRecorderSignal signal)
    {
      List<DataRecorderSinkBase> sinkList;

      // Adding the same sink twice for one signal puts it in the list twice, so it would get each
      // value twice.
      if (_signalToSinks.TryGetValue(signal, out sinkList))
        sinkList.Add(sink);
      else
      {
        sinkList = new List<DataRecorderSinkBase>();
        sinkList.Add(sink);
        _signalToSinks.Add(signal, sinkList);
      }

      // Has no effect while stopped; Start subscribes everything in _signalToSinks later.
      EnableSignal(signal, sink);
    }

    /// <summary>
    /// Called when a sink is removing a signal
    /// </summary>    
    internal void RemoveSignal(DataRecorderSinkBase sink, DataRecorderSignal signal)
    {
      List<DataRecorderSinkBase> sinkList;

      if (_signalToSinks.TryGetValue(signal, out sinkList))
      {
        // Removes only one occurrence of the sink; the signal entry is dropped when no sink is
        // left, which is what lets DisableSignals unsubscribe it.
        sinkList.Remove(sink);
        if (sinkList.Count == 0)
          _signalToSinks.Remove(signal);
      }

      DisableSignal(signal, sink);
    }

    #endregion

    #region enable / disable

    private void EnableSignal(DataRecorderSignal signal, DataRecorderSinkBase sink)
    {
      Dictionary<DataRecorderSignal, List<DataRecorderSinkBase>> map = new Dictionary<DataRecorderSignal, List<DataRecorderSinkBase>>();
      List<DataRecorderSinkBase> sinks = new List<DataRecorderSinkBase>();

      sinks.Add(sink);
      map.Add(signal, sinks);

      EnableSignals(map);
    }

    private void DisableSignal(DataRecorderSignal signal, DataRecorderSinkBase sink)
    {
      Dictionary<DataRecorderSignal, List<DataRecorderSinkBase>> map = new Dictionary<DataRecorderSignal, List<DataRecorderSinkBase>>();
      List<DataRecorderSinkBase> sinks = new List<DataRecorderSinkBase>();

      sinks.Add(sink);
      map.Add(signal, sinks);

      DisableSignals(map);
    }

    private void EnableSignals(IDictionary<DataRecorderSignal, List<DataRecorderSinkBase>> signalsMap)
    {
      // While stopped nothing is subscribed; Start replays the whole map.
      if (!Running)
        return;

      //Remove already enabled signals
      var signals = signalsMap.Where(s => !_enabledSignals.Contains(s.Key)).ToArray();

      //Subscribe new signals
      foreach (var sourceGroup in signals.GroupBy(s => s.Key.SourceId, s => s.Key))
      {
        // Signals are grouped by SourceId so each source gets one subscribe call for all of its
        // signals.
        DataRecorderSourceBase source = _sourceCollection[sourceGroup.Key];
        DataRecorderSourceBaseAsync asyncSource = source as DataRecorderSourceBaseAsync;
        var signalList = sourceGroup.ToArray();

        try
        {
          DataRecorderSubscribeSignalResult subscribeResult;

          if (asyncSource != null)
          {
            // Async sources are waited on here, so this call blocks until the subscription
            // finishes.
            subscribeResult = asyncSource.InternalSubscribeSignalsAsync(signalList).PumpingResult();
          }
          else
          {
            subscribeResult = source.InternalSubscribeSignals(signalList);
          }

          // Add subscribed signals
          DataRecorderSignal[] subscribedSignals = signalList.Except(subscribeResult.FailedSubscribedSignals).ToArray();
          // Only signals the source accepted count as enabled; failed ones get no notification and
          // no data.
          _enabledSignals.AddRange(subscribedSignals);
        }
        catch
        {
        }
      }

      //Notify enabled signals
      var generatedSignals = signals.Where(s => _enabledSignals.Contains(s.Key));

      //notify all enabled sinks for all of the enabled signals
      var enabledSinks = generatedSignals.SelectMany(kvp => kvp.Value).Distinct().Where(s => s.Enabled);
      foreach (var sink in enabledSinks)
      {
        //Add signals to sink data set
        var dataSetSignals = generatedSignals.Where(s => s.Value.Contains(sink)).Select(s => s.Key);

        try
        {
          DataRecorderSinkBase2 sinkBase2 = sink as DataRecorderSinkBase2;

          if (sinkBase2 != null)
          {
            sinkBase2.InternalOnSignalsEnabled(CurrentTime, dataSetSignals);
          }
          else
          {
            foreach (DataRecorderSignal dataSetSignal in dataSetSignals)
              sink.InternalOnSignalEnabled(CurrentTime, dataSetSignal);
          }
        }
        catch
        {
          //Do not let one sink kill the whole data recorder ...
        }
      }

      //Notify sinks with signals initial values
      foreach (DataRecorderSignal signal in generatedSignals.Where(kvp => kvp.Key.InitialValue != null).Select(kvp => kvp.Key))
      {
        // Initial values go through WriteData, so they reach only enabled sinks of signals that
        // were actually subscribed.
        this.WriteData(CurrentTime, signal.Id, signal.InitialValue);
      }
    }

    private void DisableSignals(IDictionary<DataRecorderSignal, List<DataRecorderSinkBase>> signalsMap)
    {
      // Only signals that are currently subscribed produce disable notifications.
      var generatedSignals = signalsMap.Where(s => _enabledSignals.Contains(s.Key)).ToArray();

      //notify all enabled sinks for enabled signals that have been disabled
      var enabledSinks = generatedSignals.SelectMany(kvp => kvp.Value).Distinct().Where(s => s.Enabled);
      foreach (var sink in enabledSinks)
      {
        //Remove signals from sink data set
        var dataSetSignals = generatedSignals.Where(s => s.Value.Contains(sink)).Select(s => s.Key);

        try
        {
          var sinkBase2 = sink as DataRecorderSinkBase2;

          if (sinkBase2 != null)
          {
            sinkBase2.InternalOnSignalsDisabled(this.CurrentTime, dataSetSignals);
          }
          else
          {
            foreach (DataRecorderSignal dataSetSignal in dataSetSignals)
            {
              sink.InternalOnSignalDisabled(this.CurrentTime, dataSetSignal);
            }
          }
        }
        catch
        {
          //Do not let one sink kill the whole data recorder ...
        }
      }

      //Unsubscribe removed signals
      var signals = this.Running ? signalsMap.Where(s => !_signalToSinks.ContainsKey(s.Key)).GroupBy(s => s.Key.SourceId, s => s.Key).ToArray() : generatedSignals.GroupBy(s => s.Key.SourceId, s => s.Key).ToArray();
      foreach (var sourceGroup in signals)
      {
        DataRecorderSourceBase source = _sourceCollection[sourceGroup.Key];
        DataRecorderSourceBaseAsync asyncSource = source as DataRecorderSourceBaseAsync;
        var signalList = sourceGroup.ToList();

        try
        {
          if (asyncSource != null)
            asyncSource.InternalUnsubscribeSignalsAsync(signalList).PumpingWait();
          else
            source.InternalUnsubscribeSignals(signalList);
        }
        catch
        {
          //Do not let one source kill the whole data recorder ...
        }

        // Dropped from the enabled set even if unsubscribing threw, so no further data is passed
        // on for them.
        _enabledSignals = _enabledSignals.Except(signalList).ToList();
      }
    }

    #endregion

    #endregion

    #region Running State

    internal bool Running
    {
      get
      {
        return _running;
      }
    }

    /// <summary>
    /// Starts the recorder
    /// </summary>
    public void Start()
    {
      // Set before EnableSignals, which returns early unless running.
      _running = true;

      var enabledSinks = this.Sinks.Where(s => s.Enabled);
      // With no enabled sink nothing is subscribed, although the recorder still counts as running.
      if (enabledSinks.Count() == 0)
        return;

      foreach (var sink in enabledSinks)
      {
        try
        {
          sink.InternalOnStart();
        }
        catch
        {
          //Do not let one sink kill the whole data recorder ...
        }
      }

      // Cleared so every signal in the map is subscribed again from scratch.
      _enabledSignals.Clear();

      EnableSignals(_signalToSinks);
    }

    /// <summary>
    /// Stops the recorder
    /// </summary>
    public void Stop()
    {
      _running = false;

      // Must run before the enabled set is cleared, because DisableSignals only notifies and
      // unsubscribes signals that are still in it.
      DisableSignals(_signalToSinks);
      _enabledSignals.Clear();

      var enabledSinks = this.Sinks.Where(s => s.Enabled);
      foreach (var sink in enabledSinks)
      {
        try
        {
          sink.InternalOnStop(CurrentTime);
        }
        catch
        {
          //Do not let one sink kill the whole data recorder ...
        }
      }
    }

    #endregion

    /// <summary>
    /// Custom event, raised when the recorder is ticking. 
    /// Allows each DataRecorder subtype to optionally raise this event.
    /// </summary>    
    public event EventHandler<DataRecorderTickEventArgs> Tick;

    protected void RaiseTick(DataRecorderTickEventArgs e)
    {
      if (this.Tick != null)
        this.Tick(this, e);
    }

    #endregion
  }
}
