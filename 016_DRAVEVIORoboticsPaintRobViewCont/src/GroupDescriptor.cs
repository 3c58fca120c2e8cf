using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.DataServerGroup
{
    /// <summary>
    /// What a data server group subscribes: its update rate in ms and its active tags, each
    /// written "tagname@server"; the runtime-override tags are kept beside them.
    /// </summary>
    [TypeConverter(typeof(GroupDescriptorConverter))]
    public class GroupDescriptor : IGroupDescriptor
    {
        private List<string> _activeTags = new List<string>();
        private List<string> _runtimeOverrideTags = new List<string>();
        private int _groupUpdateRate = 250;

        /// <summary>
        /// For designer persistence.
        /// </summary>
        public GroupDescriptor()
        {
        }

        public GroupDescriptor(int groupUpdateRate, List<string> activeTags)
        {
            _groupUpdateRate = groupUpdateRate;
            _activeTags = activeTags ?? new List<string>();
        }

        [Description("Update rate of the group in ms.")]
        public int GroupUpdateRate
        {
            get { return _groupUpdateRate; }
            set { _groupUpdateRate = value; }
        }

        [Description("The subscribed tags, as tagname@server.")]
        public List<string> ActiveTags
        {
            get { return _activeTags; }
            set { _activeTags = value ?? new List<string>(); }
        }

        [Description("Tags whose values are overridden at run time, as tagname@server.")]
        public List<string> RuntimeOverrideTags
        {
            get { return _runtimeOverrideTags; }
            set { _runtimeOverrideTags = value ?? new List<string>(); }
        }

        [Browsable(false)]
        public int UpdateRate
        {
            get { return _groupUpdateRate; }
        }

        IList<string> IGroupDescriptor.Tags
        {
            get { return _activeTags.AsReadOnly(); }
        }

        public override string ToString()
        {
            return GroupDescriptorConverter.Format(this);
        }
    }

    /// <summary>
    /// Stores a GroupDescriptor in a screen file as one string: "rate|tag;tag|override;override".
    /// </summary>
    public class GroupDescriptorConverter : ExpandableObjectConverter
    {
        internal static string Format(GroupDescriptor descriptor)
        {
            return descriptor.GroupUpdateRate.ToString(CultureInfo.InvariantCulture) + "|" +
                string.Join(";", descriptor.ActiveTags) + "|" + string.Join(";", descriptor.RuntimeOverrideTags);
        }

        private static List<string> Split(string list)
        {
            return list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);

            string[] parts = text.Split('|');
            var descriptor = new GroupDescriptor(int.Parse(parts[0], CultureInfo.InvariantCulture),
                parts.Length > 1 ? Split(parts[1]) : new List<string>());
            if (parts.Length > 2)
                descriptor.RuntimeOverrideTags = Split(parts[2]);
            return descriptor;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var descriptor = value as GroupDescriptor;
            if (destinationType == typeof(string) && descriptor != null)
                return Format(descriptor);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
