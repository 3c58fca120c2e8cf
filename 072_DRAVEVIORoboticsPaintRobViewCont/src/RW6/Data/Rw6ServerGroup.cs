using System;
using System.Collections.Generic;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW6.Data
{
  /// <summary>
  /// Summary description for ServerGroup.
  /// </summary>
  public class Rw6ServerGroup : DataServerGroupBase
  {
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="server">Reference to the server which created the class.</param>
    /// <param name="name">The name of the group.</param>
    public Rw6ServerGroup(Rw6DataServer server, string name)
    {
      _name = name;
      _server = server;
      // The timer is one-shot (infinite period) and rearmed at the end of each callback, so
      // refreshes never overlap even when one runs longer than the rate. The first tick uses the
      // rate as it stands now, before any UpdateRate assignment.
      _updateTimer = new System.Threading.Timer(new System.Threading.TimerCallback(WorkerThread), null, GetUpdateRate(), System.Threading.Timeout.Infinite);
    }
    
    #region IRwDataServerGroup Members

    /// <summary>
    /// Active state of the group.
    /// </summary>
    public override bool Active
    {
      get
      {
        return _active;
      }
      set
      {
        _active = value;
      }
    }
    
    /// <summary>
    /// Name of the group.
    /// </summary>
    public override string Name
    {
      get
      {
        return _name;
      }
    }

    /// <summary>
    /// List of tags registered in this group.
    /// </summary>
    public override IDataServerTag[] TagList
    {
      get
      {
        lock (_tags)
        {
          return _tags.ToArray();
        }
      }
    }

    /// <summary>
    /// Update rate of the group (at least 100 ms).
    /// </summary>
    public override uint UpdateRate
    {
      get
      {
        return _updaterate;
      }
      // A new rate only takes effect when the timer is next rearmed after the current wait ends.
      set
      {
        _updaterate = value;
      }
    }
    
    /// <summary>
    /// Adds a new tag to the group.
    /// </summary>
    /// <param name="TagName">RAPID variable name, in the short format. 
    /// i.e. MyTask.MyModule.MyVariable</param>
    public override IDataServerTag AddTag(string TagName)
    {      
      lock (_tags)      
      {
        // Names match case-insensitively, so adding "T1.M.X" after "t1.m.x" returns the existing
        // tag instead of a duplicate.
        foreach (ServerTagBase tag in _tags)
        {
          if (tag.Name.ToLower() == TagName.ToLower())
          {
            return tag;
          }
        }
      }

      // The check and the add are in separate locks, so two concurrent calls with the same name
      // can still both add a tag.
      lock (_server)
      {
        ServerTagBase newtag = _server.CreateTag(TagName);
        // A tag the server cannot create is not stored and the caller gets null.
        if (newtag == null)
        {
          return null;
        }
        lock (_tags)
        {
          _tags.Add(newtag);
        }
        return newtag;
      }
    }

    /// <summary>
    /// Removes all monitored tags.
    /// </summary>
    public override bool RemoveAllTags()
    {
      lock (_tags)
      {
        int count;
        // Walking backwards lets each tag be removed and disposed without shifting the ones still
        // to visit.
        for (count = _tags.Count - 1; count >= 0; count--)
        {
          ServerTagBase tag = _tags[count];
          _tags.Remove(tag);
          tag.Dispose();
        }
        _tags.Clear();
      }

      return true;
    }

    /// <summary>
    /// Removes the specified monitored tag.
    /// </summary>
    /// <param name="Tag">The monitored tag reference.</param>
    public override bool RemoveTag(IDataServerTag Tag)
    {
      // The cast throws for tags not created by this kind of server.
      ServerTagBase tag = (ServerTagBase)Tag;
      lock (_tags)
      {
        if (_tags.Contains(tag))
        {
          _tags.Remove(tag);
          tag.Dispose();
          return true;
        }
      }
      return false;
    }
    #endregion
    

    #region Dispose

    protected override void Dispose(bool disposing)
    {
      if (disposed) return;

      if (disposing)
      {
        // dispose managed resources
        _active = false;
        // Tags are disposed before the timer, with the group already inactive, so a tick arriving
        // meanwhile skips the refresh.
        RemoveAllTags();
        lock (_tags)
        {
          _updateTimer?.Dispose();
          _updateTimer = null;
        }
      }

      disposed = true;
      base.Dispose(disposing);
    }

    #endregion

    #region Private Stuff

    private uint GetUpdateRate()
    {
      // Rates below 100 ms are raised to 100, so 0 or 50 both give a 100 ms interval, the stored
      // value itself is left unchanged.
      if (_updaterate < 100)
      {
        return 100;
      }
      return this._updaterate;
    }

    private void WorkerThread(object obj)
    {
      // A callback queued before Dispose can still run, this stops it from touching disposed tags
      // or the released timer.
      if (disposed)
        return;

      try
      {
        if (_active)
        {
          RefreshTags();
        }
      }
      catch (Exception ex)
      {
        Logger.Internal.LogException(ex);
        // After a failure the group stays inactive until Active is set again, but the timer keeps
        // rearming.
        _active = false;
        Logger.Operator.LogWarningMessage("IRC5 server", string.Format("Signal group: {0} was set to inactive after a exception. See internal log for more details", this.Name));
      }
      // Rearming happens even after an exception so the group can resume once reactivated. Dispose
      // takes the same lock, so a group removed during this run is not rearmed.
      lock (_tags)
        _updateTimer?.Change(GetUpdateRate(), System.Threading.Timeout.Infinite);
    }

    /// <summary>
    /// Fires the event that the group is refreshed.
    /// </summary>
    private void RefreshTags()
    {
      lock (_tags)
      {
        foreach (ServerTagBase tag in _tags)
        {
          try
          {
            // Only system variables are refreshed, other tag types stay in the list untouched.
            if (tag is SystemVariable)
            {
              ((SystemVariable)tag).RefreshTag();
            }
          }
          catch (Exception ex)
          {
            // log first exception and every 1000:th exception
            if (_exceptionCount++ % 1000 == 0)
            {
              // The counter never resets, so the first failure and then every thousandth are
              // logged, across all tags of the group.
              Logger.Internal.LogException(ex);
            }
          }
        }
      }

      // fire event that the group has been updated
      this.FireOnGroupDataUpdate();
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Name of the group.
    /// </summary>
    private string _name;

    /// <summary>
    /// Member variable holding the Active state of the group.
    /// </summary>
    private bool _active;

    /// <summary>
    /// Holds the latest exception count.
    /// </summary>
    private int _exceptionCount;

    /// <summary>
    /// Timer for the refresh using the specified updatetime.
    /// </summary>
    private System.Threading.Timer _updateTimer;

    /// <summary>
    /// List of tags registered with this group.
    /// </summary>
    private List<ServerTagBase> _tags = new List<ServerTagBase>();

    private bool disposed = false;

    private Rw6DataServer _server;

    #endregion
  }
}
