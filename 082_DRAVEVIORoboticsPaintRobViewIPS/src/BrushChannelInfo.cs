/*
 * A plain record describing one brush channel: its name, its unit and a numeric range given by Min
 * and Max.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.IPS
{
    public class BrushChannelInfo
    {
        #region member
        private string m_Name;
        private string m_Unit;
        private double m_Max;
        private double m_Min;
        #endregion member

        #region properties
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public string Unit
        {
            get { return m_Unit; }
            set { m_Unit = value; }
        }

        public double Max
        {
            get { return m_Max; }
            set { m_Max = value; }
        }

        public double Min
        {
            get { return m_Min; }
            set { m_Min = value; }
        }
        #endregion properties

        #region construction
        public BrushChannelInfo() 
        {
        }

        /// <summary>
        /// Takes min before max, the reverse of the field order. Nothing checks that min is at most
        /// max or that the strings are non-null.
        /// </summary>
        public BrushChannelInfo(string name, string unit, double min, double max)
        {
            m_Name = name;
            m_Unit = unit;
            m_Min = min;
            m_Max = max;
        }
        #endregion construction
    }
}
