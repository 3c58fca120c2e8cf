using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsMonitor
{
   /// <summary>
   /// A class supporting the IPS status bar icons
   /// </summary>
   internal class IpsStatusBarButtons : IDisposable
   {
      #region constructors
      public IpsStatusBarButtons(Form parent, IPluginStatusBarIcons statusBarIcons)
      {
         m_parent = parent;
      }

      /// <summary>
      /// destructor
      /// </summary>
      ~IpsStatusBarButtons()
      {
         Dispose(false);
      }
      #endregion

      #region AccessProperties
      /// <summary>
      /// Access property for HaveUASRights
      ///</summary>
      public bool HaveUASRights
      {
         get { return m_haveUASRights; }
         set { m_haveUASRights = value; }
      }

      #endregion

      /// <summary>
      /// Set data bindings for the IpsBusMonitor plugin
      /// </summary>
      /// <param name="server">The server to be bound.</param>
      /// <param name="serverGroup">The serverGroup to be bound.</param>
      public void Databind(IDataServer server, IDataServerGroup serverGroup)
      {

         // Server must be set before SignalGroup, because AddSignals adds tags to the active group
         // that the Server setter creates.
         Server = server;
         if (m_server != null)
         {
            // The new active group is empty, so the signals are added to it even for the same group.
            m_signalGroup = null;
         }
         SignalGroup = serverGroup;
      }

      #region AccessProperties
      /// <summary>
      /// Access property for server
      /// </summary>
      public IDataServer Server
      {
         get { return m_server; }
         set
         {
            // The old group is emptied and removed before m_server is overwritten, since only the
            // old server can release it.
            if (m_server != null)
            {
               if (m_activeSignalGroup != null)
               {
                  m_activeSignalGroup.RemoveAllTags();
               }
               m_server.RemoveServerGroup(m_activeSignalGroup);
            }

            m_server = value;

            if (m_server != null)
            {
               m_activeSignalGroup = Server.AddServerGroup("ActiveSignals");
               m_activeSignalGroup.Active = true;
            }
            else
            {
               SetVisibleOnIcons(false);
            }
         }
      }

      /// <summary>
      /// Access property for signalGroup
      /// </summary>
      public IDataServerGroup SignalGroup
      {
         get { return m_signalGroup; }
         set
         {
            // Assigning the same group again is ignored, so tags and handlers are not added a
            // second time.
            if (value != m_signalGroup)
            {
               m_signalGroup = value;
               if (m_signalGroup != null)
               {
                  AddSignals();
               }
               else
               {
                  SetVisibleOnIcons(false);
               }
            }
         }
      }
      #endregion

      /// <summary>
      /// Delegate used to set visibility of the icons.
      /// </summary>
      /// <param name="value">true; visible, false; not visible</param>
      private delegate void SetVisibleOnIconsDelegate(bool value);

      /// <summary>
      /// Delegate definition for handling the update of the server tags
      /// </summary>
      /// <param name="tag">The tag with the change</param>
      private delegate void UpdateTagDataDelegate(IDataServerTag tag);
                                               
      /// <summary>
      /// Update the tag with new data
      /// </summary>
      /// <param name="tag">The updated tag</param>
      private void UpdateTagData(IDataServerTag tag)
      {
         // Data-change callbacks may arrive off the UI thread; Invoke runs the update on the
         // form's thread and blocks until it finishes.
         if (m_parent.InvokeRequired)
         {
            m_parent.Invoke(new UpdateTagDataDelegate(UpdateTagData), new object[] { tag });
         }
         else
         {
            try
            {
               IsTagRaised(tag);
            }
            catch (Exception ex)
            {
               // Exceptions are logged rather than thrown back into the server's data-change
               // callback.
               Logger.Internal.LogException(ex);
            }
         }
      }

      private bool IsTagRaised(IDataServerTag tag)
      {
         // A tag counts as raised only when its quality is Good and its value is boolean true;
         // anything else counts as lowered.
         return tag.Quality == TagQuality.Good && tag != null && tag.Value is bool && (bool)tag.Value;
      }

      /// <summary>
      /// Add signals to tag group
      /// </summary>
      private void AddSignals()
      {
         foreach (IDataServerTag tag in m_signalGroup.TagList)
         {
            // LastIndexOf gives -1 when there is no dot, so the whole name is used; "R1.A1.Needle"
            // yields "Needle".
            string tagName = tag.Name.Substring(tag.Name.LastIndexOf('.') + 1);
            if (tagName == ENABLE_TAG_NAME || 
               tagName == NEEDLE_TAG_NAME || 
               tagName == CONNECT_TAG_NAME ||
               tagName == ALARM_TAG_NAME)
            {
               IDataServerTag myTag = m_activeSignalGroup.AddTag(tag.Name);
               myTag.OnDataChanged += new DataChangeCallback(UpdateTagData);
            }

            if(tagName == HIGHVOLT_NAME)
            {
               // Builds the high-voltage enable name from the HighVolt tag's prefix, e.g.
               // "R1.A1.HighVolt" becomes "R1.A1.Enable" and then "R1.A1HV.Enable"; every "A1" in
               // the name is replaced.
               string hv_tag = tag.Name.Substring(0, tag.Name.LastIndexOf('.')) + ".Enable";
               hv_tag = hv_tag.Replace("A1", "A1HV");
               IDataServerTag hvTag = m_activeSignalGroup.AddTag(hv_tag);
               hvTag.OnDataChanged +=new DataChangeCallback(UpdateTagData);
            }
         }

         SetVisibleOnIcons(true);
      }

      /// <summary>
      /// Set the visible property on the icons
      /// </summary>
      /// <param name="value">true; visible, false; not visible</param>
      private void SetVisibleOnIcons(bool value)
      {
      }

      /// <summary>
      /// Eventhandler for when the user clicks the status bar icon.
      /// </summary>
      /// <param name="sender">Sender object</param>
      /// <param name="e">Eventargs</param>
      private void StatusBarIcon_Click(object sender, EventArgs e)
      {
         // Clicks are ignored unless the user has UAS rights.
         if (!m_haveUASRights)
         {
            return;
         }

         IStatusBarIcon icons = sender as IStatusBarIcon;         

         foreach (IDataServerTag tag in m_signalGroup.TagList)
         {
            string tagName = tag.Name.Substring(tag.Name.LastIndexOf('.') + 1);
            // The icon's Tag holds the short signal name, and every tag with that short name is
            // toggled.
            if (tagName == icons.Tag as string)
            {
                bool isTagRaised = IsTagRaised(tag);
                // A lowered, bad-quality or non-boolean tag is written true; a raised one is
                // written false.
                tag.Value = !isTagRaised;
            }
         }
      }

      /// <summary>
      /// Stop listening for data change and do a proper cleanup
      /// </summary>
      public void Dispose()
      {
         Dispose(true);
         // Cleanup is already done, so the finalizer is not needed.
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Stop listening for data change and do a proper cleanup
      /// </summary>
      public void Dispose(bool isDisposing)
      {
         // Only the first Dispose call releases the group; later calls return here.
         if (m_alreadyDisposed)
         {
            return;
         }
         if (m_server != null && m_activeSignalGroup != null)
         {
            m_activeSignalGroup.RemoveAllTags();
            m_server.RemoveServerGroup(m_activeSignalGroup);
            // Cleared so that a later Dispose call does not release the group again.
            m_activeSignalGroup = null;
         }
         m_alreadyDisposed = true;
      }

      #region locals
      /// <summary>
      /// Flag that is set after the object has been disposed
      /// </summary>
      private bool m_alreadyDisposed;

      private Form m_parent;
      /// <summary>
      /// The Ips signal signalGroup to be used
      /// </summary>
      private IDataServerGroup m_signalGroup;

      /// <summary>
      /// The data server that is used for the signals
      /// </summary>
      private IDataServer m_server;

      /// <summary>
      /// The active signal signalGroup
      /// </summary>
      private IDataServerGroup m_activeSignalGroup;

      /// <summary>
      /// The identifymark used for grouping of signals into the active signals group.
      /// </summary>
      private readonly string HIGHVOLT_NAME = "HighVolt";
      /// <summary>
      /// Compared case-sensitively with the text after the last dot of each tag name.
      /// </summary>
      private readonly string ENABLE_TAG_NAME = "Enable";
      private readonly string NEEDLE_TAG_NAME = "Needle";
      private readonly string ALARM_TAG_NAME = "Alarm";
      private readonly string CONNECT_TAG_NAME = "Connect";

      /// <summary>
      /// Have UAS rights to change signals.
      /// </summary>
      private bool m_haveUASRights;
      #endregion
   }
}
