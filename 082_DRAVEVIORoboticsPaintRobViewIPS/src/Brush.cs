/*
 * Holds one brush's numeric values together with a description, and marks the owning brush table
 * dirty whenever either is replaced through its setters. ToString renders the values as a
 * comma-separated list with a fixed period decimal separator, independent of the current culture.
 */
using System;
using System.Globalization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.IPS;

namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    /// <summary>
    /// IPS brush descriptor.
    /// </summary>
    internal class Brush : IBrush
    {
        private double[] m_Values;
        private String _description;
        /// <summary>
        /// Owning table; the property setters set its IsDirty flag, so it has to be supplied before
        /// either setter is used.
        /// </summary>
        private BrushTable _table;

        private System.Globalization.NumberFormatInfo m_FormatProvider = new System.Globalization.NumberFormatInfo(); 

        #region properties
           
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                _table.IsDirty = true;
            }
        }

        public double[] Values
        {
            get
            {
                return m_Values; 
            }
            set
            {
                m_Values = value;
                _table.IsDirty = true;
            }
        }
        #endregion

        #region methods

        public override string ToString()
        {
            String returnString = "";
            foreach (double db in m_Values)
            {
                if (returnString == "")
                {
                    // The first value is written without a leading comma and later ones are
                    // appended after one, so the values {1.5, 2} give "1.5,2".
                    returnString = db.ToString(m_FormatProvider);
                }
                else
                {
                    returnString = returnString + "," + db.ToString(m_FormatProvider);
                }
                                
            }         
            return returnString;
        }
        #endregion
        #region Constructors
            
        internal Brush(double[] values, BrushTable owner)
        {
            m_FormatProvider = new System.Globalization.NumberFormatInfo(); 
            // Forces a period as decimal separator so the text reads the same under any machine
            // culture.
            m_FormatProvider.NumberDecimalSeparator = ".";
            m_Values = values;         
            _table = owner;
        }     

        #endregion
    }
   
}
