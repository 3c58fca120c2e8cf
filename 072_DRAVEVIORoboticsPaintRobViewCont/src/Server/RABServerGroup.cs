/*
 * Polls a named set of tags on a timer and raises a group update after each pass. A one-shot
 * System.Threading.Timer runs WorkerThread, which refreshes System tags while the group is active
 * and then re-arms itself. Tags come from the owning server's FindOrCreateTag and are disposed
 * when they are removed. The tag list also serves as the lock for timer re-arming and disposal.
 */
using System;
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.Server
{
  internal sealed class RABServerGroup : DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.DataServerGroupBase
  {
    internal List<RABServerTag> _tags = new List<RABServerTag>();
    private string _name;
    internal RABServer _server;
    private bool _active;
    /// <summary>
    /// Counts refresh failures over the whole life of the group; only one in every thousand is
    /// logged.
    /// </summary>
    private int _exceptionCount;
    private System.Threading.Timer _updateTimer;
    private bool disposed;

    public RABServerGroup(RABServer server, string name)
    {
      this._server = server;
      this._name = name;
      // The timer is one-shot (period -1) and starts even while the group is inactive; in that
      // case WorkerThread only re-arms it.
      this._updateTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.WorkerThread), null, (long) this.GetUpdateRate(), -1L);
    }

    /// <summary>
    /// Rates below 100 ms are raised to 100, so 50 gives 100 and 250 stays 250.
    /// </summary>
    private uint GetUpdateRate()
    {
      if (this._updaterate < 100U)
        return 100;
      return this._updaterate;
    }

    private void WorkerThread(object obj)
    {
      if (!this.disposed)
      {
        try
        {
          if (this._active)
            this.RefreshTags();
        }
        catch (Exception ex)
        {
          DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
          // This sets the field directly rather than through Active, so the timer keeps firing but
          // skips refreshing until Active is set to true again.
          this._active = false;
          DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Operator.LogWarningMessage("IRC5 server", string.Format("Signal group: {0} was set to inactive after a exception. See internal log for more details", this.Name));
        }
        // The timer is re-armed only here. A new UpdateRate takes effect from the next cycle. Dispose
        // takes the same lock, so a group removed during this run is not re-armed.
        lock (this._tags)
          this._updateTimer?.Change((long) this.GetUpdateRate(), -1L);
      }
    }

    /// <summary>
    /// Only SystemVariable tags are refreshed here; other tag kinds are passed over. When
    /// disconnected it returns without an update event; otherwise FireOnGroupDataUpdate runs after
    /// the lock is released.
    /// </summary>
    private void RefreshTags()
    {
      if (!this._server._IRC5Controller.Connected)
        return;
      lock (this._tags)
      {
        foreach (RABServerTag rabServerTag in this._tags)
        {
          try
          {
            SystemVariable systemVariable = rabServerTag as SystemVariable;
            if (systemVariable != null)
              systemVariable.RefreshTag();
          }
          catch (Exception ex)
          {
            // Because of the post-increment, failures at counts 0, 1000, 2000 and so on are
            // logged.
            if (this._exceptionCount++ % 1000 == 0)
              DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
          }
        }
      }
      this.FireOnGroupDataUpdate();
    }

    public override bool Active
    {
      get
      {
        return this._active;
      }
      // Setting true schedules a run after the update rate; setting false makes the due time -1,
      // which stops the timer.
      set
      {
        this._active = value;
        if (this._active)
          this._updateTimer.Change((long) this.GetUpdateRate(), -1L);
        else
          this._updateTimer.Change(-1L, (long) this.GetUpdateRate());
      }
    }

    /// <summary>
    /// Names are matched ignoring case, and a duplicate returns the existing tag. Creation is
    /// serialised on the server lock. If FindOrCreateTag returns null, nothing is added and null is
    /// returned.
    /// </summary>
    public override DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag AddTag(string TagName)
    {
      lock (this._tags)
      {
        foreach (RABServerTag rabServerTag in this._tags)
        {
          if (rabServerTag.Name.ToLower() == TagName.ToLower())
            return rabServerTag;
        }
      }
      lock (this._server)
      {
        RABServerTag rabServerTag = this._server.FindOrCreateTag(TagName);
        if (rabServerTag == null)
          return null;
        lock (this._tags)
          this._tags.Add(rabServerTag);
        return rabServerTag;
      }
    }

    public override string Name
    {
      get
      {
        return this._name;
      }
    }

    public override bool RemoveAllTags()
    {
      lock (this._tags)
      {
        // Walks backwards so that removing by index never skips an element; each tag is disposed
        // after it leaves the list.
        for (int index = this._tags.Count - 1; index >= 0; --index)
        {
          RABServerTag tag = this._tags[index];
          this._tags.Remove(tag);
          tag.Dispose();
        }
        this._tags.Clear();
      }
      return true;
    }

    public override bool RemoveTag(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag Tag)
    {
      lock (this._tags)
      {
        // A tag of another type throws InvalidCastException; a tag not in this group returns false
        // and is not disposed.
        RABServerTag rabServerTag = (RABServerTag) Tag;
        if (!this._tags.Contains(rabServerTag))
          return false;
        this._tags.Remove(rabServerTag);
        rabServerTag.Dispose();
        return true;
      }
    }

    public override DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.IDataServerTag[] TagList
    {
      get
      {
        // Returns a copy, so callers can enumerate it without holding the lock.
        lock (this._tags)
          return this._tags.ToArray();
      }
    }

    public override uint UpdateRate
    {
      get
      {
        return this._updaterate;
      }
      set
      {
        // The value is stored as given; the 100 ms floor applies only when the timer is armed.
        this._updaterate = value;
      }
    }

    /// <summary>
    /// The group is first marked inactive, then its tags are removed and disposed, and finally the
    /// timer is disposed under the tag lock.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (this.disposed)
        return;
      if (disposing)
      {
        this._active = false;
        this.RemoveAllTags();
        lock (this._tags)
        {
          this._updateTimer?.Dispose();
          this._updateTimer = null;
        }
      }
      this.disposed = true;
      base.Dispose(disposing);
    }
  }
}
