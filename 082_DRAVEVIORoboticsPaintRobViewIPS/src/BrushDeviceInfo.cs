/*
 * A settable record that describes one brush device by name, path and its list of channel
 * descriptions, with a parameterless constructor for filling the properties one by one.
 */
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    public class BrushDeviceInfo
    {
        private string m_Name;
        private string m_Path;
        private List<BrushChannelInfo> m_Channels;
        #region properties
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string Path
        {
            get { return m_Path; }
            set { m_Path = value; }
        }

        public List<BrushChannelInfo> Channels
        {
            get { return m_Channels; }
            set { m_Channels = value; }
        } 
        #endregion properties

        #region construction
        public BrushDeviceInfo() {}

        /// <summary>
        /// Stores the given list itself, so later changes to that list show through Channels. No
        /// argument is checked for null.
        /// </summary>
        public BrushDeviceInfo(string name, string path, List<BrushChannelInfo> channels)
        {
            m_Name = name;
            m_Path = path;
            m_Channels = channels;
        }
        #endregion construction
    }
}
