/*
 * Turns one image-map area, given as a shape name and a comma-separated coordinate list, into a
 * Region for hit-testing points on a rendered graph, keeping the area's name. Only circle, rect
 * and poly are understood; any other shape leaves no region.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.dot
{
	internal class Mapping
	{
		string m_Name;

		internal string Name
		{
			get { return m_Name; }
		}

		Region m_region;

		internal Mapping()
		{
		}

		internal Mapping(string shape, string name, string title, string coords)
		{
			m_Name = name;

			// Circle coords are centre x, centre y and radius: 50,40,10 gives an ellipse in a 20
			// by 20 box from (40,30).
			if (shape == "circle")
			{
				var arrCoord = coords.Split(',');
				int radius = Math.Abs(int.Parse(arrCoord[2]));
				Point center = new Point(int.Parse(arrCoord[0]), int.Parse(arrCoord[1]));

				using (var gp =  new GraphicsPath())
				{
					gp.AddEllipse(center.X - radius, center.Y - radius, radius * 2, radius * 2);
					m_region = new Region(gp);
				}
			}
			else if (shape == "rect")
			{
				var arrCoord = coords.Split(',');
				// Rect coords are left, top, right, bottom: 1,2,11,22 gives a 10 by 20 rectangle.
				Rectangle rect = Rectangle.FromLTRB(int.Parse(arrCoord[0]), int.Parse(arrCoord[1]), int.Parse(arrCoord[2]), int.Parse(arrCoord[3]));
				m_region = new Region(rect);
			}
			else if (shape == "poly")
			{
				var arrCoord = coords.Split(',');
				Point[] points = new Point[arrCoord.Length / 2];
				// Coords are read as x,y pairs, so 0,0,10,0,5,8 gives a three-point polygon.
				for (int i = 0, j = 0; i < arrCoord.Length; i += 2)
				{
					points[j++] = new Point(int.Parse(arrCoord[i]), int.Parse(arrCoord[i + 1]));
				}

				using (var gp =  new GraphicsPath())
				{
					gp.AddPolygon(points);
					m_region = new Region(gp);
				}
			}
		}

		internal bool IsPointInRegion(Point point)
		{
			// With no region, from the parameterless constructor or an unknown shape, no point
			// counts as inside.
			if (m_region != null)
			{
				return m_region.IsVisible(point);
			}
			else
			{
				return false;
			}
		}
	}
}
