using DRAVEVIO.Robotics.Paint.DDEClientLib;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
   /// <summary>
   /// A data server for DDE, expects tagpaths (from AddTag) in the form of:
   /// Topic.ItemName
   /// </summary>
   [ServerInfo("DDE", "Example Vendor AS")]
   public sealed class DDEServer : DataServerBase
   {
      /// <summary>
      /// The default connection, this one is opened when calling Initialize
      /// </summary>
      private DDEClientConnection m_ServerConnection;

      /// <summary>
      /// List of all the groups created from the AddServerGroup call
      /// </summary>
      private List<DDEGroup> m_groups;

      /// <summary>
      /// Indicates if this object has been disposed or not
      /// </summary>
      bool disposed = false;

      /// <summary>
      /// Enumerates all servers on the local machine
      /// </summary>
      /// <returns>A list of servers, empty if no servers are found</returns>
      public static DDEClientLocation[] EnumerateServers()
      {
         // Enumerates the local machine only; DDEServerScan relies on this.
         return DDEClientConnection.EnumerateServers();
      }

      /// <summary>
      /// Constructs a new DDE server data object
      /// </summary>
      /// <param name="protocol">Protocol string, "DDE"</param>
      /// <param name="name">Alias name, used when refering to this object in the xml configuration</param>
      /// <param name="node">Node connected to, not used in this object</param>
      /// <param name="DataProgId">Application name</param>
      /// <param name="AlarmProgId">Second part of the DDE location</param>
      public DDEServer(string protocol, string name, string node, string dataProgId, string alarmProgId)
         : base(protocol, name, node, dataProgId, alarmProgId)
      {
         // Checks the base-class properties, so validation runs after the base constructor has
         // stored the arguments.
         if (string.IsNullOrEmpty(Name))
            throw new ArgumentNullException("AliasName");
         if (string.IsNullOrEmpty(DataProgId))
            throw new ArgumentNullException("ServiceName");

         // The data program id is the service and the alarm program id the second part of the
         // location.
         DDEClientLocation m_Location = new DDEClientLocation(dataProgId, alarmProgId);

         m_ServerConnection = new DDEClientConnection(m_Location);
         // Forwards every connection state change to listeners as the current DataAccessStatus.
         m_ServerConnection.OnConnectionStateChanged += new OnConnectionStateChangeDelegate(m_ServerConnection_OnConnectionStateChanged);
         m_groups = new List<DDEGroup>();
      }

      /// <summary>
      /// Called when the connection state has changed
      /// </summary>
      /// <param name="Connection">The connection that has changed</param>
      private void m_ServerConnection_OnConnectionStateChanged(DDEClientConnection connection)
      {
         FireOnServerStateChanged(DataAccessStatus);
      }

      /// <summary>
      /// Fires an alarm
      /// </summary>
      /// <param name="message">Message describing the alarm</param>
      private void FireAlarm(Severity severity, string message)
      {
         FireOnAlarmMessage(DateTime.Now, "DDEServerLibrary", severity, message);
      }

      /// <summary>
      /// Access the default connection
      /// </summary>
      internal DDEClientConnection Connection
      {
         get { return m_ServerConnection; }
      }

      /// <summary>
      /// Adds a server group
      /// </summary>
      /// <param name="groupName">Name of the group</param>
      /// <returns>A group object or null if this protocol doesn't use groups</returns>
      public override IDataServerGroup AddServerGroup(string groupName)
      {
         if (string.IsNullOrEmpty(groupName))
            throw new ArgumentNullException("GroupName");

         DDEGroup retVal;
         lock (m_groups)
         {
            foreach (DDEGroup group in m_groups)
            {
               // A duplicate name, compared case-insensitively, only raises a notification; a
               // second group with the same name is still created and added.
               if (string.Compare(group.Name, groupName, true) == 0)
               {
                  FireAlarm(Severity.Info, "Duplicated group name : " + groupName);
                  break;
               }
            }
            retVal = new DDEGroup(this, groupName);
            m_groups.Add(retVal);
         }
         return retVal;
      }

      /// <summary>
      /// Removes a server group
      /// </summary>
      /// <param name="group">The group to remove</param>
      public override void RemoveServerGroup(IDataServerGroup group)
      {
         if (group == null)
            throw new ArgumentNullException("Group");

         lock (m_groups)
            m_groups.Remove(group as DDEGroup);
      }

      /// <summary>
      /// Gets the number of groups
      /// </summary>
      /// <param name="onlyActive">Only count those that are active?</param>
      /// <returns>The number of groups</returns>
      public override int GetNumberOfGroups(bool onlyActive)
      {
         // Reads the list without the m_groups lock, unlike GetNumberOfTags.
         if (!onlyActive)
            return m_groups.Count;

         int retVal = 0;
         foreach (DDEGroup group in m_groups)
         {
            if (group.Active)
               retVal++;
         }
         return retVal;
      }

      /// <summary>
      /// Gets the number of tags
      /// </summary>
      /// <param name="onlyActive">Only count activated ones?</param>
      /// <returns>The number of tags</returns>
      public override int GetNumberOfTags(bool onlyActive)
      {
         int retVal = 0;
         lock (m_groups)
         {
            foreach (DDEGroup group in m_groups)
            {
               // Inactive groups count only when onlyActive is false; TagList builds a fresh array
               // per group, so this walks every tag.
               if (!onlyActive || group.Active)
                  retVal += group.TagList.Length;
            }
         }
         return retVal;
      }

      /// <summary>
      /// State of the default connection
      /// </summary>
      public override ServerState DataAccessStatus
      {
         get
         {
            // Connected is the only signal; any connected state maps to OK.
            if (!m_ServerConnection.Connected)
               return ServerState.Disconnected;
            return ServerState.Connected;
         }
      }

      /// <summary>
      /// Not used, alarms don't apply
      /// </summary>
      public override ServerState AlarmStatus
      {
         get { return ServerState.NotSupported; }
      }

      /// <summary>
      /// Browse all tags
      /// </summary>
      /// <param name="OnTagFound">Event for each tag found</param>
      /// <param name="OnTagSearchComplete">Event when complete with a summary of all tags found</param>
      public override void BrowseTags(TagFound OnTagFound, TagSearchComplete OnTagSearchComplete)
      {
         List<string> tagList = new List<string>();
         // Blocks while every topic and then every item of each topic is queried; all tags are
         // collected before any callback runs.
         string[] topics = m_ServerConnection.EnumerateTopics();
         foreach (string topic in topics)
         {
            string[] items = m_ServerConnection.EnumerateItems(topic);
            foreach (string item in items)
               tagList.Add(topic + "." + item);
         }

         if (OnTagFound != null)
         {
            foreach (string tag in tagList)
               OnTagFound(this, new TagMetadata(tag, TagType.String));
         }

         // An empty browse reports Duplicate, not an empty Added result.
         SearchResult retVal = tagList.Count > 0 ? SearchResult.Success : SearchResult.Duplicate;
         if (OnTagSearchComplete != null)
            OnTagSearchComplete(this, tagList.Select(x => new TagMetadata(x, TagType.String)), retVal);
      }

      /// <summary>
      /// Disposes all neccessary resources
      /// </summary>
      /// <param name="disposing">Whether or not we're inside Dispose or Finalize</param>
      public override void Dispose(bool disposing)
      {
         if (disposed)
            return;

         if (m_ServerConnection != null)
         {
            // Unhooking the handler stops state events from reaching this object after disposal.
            m_ServerConnection.OnConnectionStateChanged -= new OnConnectionStateChangeDelegate(m_ServerConnection_OnConnectionStateChanged);
            m_ServerConnection = null;
         }

         disposed = true;
         // Runs whether disposing is true or false; the disposed flag makes repeat calls do
         // nothing.
         base.Dispose();
      }
   }
}
