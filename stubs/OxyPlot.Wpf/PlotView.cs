// Stand-in for OxyPlot.Wpf's PlotView (the library is not served): a WPF element that holds a
// PlotModel and keeps it updated; the plot itself is not drawn.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using OxyPlot;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(PlotModel), typeof(PlotView),
                new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((PlotModel)e.OldValue, (PlotModel)e.NewValue)));

        private readonly IPlotController _controller = new PlotController();

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        private void OnModelChanged(PlotModel oldModel, PlotModel newModel)
        {
            if (oldModel != null)
                ((IPlotModel)oldModel).AttachPlotView(null);
            if (newModel != null)
            {
                ((IPlotModel)newModel).AttachPlotView(this);
                InvalidatePlot(true);
            }
        }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        public IController ActualController => _controller;

        public OxyRect ClientArea => new OxyRect(0, 0, ActualWidth, ActualHeight);

        public void InvalidatePlot(bool updateData = true)
        {
            PlotModel model = Model;
            if (model != null)
            {
                lock (model.SyncRoot)
                    ((IPlotModel)model).Update(updateData);
            }
        }

        public void HideTracker()
        {
        }

        public void HideZoomRectangle()
        {
        }

        public void SetClipboardText(string text)
        {
            Clipboard.SetText(text);
        }

        public void SetCursorType(CursorType cursorType)
        {
        }

        public void ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        public void ShowZoomRectangle(OxyRect rectangle)
        {
        }
    }
}
