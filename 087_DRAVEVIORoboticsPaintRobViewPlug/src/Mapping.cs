/*
 * Turns one image-map area, given as a shape name and comma-separated pixel coordinates, into a
 * Region for hit tests and a bounding rectangle that gives its middle point. A shape other than
 * circle, rect or poly leaves the region null, so IsPointInRegion returns false for it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
	internal class Mapping
	{
		private string m_Name;
		private Region m_region;
		private Rectangle m_bounds;

		internal string Name
		{
			get { return m_Name; }
		}

		internal Mapping()
		{ }

		internal Mapping(string shape, string name, string title, string coords)
		{
			m_Name = name;

			// Circle coordinates are centre x, centre y and radius; for example 10,20,5 gives a 10
			// by 10 ellipse whose bounds start at 5,15.
			if (shape == "circle")
			{
				string[] values = coords.Split(',');
				int r = Math.Abs(int.Parse(values[2]));
				Point center = new Point(int.Parse(values[0]), int.Parse(values[1]));
				using (GraphicsPath path = new GraphicsPath())
				{
					path.AddEllipse(center.X - r, center.Y - r, r * 2, r * 2);
					m_region = new Region(path);
					m_bounds = Rectangle.Round(path.GetBounds());
				}
			}
			else if (shape == "rect")
			{
				string[] values = coords.Split(',');
				Rectangle rect = Rectangle.FromLTRB(
					int.Parse(values[0]),
					int.Parse(values[1]),
					int.Parse(values[2]),
					int.Parse(values[3]));
				m_region = new Region(rect);
				m_bounds = rect;
			}
			else if (shape == "poly")
			{
				string[] values = coords.Split(',');
				// Coordinates come as x,y pairs, so there are half as many points as values.
				Point[] points = new Point[values.Length / 2];
				for (int i = 0, k = 0; i < values.Length; i += 2)
				{
					points[k++] = new Point(int.Parse(values[i]), int.Parse(values[i + 1]));
				}
				using (GraphicsPath path = new GraphicsPath())
				{
					path.AddPolygon(points);
					m_region = new Region(path);
					m_bounds = Rectangle.Round(path.GetBounds());
				}
			}
		}

		/// <summary>
		/// The middle of the area, in picture pixels.
		/// </summary>
		internal Point Center
		{
			// For example, bounds at 5,15 sized 10 by 10 give 10,20; integer division rounds odd
			// sizes down.
			get { return new Point(m_bounds.X + m_bounds.Width / 2, m_bounds.Y + m_bounds.Height / 2); }
		}

		internal bool IsPointInRegion(Point point)
		{
			return ((m_region != null) && (m_region.IsVisible(point)));
		}
	}
}
