using DRAVEVIO.Robotics.Paint.DDEClientLib;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
   /// <summary>
   /// A DDE Tag, wraps a DDEItem object
   /// </summary>
   internal sealed class DDETag : ServerTagBase
   {
      /// <summary>
      /// The DDE Item object
      /// </summary>
      private readonly DDEClientItem m_item;

      /// <summary>
      /// Wraps the DDE item object
      /// </summary>
      /// <param name="item"></param>
      public DDETag(DDEClientItem item)
         : base(item.Name)
      {
         // Subscribing here means each item gets exactly one DDETag listener while the item lives.
         m_item = item;
         item.OnItemChanged += item_OnItemChanged;
      }

      /// <summary>
      /// Event fired when the item is changed
      /// </summary>
      /// <param name="item">The item that was changed</param>
      private void item_OnItemChanged(DDEClientItem item)
      {
         FireDataChanged();
      }

      /// <summary>
      /// Implicit cast to a DDE Item
      /// </summary>
      /// <param name="tag"></param>
      public static implicit operator DDEClientItem(DDETag tag)
      {
         // Lets DDEGroup.RemoveTag get back to the item.
         return tag.m_item;
      }

      /// <summary>
      /// Quality of the tag
      /// </summary>
      public override TagQuality Quality
      {
         get
         {
            // Any state other than OK, Incompatible or OutOfDate is reported as Invalid.
            switch (m_item.State)
            {
               case DDEClientItem.ItemState.OK:
                  return TagQuality.Good;
               case DDEClientItem.ItemState.Incompatible:
               case DDEClientItem.ItemState.OutOfDate:
                  return TagQuality.Bad;
               default:
                  return TagQuality.Invalid;
            }
         }
      }

      /// <summary>
      /// Returns the value of the DDE Item object as a string
      /// </summary>
      /// <returns>The value of the DDE Item object</returns>
      public override string ToString()
      {
         return m_item.Value;
      }

      /// <summary>
      /// The unit for the item, not used in DDE objects
      /// </summary>
      public override string Unit
      {
         get { return null; }
      }

      /// <summary>
      /// Reads and writes the value of the item
      /// </summary>
      public override object Value
      {
         get { return m_item.Value; }
         set
         {
            // The old value is read before the write so the change log holds both values.
            object old_val = Value;
            // DDE items hold strings, so the value is converted with ToString; a null value throws
            // here.
            m_item.Value = value.ToString();
            // The log source is "DDE" joined directly to the channel topic, with no separator.
            PluginAPI.Logger.Change.LogDataChange("DDE" + m_item.Channel.Topic, Name, "Value was set by RobView", old_val, value);
         }
      }

      /// <summary>
      /// Set the Value of the tag without logging it.
      /// </summary>
      /// <param name="value">The new value</param>
      public override void SetValueNoChangeLogEntry(object value)
      {
         // Same conversion as the Value setter, without the change-log entry.
         m_item.Value = value.ToString();
      }
   }
}
