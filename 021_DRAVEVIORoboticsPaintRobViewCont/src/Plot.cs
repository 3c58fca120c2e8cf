/*
 * Holds drawing settings for plotted points: a color with a SolidBrush built from it, an integer
 * size and an enable flag that starts false.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView
{
	public class Plot
	{
        private Color m_Color = Color.FromArgb(111, 58, 0);
        /// <summary>
        /// The default size is 4, and the setter accepts any int without checking its range.
        /// </summary>
        private int	m_Size = 4;
        private bool m_Enable = false;
        private Brush m_Brush = null;

		public Plot()
		{
            // Builds the brush from the default color, so Brush is non-null once construction
            // finishes even though the field starts null.
            this.m_Brush = new SolidBrush(m_Color);
		}
        public System.Drawing.Brush Brush
        {
            get
            {
                return m_Brush;
            }
            set
            {
                m_Brush = value;
            }
        }
        public System.Drawing.Color Color
        {
            get
            {
                return m_Color;
            }
            set
            {
                m_Color = value;
                // Replaces any brush assigned through Brush, while setting Brush never updates
                // Color, so the two can differ.
                this.m_Brush = new SolidBrush(m_Color);
            }
        }
        public int Size
        {
            get
            {
                return m_Size;
            }
            set
            {
                m_Size = value;
            }
        }

        public bool Enable
        {
            get
            {
                return m_Enable;
            }
            set
            {
                m_Enable = value;
            }
        }
	}
}
