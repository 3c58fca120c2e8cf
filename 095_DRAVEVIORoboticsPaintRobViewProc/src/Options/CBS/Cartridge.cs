namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS
{
    using PluginAPI.Process.Paint.Options.CBS;

    /// <summary>
    /// Holds the fill, usage and cleaning counters for one cartridge.
    /// </summary>
    internal class Cartridge : ICartridge
    {
        private int m_Index;
        private int m_Material;
        private double m_Volume;
        private int m_LastFillTime;
        private double m_ContinousUse;
        private int m_TimesFilled;
        private int m_TimesCleaned;
        private int m_TimesFTCleaned;
        private int m_GlobalID;

        internal Cartridge(
        int index,
            int material,
            double volume,
            int lastFillTime,
            double continousUse,
            int timesFilled,
            int timesCleaned,
            int timesFTCleaned,
            int globalID)
        {
            // Stored 1-based, matching the robot numbering: a list position of 0 gives Index 1.
            m_Index = index + 1;
            m_Material = material;
            m_Volume = volume;
            m_LastFillTime = lastFillTime;
            m_ContinousUse = continousUse;
            m_TimesFilled = timesFilled;
            m_TimesCleaned = timesCleaned;
            m_TimesFTCleaned = timesFTCleaned;
            m_GlobalID = globalID;
        }

        #region ICartridge Members

        /// <summary>
        /// Cartridge index
        /// </summary>
        public int Index
        {
            get { return m_Index; }
        }

        /// <summary>
        /// Cartridge global ID number
        /// </summary>
        public int GlobalID
        {
            get { return m_GlobalID; }
            set { m_GlobalID = value; }
        }

        /// <summary>
        /// Material connected to the cartridge
        /// </summary>
        public int Material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        /// <summary>
        /// Cartridge volume
        /// </summary>
        public double Volume
        {
            get { return m_Volume; }
            set { m_Volume = value; }
        }

        /// <summary>
        /// Time since the cratridge was last filled
        /// </summary>
        public int LastFillTime
        {
            get { return m_LastFillTime; }
            set { m_LastFillTime = value; }
        }

        /// <summary>
        /// Time of continuous nonstop fluid flow
        /// </summary>
        public double ContinousUse
        {
            get { return m_ContinousUse; }
            set { m_ContinousUse = value; }
        }

        /// <summary>
        /// Number of times the cartridge has been filled
        /// </summary>
        public int TimesFilled
        {
            get { return m_TimesFilled; }
            set { m_TimesFilled = value; }
        }

        /// <summary>
        /// Number of times the cartridge has been cleaned
        /// </summary>
        public int TimesCleaned
        {
            get { return m_TimesCleaned; }
            set { m_TimesCleaned = value; }
        }

        /// <summary>
        /// Number of times the cartridge has been flushcleaned
        /// </summary>
        public int TimesFTCleaned
        {
            get { return m_TimesFTCleaned; }
            set { m_TimesFTCleaned = value; }
        }

        #endregion
    }
}
