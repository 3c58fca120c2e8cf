/*
 * Holds one program index with its segments text, as stored in the segments mapping; the index is
 * fixed at construction while the text can be replaced.
 */
using System;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.Process.Paint
{
    public class ProgramSegments : IProgramSegments
    {
        #region IProgramSegments Members

        private string m_Segments;
        private int m_index;

        /// <summary>
        /// Internal, so code outside this assembly gets entries through the mapping's New.
        /// </summary>
        internal ProgramSegments( int index, string segments)
        {
            m_index = index;
            m_Segments= segments;
        }
        public int Index
        {
            get { return m_index; }
        }


        public string Segments
        {
            get
            {
                return m_Segments;
            }
            set
            {
                m_Segments = value;
            }
        }

        #endregion
    }
}
