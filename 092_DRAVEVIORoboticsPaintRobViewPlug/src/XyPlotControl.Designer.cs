namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer
{
    using System;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Linq;
    using DRAVEVIO.Robotics.Paint.RobView.Database.SignalLog;
    using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
    using OxyPlot;
    using OxyPlot.Axes;
    using OxyPlot.Series;
    using OxyPlot.WindowsForms;
    using System.Threading.Tasks;
    using System.Data.SqlClient;
    using System.Data.Entity.Core;
    using System.IO;
    using DRAVEVIO.Robotics.Paint.RobView.Plugin.SignalAnalyzer.GraphControl;

    public partial class XyPlotControl
    {
        /// <summary>
        /// Updates the data.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        internal void UpdateData(DateTime start, DateTime end)
        {
            this._start = start;
            this._end = end;
            this.BeginInvokeCheckDisposed(() =>
            {
                this.chkHighlight.Checked = false;
                using (var entities = new SignalLogContext())
                {
                    var log = this.GetCurrentLog(entities);
                    var oldCol = this.cmbColor.SelectedItem as Item;
                    var oldY = this.cmbY.SelectedItem as Item;
                    var oldX = this.cmbX.SelectedItem as Item;
                    this.cmbColor.Items.Clear();
                    this.cmbY.Items.Clear();
                    this.cmbX.Items.Clear();
                    if (log == null)
                    {
                        return;
                    }

                    foreach (var sig in log.Signal)
                    {
                        this.cmbColor.Items.Add(new Item(sig.Name, sig.SignalId));
                        this.cmbX.Items.Add(new Item(sig.Name, sig.SignalId));
                        this.cmbY.Items.Add(new Item(sig.Name, sig.SignalId));
                        if (oldCol != null && oldCol.signalName == sig.Name)
                        {
                            this.cmbColor.SelectedIndex = this.cmbColor.Items.Count - 1;
                        }

                        if (oldY != null && oldY.signalName == sig.Name)
                        {
                            this.cmbY.SelectedIndex = this.cmbY.Items.Count - 1;
                        }

                        if (oldX != null && oldX.signalName == sig.Name)
                        {
                            this.cmbX.SelectedIndex = this.cmbX.Items.Count - 1;
                        }
                    }
                }

                Task.Run(() =>
                {
                    this.GetData();
                });
            });
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        private void GetData()
        {
            int idX = -1, idY = -1, idCol = -1;
            this.InvokeIfNeeded(() =>
                {
                    try
                    {
                        if (this.cmbColor.SelectedItem != null)
                        {
                            idCol = ((Item)this.cmbColor.SelectedItem).signalId;
                        }

                        if (this.cmbX.SelectedItem != null)
                        {
                            idX = ((Item)this.cmbX.SelectedItem).signalId;
                        }

                        if (this.cmbY.SelectedItem != null)
                        {
                            idY = ((Item)this.cmbY.SelectedItem).signalId;
                        }
                    }
                    catch (Exception e)
                    {
                        PluginAPI.Logger.Internal.LogExceptionAsDebug(e);
                    }
                });
            
            if (idX == -1 || idY == -1)
            {
                this.BeginInvokeCheckDisposed(() =>
                {
                    this.plotView.Model = null;
                });
                return;
            }

            this.GetDataFromDb(idX, idY, idCol, false);
        }

        private void GetDataFromDb(int idX, int idY, int idCol, bool retry)
        {
            using (var entities = new SignalLogContext())
            {
                var log = this.GetCurrentLog(entities);
                var end = (log.End != null && log.End.Value < this._end.Ticks) ? DateTime.FromBinary(log.End.Value) : this._end;

                try
                {
                    List<TimeAndValue> valuesx = null, valuesy = null, valuesColor = null;

                    var fx = log.Signal.FirstOrDefault(x => x.SignalId == idX);
                    valuesx = fx.GetValues(log, this._start, end);
                    var fy = log.Signal.FirstOrDefault(x => x.SignalId == idY);
                    valuesy = fy.GetValues(log, this._start, end);
                    if (idCol != -1)
                    {
                        var fc = log.Signal.FirstOrDefault(x => x.SignalId == idCol);
                        valuesColor = fc.GetValues(log, this._start, end);
                    }

                    this.BeginInvokeCheckDisposed(() =>
                    {
                        this.DrawGraph(valuesx, valuesy, valuesColor, this._start, end);
                    });
                }
                catch (EntityCommandCompilationException e)
                {
                    PluginAPI.Logger.Internal.LogExceptionAsDebug(e);
                    if (retry)
                    {
                        return;
                    }

                    var sqlException = e.InnerException as SqlException;
                    if (sqlException != null && sqlException.Number == -2)
                    {
                        try
                        {
                            this.GetDataFromDb(idX, idY, idCol, true);
                        }
                        catch (SqlException exs)
                        {
                            PluginAPI.Logger.Internal.LogExceptionAsDebug(exs);
                        }
                    }
                }
                catch (SqlException ex)
                {
                    PluginAPI.Logger.Internal.LogExceptionAsDebug(ex);
                }
            }
        }

        /// <summary>
        /// Draws the graph.
        /// </summary>
        /// <param name="valuesx">The values.</param>
        /// <param name="valuesy">The values.</param>
        /// <param name="valuesColor">Color of the values.</param>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        private void DrawGraph(List<TimeAndValue> valuesx, List<TimeAndValue> valuesy, List<TimeAndValue> valuesColor, DateTime start, DateTime end)
        {
            if (valuesx.Count == 0 || valuesy.Count == 0)
            {
                this.plotView.Model = null;
                return;
            }

            this.plotView.SuspendLayout();
            var pm = new PlotModel
            {
                Title = string.Empty,
                Subtitle = string.Empty,
                PlotType = PlotType.XY,
                Background = OxyColors.White,
            };
            valuesx.Max(x => x.Value);
            valuesy.Max(x => x.Value);
            pm.Axes.Add(new LinearAxis()
            {
                Position = AxisPosition.Bottom,
                MajorGridlineStyle = LineStyle.Dot,
                Title = ((Item)this.cmbX.SelectedItem).signalName,
                Maximum = valuesx.Max(x => x.Value) + 10,
                Minimum = valuesx.Min(x => x.Value) - 10
            });
            pm.Axes.Add(new LinearAxis()
            {
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Dot,
                Title = ((Item)this.cmbY.SelectedItem).signalName,
                Maximum = valuesy.Max(x => x.Value) + 10,
                Minimum = valuesy.Min(x => x.Value) - 10
            });

            var ss = new ScatterSeries()
            {
                MarkerType = MarkerType.Circle
            };
            var samples = (int)(end - start).TotalMilliseconds / 16;
            var xResample = this.ToArray(valuesx, samples, start);
            var yResample = this.ToArray(valuesy, samples, start);
            double[] colorResample = null;
            if (valuesColor != null)
            {
                colorResample = this.ToArray(valuesColor, samples, end);
            }

            for (var i = 0; i < xResample.Length; i++)
            {
                if ((colorResample != null && colorResample.Length <= i) || yResample.Length <= i)
                {
                    PluginAPI.Logger.Internal.LogDebugMessage("XYPLOT", "xResample: {0}, yResample:{1}, cResample:{2}", xResample.Length, yResample.Length, colorResample == null ? 0 : colorResample.Length);
                    break;
                }

                if (colorResample != null)
                {
                    ss.Points.Add(new ScatterPoint(xResample[i], yResample[i], size: 2, value: colorResample[i]));
                }
                else
                {
                    ss.Points.Add(new ScatterPoint(xResample[i], yResample[i], size: 2, value: 1));
                }
            }

            if (colorResample != null)
            {
                ss.TrackerFormatString = "{0}\n{1}: {2}\n{3}: {4}\n{5}: {6}";
                pm.PlotMargins = new OxyThickness(double.NaN, double.NaN, 100, double.NaN);
            }
            else
            {
                ss.TrackerFormatString = "{0}\n{1}: {2}\n{3}: {4}";
                pm.PlotMargins = new OxyThickness(double.NaN, double.NaN, double.NaN, double.NaN);
            }

            pm.Series.Add(ss);
            if (colorResample != null)
            {
                pm.Axes.Add(new LinearColorAxis()
                {
                    Position = AxisPosition.Right,
                    ClipTitle = false,
                    Title = ((Item)this.cmbColor.SelectedItem).signalName,
                    Palette = OxyPalettes.Jet(200)
                });
            }

            if (this.chkHighlight.Checked)
            {
                var hl = new LineSeries()
                {
                    StrokeThickness = 0.5,
                    Color = OxyColor.FromAColor(100, OxyColor.FromRgb(0, 0, 100))
                };
                samples = (int)(end - start).TotalMilliseconds / 16;
                xResample = this.ToArray(valuesx, samples, start);
                yResample = this.ToArray(valuesy, samples, start);
                colorResample = null;
                if (valuesColor != null)
                {
                    colorResample = this.ToArray(valuesColor, samples, end);
                }

                for (var i = 0; i < xResample.Length; i++)
                {
                    if ((colorResample != null && colorResample.Length <= i) || yResample.Length <= i)
                    {
                        PluginAPI.Logger.Internal.LogDebugMessage("XYPLOT", "xResample: {0}, yResample:{1}, cResample:{2}", xResample.Length, yResample.Length, colorResample == null ? 0 : colorResample.Length);
                        break;
                    }

                    if (colorResample != null)
                    {
                        hl.Points.Add(new DataPoint(xResample[i], yResample[i]));
                    }
                }

                pm.Series.Insert(0, hl);
            }

            this.plotView.Model = pm;
            this.plotView.ResumeLayout();
        }

        private void SetMinMax(double min, double max, int axisNum)
        {
            if (axisNum == 0)
            {
                this.plotView.Model.Axes[axisNum].Minimum = min;
                this.plotView.Model.Axes[axisNum].Maximum = max;
            }

            if (axisNum == 1)
            {
                this.plotView.Model.Axes[axisNum].Minimum = min;
                this.plotView.Model.Axes[axisNum].Maximum = max;
            }

            if (this.plotView.Model.Axes.Count > 2 && axisNum == 2)
            {
                this.plotView.Model.Axes[axisNum].Minimum = min;
                this.plotView.Model.Axes[axisNum].Maximum = max;
            }
        }

        private double[] ToArray(List<TimeAndValue> valuesx, int samples, DateTime start)
        {
            return valuesx.Select(x => x.Value).ToArray();
        }

        private Log GetCurrentLog(SignalLogContext entities)
        {
            var log = entities.Log.OrderByDescending(x => x.LogId).FirstOrDefault();
            if (log != null && !SignalLogBrokerFactory.Current.LogRunning)
            {
                if (log.End == null)
                {
                    log.Close();
                    entities.SaveChanges();
                    entities.Entry(log).Collection(l => l.Signal).Load();
                }
            }

            return log;
        }

        internal void ExportPng(string file)
        {
            var ms = new MemoryStream();
            var pe = new PngExporter { Width = 1920, Height = 1920, Background = OxyColors.White };
            pe.Export(this.plotView.Model, ms);
            File.WriteAllBytes(file, ms.ToArray());
        }

        private void btnMinMax_Click(object sender, EventArgs e)
        {
            if (this.plotView.Model != null && this.plotView.Model.Axes.Count == 3)
            {
                var mf = new MinMaxForm();
                mf.StartPosition = FormStartPosition.CenterParent;
                mf.Min = double.IsNaN(this.plotView.Model.Axes[2].Minimum) ? this.plotView.Model.Axes[2].ActualMinimum : this.plotView.Model.Axes[2].Minimum;
                mf.Max = double.IsNaN(this.plotView.Model.Axes[2].Maximum) ? this.plotView.Model.Axes[2].ActualMaximum : this.plotView.Model.Axes[2].Maximum;
                if (mf.ShowDialog(this) == DialogResult.OK)
                {
                    this.plotView.Model.Axes[2].Minimum = mf.Min;
                    this.plotView.Model.Axes[2].Maximum = mf.Max;
                    this.plotView.Model.InvalidatePlot(false);
                }
            }
        }

        public void ShowHelp()
        {
        }
    }
}
