using DRAVEVIO.Robotics.Paint.DDEClientLib;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using System;
using System.Collections.Generic;
using System.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
   /// <summary>
   /// A dataserver group for DDE, expectes a path that in the form of:
   /// Topic.ItemName
   /// </summary>
   internal sealed class DDEGroup : DataServerGroupBase
   {
      /// <summary>
      /// The actual name, for a group this is just a name
      /// </summary>
      private readonly string _name;
      /// <summary>
      /// Connection that owns every channel this group opens; channels are created on it by topic.
      /// </summary>
      private readonly DDEServer _server;
      /// <summary>
      /// One channel per distinct topic (compared case-insensitively); also serves as the lock
      /// object for all channel and item changes.
      /// </summary>
      private List<DDEClientChannel> _channels;
      private System.Threading.Timer _timer;

      /// <summary>
      /// DDE Group object
      /// </summary>
      /// <param name="server">The DDE-Server instance this group was created from</param>
      /// <param name="name">The group name</param>
      public DDEGroup(DDEServer server, string name)
      {
         _server = server;
         _name = name;
         _channels = new List<DDEClientChannel>();
         // Created stopped; it only starts when Active or UpdateRate calls Change.
         _timer = new Timer(timerTick);
      }

      /// <summary>
      /// Get/Sets the activity of the group
      /// </summary>
      public override bool Active
      {
         get
         {
            lock (_channels)
            {
               // The first channel stands for the whole group, since the setter gives all channels
               // the same Advise value; with no channels the group reads as inactive.
               return _channels.Count > 0 && _channels[0].Advise;
            }
         }
         set
         {
            lock (_channels)
            {
               foreach (DDEClientChannel channel in _channels)
                  channel.Advise = value;
            }
            // Due time 0 fires a group update at once on activation; Timeout.Infinite stops
            // periodic firing when deactivated.
            _timer.Change(0, value ? (int)_updaterate : Timeout.Infinite);
         }
      }

      /// <summary>
      /// Finds a channel for the name given in tagpath, if not found a new will be created
      /// </summary>
      /// <param name="tagpath">Path to tag</param>
      /// <returns>The DDE channel</returns>
      private DDEClientChannel FindOrCreate(ref string tagpath)
      {
         // Splits at the first dot only, so "Topic.A.B" gives topic "Topic" and item "A.B".
         int index = tagpath.IndexOf('.');
         // A leading dot or no dot at all means there is no topic.
         if (index <= 0)
            throw new ArgumentException("Illegal tagpath (no topic specified)");

         string name = tagpath.Substring(0, index);
         // Rewrites the caller's string to the item part, which AddTag then uses as the item name.
         tagpath = tagpath.Substring(index + 1);
         foreach (DDEClientChannel channel in _channels)
         {
            if (string.Compare(channel.Topic, name, true) == 0)
               return channel;
         }
         // Caller must hold the _channels lock; the new channel is kept so later tags with the
         // same topic reuse it.
         DDEClientChannel retVal = _server.Connection.Channels.Add(name);
         retVal.Advise = Active;
         _channels.Add(retVal);
         return retVal;
      }

      /// <summary>
      /// Adds a tag given the tagpath to the group
      /// </summary>
      /// <param name="TagName">Tag path</param>
      /// <returns>The new tag object</returns>
      public override IDataServerTag AddTag(string TagName)
      {
         // An empty path is rejected here because FindOrCreate could not find a topic in it.
         if (string.IsNullOrEmpty(TagName))
            throw new ArgumentNullException("TagName");

         DDEClientItem item;
         DDEClientChannel channel;
         lock (_channels)
         {
            channel = FindOrCreate(ref TagName);
            item = channel.Items.Add(TagName);
         }

         // The item's Tag is what TagList returns and what RemoveTag casts back to DDETag, so
         // every item added here must carry one.
         item.Tag = new DDETag(item);
         return (IDataServerTag)item.Tag;
      }

      /// <summary>
      /// Timer tick, triggers new group data if the Advise is active
      /// </summary>
      /// <param name="state"></param>
      private void timerTick(object state)
      {
         FireOnGroupDataUpdate();
      }

      /// <summary>
      /// Returns the name of the group
      /// </summary>
      public override string Name
      {
         get { return _name; }
      }

      /// <summary>
      /// Does the same as Name
      /// </summary>
      /// <returns>The name of the group</returns>
      public override string ToString()
      {
         return Name;
      }

      /// <summary>
      /// Removes all tags
      /// </summary>
      /// <returns>True if it succeeds</returns>
      public override bool RemoveAllTags()
      {
         // Only drops the group's references; the channels and items are not removed from the
         // server connection here.
         lock (_channels)
            _channels.Clear();

         return true;
      }

      /// <summary>
      /// Removes a specific tag
      /// </summary>
      /// <param name="Tag">The tag to remove</param>
      /// <returns>True if the tag was found and removed</returns>
      public override bool RemoveTag(IDataServerTag Tag)
      {
         if (Tag == null)
            throw new ArgumentNullException("Tag");

         // Throws InvalidCastException if the tag did not come from a DDE group; the implicit
         // operator unwraps it to its item.
         DDEClientItem item = (DDETag)Tag;
         DDEClientChannel channel;
         lock (_channels)
         {
            channel = item.Channel;
            channel.Items.Remove(item);
            // A channel with no items is dropped so the next tag for that topic creates a new
            // channel.
            if (channel.Items.Count == 0)
               _channels.Remove(channel);
         }
         return true;
      }

      /// <summary>
      /// Lists all the tags added to this group
      /// </summary>
      public override IDataServerTag[] TagList
      {
         get
         {
            lock (_channels)
            {
               List<IDataServerTag> retVal = new List<IDataServerTag>();
               foreach (DDEClientChannel channel in _channels)
               {
                  foreach (DDEClientItem item in channel.Items)
                     retVal.Add(item.Tag as DDETag);
               }
               return retVal.ToArray();
            }
         }
      }

      /// <summary>
      /// The updaterate for this group
      /// </summary>
      public override uint UpdateRate
      {
         get { return _updaterate; }
         set
         {
            _updaterate = value;
            // Restarts the timer with the new period only while active, and fires once right away;
            // while inactive the timer stays stopped.
            _timer.Change(0, Active ? (int)_updaterate : Timeout.Infinite);
         }
      }
   }
}
