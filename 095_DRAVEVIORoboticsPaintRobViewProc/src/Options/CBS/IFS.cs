/*
 * Holds seven values for one IFS entry: the internal constructor fills them once, and the IIFS
 * properties read or replace each backing field directly, with no checks or side effects.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.Options.CBS;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint.Options.CBS
{
    internal class IFS : IIFS
    {
        /// <summary>
        /// These backing fields are not fixed at creation, because any property setter can
        /// overwrite them later.
        /// </summary>
        private int m_AddressIndex;
        private int m_Material;
        private int m_LastFillTime;
        /// <summary>
        /// This is the only non-integer value, and it is stored exactly as given, with no rounding
        /// or range limit.
        /// </summary>
        private double m_ContinousUse;
        private int m_TimesFilled;
        private int m_TimesCleaned;
        private int m_TimesFTCleaned;

        /// <summary>
        /// Being internal, this constructor cannot be called from outside the assembly. Six of the
        /// seven parameters are int and are assigned by position, so arguments passed in the wrong
        /// order still compile but land in the wrong properties.
        /// </summary>
        internal IFS(int addressIndex, int material, int lastFillTime, double continousUse, int timesFilled, int timesCleaned, int timesFTCleaned)
        {
            m_AddressIndex = addressIndex;
            m_Material = material;
            m_LastFillTime = lastFillTime;
            m_ContinousUse = continousUse;
            m_TimesFilled = timesFilled;
            m_TimesCleaned = timesCleaned;
            m_TimesFTCleaned = timesFTCleaned;
        }

        /// <summary>
        /// This setter, like the others, accepts any int, including zero and negatives.
        /// </summary>
        public int AddressIndex
        {
            get
            {
                return m_AddressIndex;
            }
            set
            {
                m_AddressIndex = value;
            }
        }

        public int Material
        {
            get
            {
                return m_Material;
            }
            set
            {
                m_Material = value;
            }
        }

        public int LastFillTime
        {
            get
            {
                return m_LastFillTime;
            }
            set
            {
                m_LastFillTime = value;
            }
        }

        public double ContinousUse
        {
            get
            {
                return m_ContinousUse;
            }
            set
            {
                m_ContinousUse = value;
            }
        }

        public int TimesFilled
        {
            get
            {
                return m_TimesFilled;
            }
            set
            {
                m_TimesFilled = value;
            }
        }

        public int TimesCleaned
        {
            get
            {
                return m_TimesCleaned;
            }
            set
            {
                m_TimesCleaned = value;
            }
        }

        /// <summary>
        /// This count is stored separately from TimesCleaned, and nothing here keeps the two
        /// consistent.
        /// </summary>
        public int TimesFTCleaned
        {
            get
            {
                return m_TimesFTCleaned;
            }
            set
            {
                m_TimesFTCleaned = value;
            }
        }
    }
}
