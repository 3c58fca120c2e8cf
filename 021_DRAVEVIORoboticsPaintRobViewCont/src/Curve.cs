using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView
{
	/// <summary>
	/// Class Curve.
	/// </summary>
	public class Curve
	{
		/// <summary>
		/// The m_ show name.
		/// </summary>
		private bool m_ShowName = true;

		/// <summary>
		/// The m_ color.
		/// </summary>
		private Color m_Color = Color.Red;

		/// <summary>
		/// The m_ width.
		/// </summary>
		private int m_Width = 1;

		/// <summary>
		/// The m_ enable.
		/// </summary>
		private bool m_Enable = true;

		/// <summary>
		/// The m_ name.
		/// </summary>
		string m_Name;

		/// <summary>
		/// The m_ points.
		/// </summary>
		List<PointF> m_Points;

		/// <summary>
		/// The m_ dash style.
		/// </summary>
		DashStyle m_DashStyle;

		/// <summary>
		/// The m_ plot.
		/// </summary>
		Plot m_Plot;

		/// <summary>
		/// The m_ brush.
		/// </summary>
		private Brush m_Brush;
		/// <summary>
		/// Gets or sets the brush.
		/// </summary>
		/// <value>The brush.</value>
		public Brush Brush
		{
			// Brush and Color can drift apart: setting Brush does not update Color, and setting
			// Color overwrites any brush assigned earlier.
			get { return m_Brush; }
			set { m_Brush = value; }
		}

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether [show name].
		/// </summary>
		/// <value><c>true</c> if [show name]; otherwise, <c>false</c>.</value>
		public bool ShowName
		{
			get { return m_ShowName; }
			set { m_ShowName = value; }
		}

		/// <summary>
		/// Gets or sets the points.
		/// </summary>
		/// <value>The points.</value>
		public List<PointF> Points
		{
			// The list is returned by reference, so callers adding points change this curve
			// directly; assigning null leaves the curve with no list.
			get { return m_Points; }
			set { m_Points = value; }
		}

		/// <summary>
		/// Gets or sets the color.
		/// </summary>
		/// <value>The color.</value>
		public Color Color
		{
			get { return m_Color; }
			set
			{
				m_Color = value;
				// A new brush replaces the old one on every colour change, so Brush always paints
				// in the current Color unless Brush is later assigned directly, which leaves Color
				// unchanged.
				m_Brush = new SolidBrush(m_Color);
			}
		}

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		/// <value>The width.</value>
		public int Width
		{
			get { return m_Width; }
			set { m_Width = value; }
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
		/// Gets or sets the plot.
		/// </summary>
		/// <value>The plot.</value>
		public Plot Plot
		{
			get { return m_Plot; }
			set { m_Plot = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Curve"/> is enable.
		/// </summary>
		/// <value><c>true</c> if enable; otherwise, <c>false</c>.</value>
		public bool Enable
		{
			get { return m_Enable; }
			set { m_Enable = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Curve"/> class.
		/// </summary>
		public Curve()
		{
			m_Points = new List<PointF>();
			m_Plot = new Plot();
			// The default name is the runtime type name, so an IPSCurve instance starts named
			// "IPSCurve" rather than "Curve".
			m_Name = this.GetType().Name;
			// The brush is built here because the field initializer for the colour runs first,
			// giving a red brush that matches the default Color.
			m_Brush = new SolidBrush(m_Color);
		}
	};
}
