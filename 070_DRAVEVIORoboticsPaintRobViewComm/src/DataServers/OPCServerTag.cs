/*
 * Wraps one OPC `ServerItem`, which is added to its group's `ServerGroup` on construction. Reads
 * of value, unit and quality go straight to the item. Writes set the item and record a change-log
 * entry, unless the no-log setter is used. Item change events copy the value into the base
 * `_value` and raise `FireDataChanged`; `Dispose` unhooks the event and removes the item from the
 * group.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.OPC.Client;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.Communication.DataServers
{
    internal sealed class OPCServerTag : ServerTagBase
    {
        private OPCServer _server;
        private OPCServerGroup _group;
        private ServerItem _serverItem;

        public OPCServerTag(string name, OPCServer server, OPCServerGroup group) : base(name)
        {
            _server = server;
            _group = group;
            _serverItem = group.ServerGroup.Items.Add(name);
            _serverItem.OnItemChanged+= new ServerItem.DataUpdateDelegate(m_ServerItem_OnItemChanged);
        }

        public ServerItem ServerItem
        {
            get
            {
                return _serverItem;
            }
            set
            {
                _serverItem = value;
            }
        }

        public override object Value
        {
            // Returns the item's current value, not the cached `_value` set by the change handler.
            get
            {
                return _serverItem.Value;
            }
            set
            {
                // The old value is captured before the write so the change log records both
                // values.
                object oldValue = _serverItem.Value;
                _serverItem.Value = value;
                try
                {

                    // The source looks like `OPC_<IP>@<machine>`. A failure while logging is
                    // caught after the write has already happened, so the write stands.
                    Change.LogDataChange("OPC_" + _server.IPAddress + "@" + _server.ParentMachine.Name, Name, "Value was set by RobView", oldValue, value);
                 }
                catch (Exception ex)
                {
                    Internal.LogException(ex);
                }
                
            }
        }

        public override string Unit
        {
            get
            {
                return _serverItem.Unit;
            }
        }

        public override TagQuality Quality
        {
            get
            {
                // Any quality other than Good, Bad or Uncertain reports as Invalid.
                switch (_serverItem.Quality)
                {
                    case ServerItem.Qualities.Good:
                        return TagQuality.Good;

                    case ServerItem.Qualities.Bad:
                        return TagQuality.Bad;

                    case ServerItem.Qualities.Uncertain:
                        return TagQuality.Uncertain;

                    default:
                        return TagQuality.Invalid;
                }
            }
        }


        /// <summary>
        /// Writes the item like the `Value` setter but skips the change log.
        /// </summary>
        public override void SetValueNoChangeLogEntry(object value)
        {
            _serverItem.Value = value;
        }

        private void m_ServerItem_OnItemChanged(ServerItem item)
        {
            try
            {
                // Exceptions raised by `DataChanged` subscribers are logged here and do not reach
                // the OPC client.
                _value = item.Value;
                FireDataChanged();
            }
            catch (Exception ex)
            {
                Internal.LogException(ex);
            }
        }

        public override string ToString()
        {
            // Returns null, not an empty string, when the item has no value.
            return Value == null ? null : Value.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is unhooked before the item is removed, so no change events arrive for a
            // removed item.
            _serverItem.OnItemChanged -= m_ServerItem_OnItemChanged;
            _group.ServerGroup.Items.Remove(_serverItem);
            base.Dispose(disposing);
        }
    }
}
