using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView
{
	/// <summary>
	/// Class Grid.
	/// </summary>
	public class Grid
	{
		/// <summary>
		/// The m_ background color.
		/// </summary>
		private Color m_BackgroundColor = Color.FromArgb(255, 254, 218);

		/// <summary>
		/// The m_ pen color.
		/// </summary>
		private Color m_PenColor = Color.FromArgb(188, 165, 0);

		/// <summary>
		/// The m_ dash style.
		/// </summary>
		private DashStyle m_DashStyle = DashStyle.Dash;

		/// <summary>
		/// The m_ brush.
		/// </summary>
		private Brush m_Brush;

		/// <summary>
		/// The m_ pen width.
		/// </summary>
		private float m_PenWidth = 1.0f;

		/// <summary>
		/// Gets or sets the brush.
		/// </summary>
		/// <value>The brush.</value>
		public Brush Brush
		{
			get { return m_Brush; }
			set { m_Brush = value; }
		}

		/// <summary>
		/// Gets or sets the color of the background.
		/// </summary>
		/// <value>The color of the background.</value>
		public Color BackgroundColor
		{
			get { return m_BackgroundColor; }
			set
			{
				m_BackgroundColor = value;
				// Each background change builds a fresh brush so Brush keeps matching
				// BackgroundColor until Brush itself is reassigned.
				m_Brush = new SolidBrush(m_BackgroundColor);
			}
		}

		/// <summary>
		/// Gets or sets the color of the pen.
		/// </summary>
		/// <value>The color of the pen.</value>
		public Color PenColor
		{
			get { return m_PenColor; }
			// The pen colour, width and dash style are stored as plain values; no pen object is
			// kept, unlike the background brush.
			set { m_PenColor = value; }
		}

		/// <summary>
		/// Gets or sets the dash style.
		/// </summary>
		/// <value>The dash style.</value>
		public DashStyle DashStyle
		{
			get { return m_DashStyle; }
			set { m_DashStyle = value; }
		}

		/// <summary>
		/// Gets or sets the width of the pen.
		/// </summary>
		/// <value>The width of the pen.</value>
		public float PenWidth
		{
			get { return m_PenWidth; }
			set { m_PenWidth = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Grid"/> class.
		/// </summary>
		public Grid()
		{
			// The initial brush uses the field-initialized background colour, since the
			// constructor body runs after field initializers.
			m_Brush = new SolidBrush(m_BackgroundColor);
		}
	}
}
