// Stand-in for OxyPlot.WindowsForms' PlotView (the library is not served): a WinForms control that
// holds a PlotModel and keeps it updated; the plot itself is not drawn.
using System.Windows.Forms;

namespace OxyPlot.WindowsForms
{
    public class PlotView : Control, IPlotView
    {
        private readonly IPlotController _controller = new PlotController();
        private PlotModel _model;

        public PlotModel Model
        {
            get { return _model; }
            set
            {
                if (_model == value)
                    return;
                if (_model != null)
                    ((IPlotModel)_model).AttachPlotView(null);
                _model = value;
                if (_model != null)
                {
                    ((IPlotModel)_model).AttachPlotView(this);
                    InvalidatePlot(true);
                }
            }
        }

        public Cursor PanCursor { get; set; }
        public Cursor ZoomHorizontalCursor { get; set; }
        public Cursor ZoomRectangleCursor { get; set; }
        public Cursor ZoomVerticalCursor { get; set; }

        public PlotModel ActualModel => Model;

        Model IView.ActualModel => Model;

        public IController ActualController => _controller;

        public OxyRect ClientArea => new OxyRect(0, 0, ClientSize.Width, ClientSize.Height);

        public void InvalidatePlot(bool updateData = true)
        {
            PlotModel model = Model;
            if (model != null)
            {
                lock (model.SyncRoot)
                    ((IPlotModel)model).Update(updateData);
            }
            Invalidate();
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
