// Stand-in for OxyPlot.WindowsForms' PngExporter: the picture is rendered by OxyPlot.SkiaSharp's
// exporter (served); Background fills a model that has no background of its own.
using System.IO;

namespace OxyPlot.WindowsForms
{
    public class PngExporter
    {
        public int Width { get; set; } = 700;
        public int Height { get; set; } = 400;
        public OxyColor Background { get; set; } = OxyColors.White;

        public void Export(IPlotModel model, Stream stream)
        {
            PlotModel plotModel = model as PlotModel;
            OxyColor background = plotModel != null ? plotModel.Background : OxyColors.Undefined;
            if (plotModel != null && background.IsInvisible())
                plotModel.Background = Background;
            try
            {
                new OxyPlot.SkiaSharp.PngExporter { Width = Width, Height = Height }.Export(model, stream);
            }
            finally
            {
                if (plotModel != null)
                    plotModel.Background = background;
            }
        }
    }
}
