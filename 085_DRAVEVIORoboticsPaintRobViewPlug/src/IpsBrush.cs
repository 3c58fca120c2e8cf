/*
 * Holds one brush as an array of channel values plus a description, tied to the table that owns
 * it. Setting either property marks the owner as changed through IEditableBrushTable, which is why
 * BrushTable clears its flag after a load. ToString joins the values with commas and '.' decimals,
 * so {1.5, 2} becomes "1.5,2".
 */
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Replicator;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.BrushEditor
{
    internal class IpsBrush : IBrush
    {
        private double[] m_Values;
        private string _description;
        private IEditableBrushTable _table;

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                _table.IsDirty = true;
            }
        }

        public double[] Values
        {
            get { return m_Values; }
            set
            {
                // Keeps the array reference exactly as given.
                m_Values = value;
                _table.IsDirty = true;
            }
        }

        readonly System.Globalization.NumberFormatInfo m_FormatProvider = new System.Globalization.NumberFormatInfo();

        internal IpsBrush(double[] values, IEditableBrushTable owner)
        {
            m_FormatProvider = new System.Globalization.NumberFormatInfo();

            m_FormatProvider.NumberDecimalSeparator = ".";
            m_Values = values;
            _table = owner;
        }

        public override string ToString()
        {
            string resStr = "";
            foreach (double val in m_Values)
            {
                if (resStr == "")
                {
                    resStr = val.ToString(m_FormatProvider);
                }
                else
                {
                    resStr = resStr + "," + val.ToString(m_FormatProvider);
                }
            }
            return resStr;
        }
    } // class IpsBrush

    /// <summary>
    /// A brush table whose brushes mark it unsaved when edited: the file table and the S4P+ table.
    /// </summary>
    internal interface IEditableBrushTable
    {
        /// <summary>
        /// Set to true by the brush setters; BrushTable clears it after a full load and after a
        /// successful save.
        /// </summary>
        bool IsDirty { get; set; }
    }
} // namespace
