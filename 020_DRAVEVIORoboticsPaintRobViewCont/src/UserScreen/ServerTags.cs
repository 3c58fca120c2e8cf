/*
 * Param wraps one data-server tag for a user screen. It exposes a device name, a full or short
 * parameter name, the unit and the value. Writes to a tag that currently holds a bool turn numeric
 * input into true or false. ValueChanged lets a poller detect changes by comparing the tag's value
 * with the last one it returned. ServerTagList is a plain list of Param objects.
 */
using System.Collections.Generic;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer;
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.UserScreen
{
    public class Param
    {
        private IDataServerTag m_serverTag;
        private string m_deviceName;
        private object oldValue;
        private bool m_fullName = true;

        public Param(string deviceName, IDataServerTag serverTag, IDataServer server, bool showFullName)
        {
            m_fullName = showFullName;
            m_serverTag = serverTag;
            m_deviceName = deviceName;
            // With no device name passed, takes the device from names shaped "ObjectModel.<path>/<device>.<param>", e.g.
            // "ObjectModel.Booth/R1.Speed" gives "R1". Other names leave Device null.
            if (string.IsNullOrEmpty(m_deviceName))
            {
                string[] parts = serverTag.Name.Split(new char[] { '.' });
                if ((parts.Length > 1) && (parts[0].Equals("ObjectModel")))
                {
                    string device = parts[1];
                    int index = device.LastIndexOf('/');
                    // A slash at position 0 is not stripped. When there is no slash, the whole
                    // second segment becomes the device.
                    if (index > 0)
                    {
                        device = device.Substring(index + 1);
                    }
                    m_deviceName = device;
                }

            }
        }
        public string Device
        {
            get
            {
                return m_deviceName;
            }
        }

        public string ParamName
        {
            get
            {
                // The short form is the text after the last dot, so "ObjectModel.Booth/R1.Speed"
                // gives "Speed". A name with no dot gives LastIndexOf -1, so the whole name is
                // returned.
                if (m_fullName)
                {
                    return m_serverTag.Name;
                }
                else
                {
                    return m_serverTag.Name.Substring(m_serverTag.Name.LastIndexOf('.') + 1);
                }
            }
        }

        public object Value
        {
            get
            {
                return m_serverTag.Value;
            }
            set
            {
                try
                {
                    // The tag's current value decides the conversion. When it is a bool, non-bool
                    // input is parsed as a number, so "0" gives false and "2.5" gives true. Input
                    // that cannot be parsed throws, the exception is logged, and the tag is not
                    // written.
                    if (m_serverTag.Value is bool)
                    {
                        if (value is bool)
                        {
                            m_serverTag.Value = (bool)value;
                        }
                        else
                        {
                            if (double.Parse(value.ToString()) == 0.0)
                            {
                                m_serverTag.Value = false;
                            }
                            else
                            {
                                m_serverTag.Value = true;
                            }
                        }
                    }
                    else
                    {
                        m_serverTag.Value = value;
                    }
                }
                catch (Exception ex)
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(ex);
                }
            }
        }

        public bool ValueChanged()
        {
            // The first call always returns true because oldValue starts null. While the tag value
            // stays null, every call returns true. Otherwise the value is stored, so the next call
            // compares against it.
            if ((oldValue == null) || (!oldValue.Equals(m_serverTag.Value)))
            {
                oldValue = m_serverTag.Value; return true;
            }
            return false;
        }

        public string Unit
        {
            get
            {
                return m_serverTag.Unit;
            }
        }
    }

    public class ServerTagList : List<Param>
    {
        public ServerTagList()
        {
        }
    }
}
