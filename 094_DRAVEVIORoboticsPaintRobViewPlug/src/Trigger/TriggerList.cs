using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Trigger
{
    /// <summary>
    /// The triggers of one control and the data source whose tags they watch. Once the user
    /// screen is loaded, every data update of the source is run through the triggers.
    /// </summary>
    [TypeConverter(typeof(TriggerListConverter))]
    public class TriggerList : IEnumerable<Trigger>, IDisposable
    {
        internal const string DATASOURCE = "DataSource:";
        internal const string SEPARATOR = "|TRIGGER|";

        private readonly List<Trigger> _triggers = new List<Trigger>();
        private IDataSource _dataSource;

        public string DataSourceName { get; set; }

        /// <summary>
        /// The source of the tags; setting it moves the update subscription to the new source.
        /// </summary>
        public IDataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource != null)
                {
                    _dataSource.OnDataUpdate -= DataSource_OnDataUpdate;
                }
                _dataSource = value;
                if (_dataSource != null)
                {
                    DataSourceName = _dataSource.Name;
                    _dataSource.OnDataUpdate += DataSource_OnDataUpdate;
                }
            }
        }

        public int Count
        {
            get { return _triggers.Count; }
        }

        public void Add(Trigger trigger)
        {
            _triggers.Add(trigger);
        }

        /// <summary>
        /// Called by the trigger editor with the data sources of the screen being designed.
        /// </summary>
        public void TriggerEditUpdate(List<IDataSource> dataSources)
        {
            if (dataSources == null)
            {
                return;
            }
            foreach (IDataSource dataSource in dataSources)
            {
                if (dataSource != null && dataSource.Name == DataSourceName)
                {
                    DataSource = dataSource;
                    return;
                }
            }
        }

        /// <summary>
        /// Called when the user screen holding <paramref name="control"/> has been loaded: binds
        /// the actions to the control, finds the data source by name among the screen's
        /// components and applies the current tag values.
        /// </summary>
        public void UserScreenLoadFinished(ControlBase control)
        {
            foreach (Trigger trigger in _triggers)
            {
                trigger.Databind(control, this);
            }

            if (_triggers.Count == 0 || string.IsNullOrEmpty(DataSourceName))
            {
                return;
            }

            IDataSource dataSource = FindDataSource(control, DataSourceName);
            if (dataSource != null)
            {
                DataSource = dataSource;
                IDataServerTag[] tags = dataSource.Tags;
                if (tags != null)
                {
                    Evaluate(tags);
                }
            }
        }

        private static IDataSource FindDataSource(Control control, string name)
        {
            for (Control c = control; c != null; c = c.Parent)
            {
                ControlBase controlBase = c as ControlBase;
                IContainer container = controlBase != null ? controlBase.ComponentsContainer : null;
                if (c.Site != null && c.Site.Container != null)
                {
                    container = c.Site.Container;
                }
                if (container == null)
                {
                    continue;
                }
                foreach (IComponent component in container.Components)
                {
                    IDataSource dataSource = component as IDataSource;
                    if (dataSource != null && dataSource.Name == name)
                    {
                        return dataSource;
                    }
                }
            }
            return null;
        }

        private void DataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            if (newValue != null)
            {
                Evaluate(newValue);
            }
        }

        /// <summary>
        /// Restores the actions of the triggers on the given tags that are false, then executes
        /// those that are true, so a true trigger wins over a false one on the same property.
        /// </summary>
        internal void Evaluate(IDataServerTag[] tags)
        {
            var isTrue = new List<Trigger>();
            foreach (Trigger trigger in _triggers)
            {
                IDataServerTag tag = Array.Find(tags, t => t != null && t.Name == trigger.ServerTagName);
                if (tag == null || trigger.Action == null)
                {
                    continue;
                }
                try
                {
                    if (trigger.IsTrue(tag))
                    {
                        isTrue.Add(trigger);
                    }
                    else
                    {
                        trigger.Action.Restore();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Internal.LogException(ex);
                }
            }

            foreach (Trigger trigger in isTrue)
            {
                trigger.Action.Excecute(new TriggerEventArgs(EventArgs.Empty));
            }
        }

        public IEnumerator<Trigger> GetEnumerator()
        {
            return _triggers.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            DataSource = null;
        }

        public override string ToString()
        {
            return _triggers.Count == 0 ? string.Empty : string.Format(CultureInfo.InvariantCulture, "({0} triggers)", _triggers.Count);
        }

        internal static string Save(TriggerList triggerList)
        {
            if (triggerList._triggers.Count == 0 && string.IsNullOrEmpty(triggerList.DataSourceName))
            {
                return string.Empty;
            }
            var builder = new StringBuilder();
            builder.Append(DATASOURCE);
            builder.Append(triggerList.DataSourceName);
            foreach (Trigger trigger in triggerList._triggers)
            {
                builder.Append(SEPARATOR);
                builder.Append(Trigger.Save(trigger));
            }
            return builder.ToString();
        }

        internal static TriggerList LoadFromString(string text)
        {
            var triggerList = new TriggerList();
            if (string.IsNullOrEmpty(text))
            {
                return triggerList;
            }
            string[] parts = text.Split(new[] { SEPARATOR }, StringSplitOptions.None);
            if (parts[0].StartsWith(DATASOURCE))
            {
                triggerList.DataSourceName = parts[0].Substring(DATASOURCE.Length);
            }
            for (int i = 1; i < parts.Length; i++)
            {
                triggerList.Add(Trigger.LoadFromString(parts[i]));
            }
            return triggerList;
        }
    }

    /// <summary>
    /// Saves a <see cref="TriggerList"/> with the user screen as text and reads it back.
    /// </summary>
    public class TriggerListConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                return TriggerList.LoadFromString(text);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            TriggerList triggerList = value as TriggerList;
            if (destinationType == typeof(string) && triggerList != null)
            {
                return TriggerList.Save(triggerList);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// The click events of one control and the actions they run.
    /// </summary>
    public class EventList : List<Event>
    {
        public void UserScreenLoadFinished(Control control)
        {
            foreach (Event e in this)
            {
                e.Databind(control, this);
            }
        }
    }
}
