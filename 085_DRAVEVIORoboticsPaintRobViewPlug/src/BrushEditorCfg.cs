/*
 * Defines the XML-serializable channel settings for the brush editor. Each Channel stores a name,
 * a unit, a value range and three validation flags as XML attributes. A ChannelDataDefinition
 * holds the ordered channel list, and BrushEditorCfg wraps one definition. All three types have
 * parameterless constructors, which XmlSerializer needs in order to create them while reading.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;

    public class Channel
    {
        public Channel() { }

        public Channel(
            string name, 
            string unit, 
            double minVal, 
            double maxVal,
            bool enableIpsLimitsValidation,
            bool enableRvLimitsValidation,
            bool overrideIpsLimits)
        {
            this.Name = name;
            this.Unit = unit;
            this.MinVal = minVal;
            this.MaxVal = maxVal;
            this.EnableIpsLimitsValidation = enableIpsLimitsValidation;
            this.EnableRvLimitsValidation = enableRvLimitsValidation;
            this.OverrideIpsLimits = overrideIpsLimits;
        }

        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string Unit { get; set; }
        [XmlAttribute]
        public double MinVal { get; set; }
        [XmlAttribute]
        public double MaxVal { get; set; }
        [XmlAttribute]
        public bool EnableIpsLimitsValidation { get; set; }
        [XmlAttribute]
        public bool EnableRvLimitsValidation { get; set; }
        [XmlAttribute]
        public bool OverrideIpsLimits { get; set; }
    }

    public class ChannelDataDefinition
    {
        public ChannelDataDefinition() { }

        /// <summary>
        /// Passing true fills in five default channels. Passing false leaves the list empty, as the
        /// parameterless constructor does.
        /// </summary>
        public ChannelDataDefinition(bool defaultDef)
        {
            if (defaultDef)
            {
                for (int i = 0; i < 5; i++)
                {
                    // Channel names are numbered from 1, so the loop yields "Channel 1" through
                    // "Channel 5". Each has no unit, a range of 0 to 1000, and only the IPS limits
                    // validation enabled.
                    Channels.Add(new Channel("Channel " + (i + 1).ToString(), "", 0.0, 1000.0, true, false, false));
                }
            }
        }

        /// <summary>
        /// The list is initialized here so the constructor can add to it at once.
        /// </summary>
        public List<Channel> Channels { get; set; } = new List<Channel>();
    }

    public class BrushEditorCfg
    {
        private ChannelDataDefinition _channelDataDef;

        public BrushEditorCfg() { }

        public ChannelDataDefinition ChannelDataDef
        {
            get { return _channelDataDef; }
            set { _channelDataDef = value; }
        }
    }
}
