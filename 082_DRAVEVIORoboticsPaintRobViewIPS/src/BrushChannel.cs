/*
 * Describes one brush channel by name, unit and value range, taken either from fixed constructor
 * arguments or lazily from a device connection's signal. For a connection-backed channel, Name and
 * Unit copy the signal's values on first read. Min and Max look up the MinVal and MaxVal
 * parameters of the device that owns the matching child connection and cache the rounded result.
 * The values 999999 and -999999 mean the limit has not been loaded yet, so a failed lookup leaves
 * that marker in place and the next read tries again.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// The channel descriptor.
    /// </summary>
    public class BrushChannel : IBrushChannel
    {
        private DeviceConnection _deviceConnection;

        private string m_Name;
        private string m_Unit;
        /// <summary>
        /// 999999 and -999999 are the not-yet-loaded markers that Max and Min compare against
        /// before querying the device.
        /// </summary>
        private double m_Max = 999999;
        private double m_Min = -999999;

        public BrushChannel(string name, string unit, double min, double max)
        {
            m_Name = name;
            m_Unit = unit;
            m_Min = min;
            m_Max = max;
        }

        /// <summary>
        /// Leaves name, unit and both limits unset so the property getters fill them from the
        /// connection on demand.
        /// </summary>
        public BrushChannel(DeviceConnection deviceConnection)
        {
            _deviceConnection = deviceConnection;
        }        

        #region properties

        public double Max
        {
            get 
            {
                try
                {
                    if (m_Max == 999999 && _deviceConnection != null && _deviceConnection.Signal != null)
                    {
                        var signal = _deviceConnection.Signal as IPSSignal;
                        // The signal's owner is asked for a child connection with the signal's
                        // name; if none exists the marker is returned and nothing is cached.
                        var deviceConnection = signal.Owner.FindChildConnection(_deviceConnection.Signal.Name) as DeviceConnection;
                        if (null == deviceConnection)
                        {
                            return m_Max;
                        }

                        // Reads MaxVal from the owner of the found connection's signal, parses it
                        // as a double and rounds it, so "12.6" becomes 13; any exception along the
                        // way is logged and the marker is returned.
                        m_Max = Math.Round(double.Parse(((Parameter) ((IPSSignal) (deviceConnection.Signal)).Owner.FindParameterByName("MaxVal")).Value.ToString()));
                    }
                }
                catch (Exception)
                {
                    PluginAPI.Logger.Internal.LogDebugMessage(this.Name,
                        "Unable to get BrushChannel.Max (Probably offline) - return 1000 as default");
                }
                return m_Max;
            }
        }

        public double Min
        {
            get 
            {
                try
                {
                    if (m_Min == -999999 && _deviceConnection != null && _deviceConnection.Signal != null)
                    {
                        var signal = _deviceConnection.Signal as IPSSignal;
                        var deviceConnection = signal.Owner.FindChildConnection(_deviceConnection.Signal.Name) as DeviceConnection;
                        if (null == deviceConnection)
                        {
                            return m_Min;
                        }

                        m_Min = Math.Round(double.Parse(((Parameter)((IPSSignal)(deviceConnection.Signal)).Owner.FindParameterByName("MinVal")).Value.ToString()));
                    }
                }
                catch (Exception)
                {
                    PluginAPI.Logger.Internal.LogDebugMessage(this.Name,
                        "Unable to get BrushChannel.Min (Probably offline) - return 0 as default");
                }

                return m_Min;
            }
        }

        public string Name
        {
            get 
            {
                // Copied once; after a non-empty name is stored the signal is no longer consulted.
                if (string.IsNullOrEmpty(m_Name) && _deviceConnection != null && _deviceConnection.Signal != null)
                {
                    m_Name = _deviceConnection.Signal.Name;
                }
                return m_Name; 
            }
        }

        public string Unit
        {
            get 
            {
                if (string.IsNullOrEmpty(m_Unit) && _deviceConnection != null && _deviceConnection.Signal != null)
                {
                    m_Unit = _deviceConnection.Signal.Unit;
                }
                return m_Unit; 
            }
        }
        #endregion

        #region methods

        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
