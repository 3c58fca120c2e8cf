/*
 * Draws a pareto chart with ZedGraph: one bar series per source showing counts for the first few
 * indices, plus a percentage line on a second Y axis fixed at 0–100. Databind stores the
 * collection, caps the point count and then builds axes and curves through ConfigureGraph.
 * ShowLegend, SetStack and SetCluster only change display settings on the already built pane, so
 * they assume Databind has run. Hovering a bar shows the message title for its index, and the
 * context menu is trimmed of several default entries.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using Rob = DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using ZedGraph;
using DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.Pareto;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.EventLogPareto.New
{
	public partial class ParetoGraphControl : UserControl
	{
		#region Constants and Fields

		private IParetoDataCollection m_paretoDataCollection;
		/// <summary>
		/// Number of points plotted per series, set by Databind to the index count capped at 10.
		/// Every converter reads this many entries, so each list from the collection must hold at
		/// least that many items.
		/// </summary>
		private int m_maxNumber = 10;

		/// <summary>
		/// Colors are assigned to sources by position; with 18 entries, a 19th source is not drawn
		/// and a warning is logged instead.
		/// </summary>
		private Color[] colors =
			{
				Color.Blue, Color.Red, Color.Purple, Color.RoyalBlue, Color.Green, Color.DarkGoldenrod, Color.Crimson,
				Color.Chocolate, Color.Aqua, Color.Black, Color.DarkGray, Color.DarkOrange, Color.DarkOrchid,
				Color.DarkSeaGreen, Color.DarkSalmon, Color.DarkViolet, Color.DeepPink, Color.DeepSkyBlue
			};

		#endregion Constants and Fields

		#region Constructor

		public ParetoGraphControl()
		{
			// Construction failures are logged and swallowed, so the control can exist with the
			// graph only partly configured.
			try
			{
				InitializeComponent();

				zedGraphControl.IsShowPointValues = true;
				zedGraphControl.IsEnableHZoom = false;
				zedGraphControl.IsEnableVZoom = false;
				zedGraphControl.PointValueEvent += zedGraphControl_PointValueEvent;
				zedGraphControl.ContextMenuBuilder += zedGraphControl_ContextMenuBuilder;
				ConfigureText();
			}
			catch (Exception ex)
			{
				Rob.Logger.Internal.LogException(ex);
			}
		}

		#endregion Constructor

		#region Methods

		public void Databind(IParetoDataCollection paretoDataCollection)
		{
			// Curves are cleared even for a null collection, leaving an empty graph while the
			// previous collection stays stored for tooltips.
			zedGraphControl.GraphPane.CurveList.Clear();
			if (paretoDataCollection != null)
			{
				m_paretoDataCollection = paretoDataCollection;

				// For example, 25 indices give 10 points and 4 indices give 4.
				m_maxNumber = m_paretoDataCollection.GetIndices().Count > 10
				              	? 10
				              	: m_paretoDataCollection.GetIndices().Count;
				ConfigureGraph();
				zedGraphControl.Invalidate();
			}
		}

		internal void ShowLegend(bool showLegend)
		{
			zedGraphControl.GraphPane.Legend.IsVisible = showLegend;
			// AxisChange recomputes the scales so the new layout is reflected before repainting.
			zedGraphControl.AxisChange();
			zedGraphControl.Invalidate();
		}

		internal void SetStack()
		{
			zedGraphControl.GraphPane.BarSettings.Type = BarType.Stack;
			zedGraphControl.AxisChange();
			zedGraphControl.Invalidate();
		}

		internal void SetCluster()
		{
			zedGraphControl.GraphPane.BarSettings.Type = BarType.Cluster;
			zedGraphControl.AxisChange();
			zedGraphControl.Invalidate();
		}

		private void ConfigureGraph()
		{
			GraphPane myPane = zedGraphControl.GraphPane;
			myPane.CurveList.Clear();
			ConfigureGraphAxis(myPane);
			AddCurveToGraph(myPane);
			zedGraphControl.AxisChange();
		}

		private void zedGraphControl_ContextMenuBuilder(ZedGraphControl sender, ContextMenuStrip menuStrip, Point mousePt,
		                                                ZedGraphControl.ContextMenuObjectState objState)
		{
			// Walks backwards so that removing an item does not shift the items still to be
			// visited.
			for (int i = menuStrip.Items.Count - 1; i >= 0; i--)
			{
				ToolStripMenuItem item = (ToolStripMenuItem) menuStrip.Items[i];
				if ((string) item.Tag == "set_default")
				{
					menuStrip.Items.Remove(item);
				}
				if ((string) item.Tag == "copy")
				{
					menuStrip.Items.Remove(item);
				}
				if ((string) item.Tag == "page_setup")
				{
					menuStrip.Items.Remove(item);
				}
				if ((string) item.Tag == "unzoom")
				{
					menuStrip.Items.Remove(item);
				}
				if ((string) item.Tag == "show_val")
				{
					menuStrip.Items.Remove(item);
				}
			}
		}

		private void ConfigureText()
		{
			GraphPane myPane = zedGraphControl.GraphPane;
			myPane.Legend.IsVisible = false;
			myPane.Title.Text = GetString("Event Log Pareto Analysis");
			myPane.XAxis.Title.Text = GetString("Message code");
			myPane.YAxis.Title.Text = GetString("Occurences");
			myPane.Y2Axis.Title.Text = GetString("Percentage of total message count");
		}

		/// <summary>
		/// Falls back to the untranslated id when the translation is null or empty, so titles are
		/// never blank.
		/// </summary>
		private string GetString(string id)
		{
			string temp = Rob.Localization.Translation.GetString(id);
			if (temp == null || temp.Length == 0)
			{
				return id;
			}
			return temp;
		}

		private void ConfigureGraphAxis(GraphPane myPane)
		{
			myPane.YAxis.Scale.Min = 0;

			myPane.Y2Axis.IsVisible = true;
			myPane.Y2Axis.Scale.Min = 0;
			myPane.Y2Axis.Scale.Max = 100;

			myPane.XAxis.Type = AxisType.Text;
			// Only the first m_maxNumber indices become category labels, in the collection's
			// order, matching the bar values below.
			myPane.XAxis.Scale.TextLabels = ConvertToStringArray(m_paretoDataCollection.GetIndices());

			myPane.XAxis.Scale.FontSpec.Angle = 90;
		}

		private string[] ConvertToStringArray(IList<int> iList)
		{
			string[] returnArr = new string[m_maxNumber];
			for (int i = 0; i < m_maxNumber; i++)
			{
				returnArr[i] = iList[i].ToString();
			}
			return returnArr;
		}

		private void AddCurveToGraph(GraphPane myPane)
		{
			AddMultipleGraphs(myPane);
			AddPercentageCurve(myPane);
		}

		private void AddMultipleGraphs(GraphPane myPane)
		{
			// Source i gets colors[i] and the error counts at position i, so sources and counts
			// must share the same ordering.
			for (int i = 0; i < m_paretoDataCollection.GetNumberOfSources(); i++)
			{
				if (i >= colors.Length)
				{
					Rob.Logger.Internal.LogWarningMessage("Pareto", "Could not add more graphs, not enough colors");
					return;
				}
				myPane.AddBar(m_paretoDataCollection.GetSource(i), null, ConvertToDoubleArray(m_paretoDataCollection.GetErrorCount(i)), colors[i]);
			}
		}

		private double[] ConvertToDoubleArray(IList<int> iList)
		{
			double[] returnArr = new double[m_maxNumber];
			for (int i = 0; i < m_maxNumber; i++)
			{
				returnArr[i] = iList[i];
			}
			return returnArr;
		}

		private double[] ConvertToDoubleArray(IList<double> iList)
		{
			double[] returnArr = new double[m_maxNumber];
			for (int i = 0; i < m_maxNumber; i++)
			{
				returnArr[i] = iList[i];
			}
			return returnArr;
		}


		private void AddPercentageCurve(GraphPane myPane)
		{
			// X values are null, so points sit at ordinal positions that line up with the text
			// categories of the X axis.
			LineItem myCurve = myPane.AddCurve("Percentage of total messages", null,
			                                   ConvertToDoubleArray(m_paretoDataCollection.GetPercentage()), Color.DarkKhaki,
			                                   SymbolType.Default);
			// Plotting on Y2 puts the percentages on the 0–100 scale set in ConfigureGraphAxis
			// rather than the count scale.
			myCurve.IsY2Axis = true;
			myCurve.Line.IsAntiAlias = true;
			myCurve.Line.IsSmooth = true;
		}

		private string zedGraphControl_PointValueEvent(ZedGraphControl sender, GraphPane pane, CurveItem curve, int iPt)
		{
			// Only bar points within the index range get a tooltip; points on the percentage line
			// return an empty string, as does any lookup that throws.
			if (curve as BarItem != null && iPt < m_paretoDataCollection.GetIndices().Count)
			{
				try
				{
					return m_paretoDataCollection.GetMesseageTitle(Convert.ToInt32(m_paretoDataCollection.GetIndices()[iPt]));
				}
				catch (Exception)
				{
					return "";
				}
			}
			return "";
		}

		#endregion Methods

		#region Print and Copy

		internal void Copy()
		{
			zedGraphControl.Copy(true);
		}

		internal void Print()
		{
			zedGraphControl.DoPrint();
		}

		#endregion
	}
}
