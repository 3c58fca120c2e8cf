/*
 * Holds a fixed pair of colors: a start color and an end color, both set once by the constructor
 * and read-only afterwards.
 */
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI
{
	public class Shading
	{
		private Color m_colorTo;
		private Color m_colorFrom;

		public Shading(Color colorFrom, Color colorTo)
		{
			m_colorFrom = colorFrom;
			m_colorTo = colorTo;
		}

		public Color ColorTo
		{
			get { return m_colorTo; }
		}

		public Color ColorFrom
		{
			get { return m_colorFrom; }
		}
	}
}
