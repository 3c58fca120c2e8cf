using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.Controls.Trend
{
    /// <summary>Fonts, pens, brushes and images shared by the graph and the legend.</summary>
    public static class TrendDrawing
    {
        public static readonly Font Font = new Font("Arial", 8.25F);
        public static readonly Font TitleFont = new Font("Arial", 9.75F, FontStyle.Bold);
        public static readonly Brush BrushBlack = new SolidBrush(Color.Black);
        public static readonly Pen PenLightGray = new Pen(Color.LightGray);
        public static readonly Pen PenGray = new Pen(Color.Gray);

        /// <summary>An image embedded in this library under Resources (e.g. "critical.bmp").</summary>
        public static Image LoadImage(string name)
        {
            using (System.IO.Stream stream = typeof(TrendDrawing).Assembly.GetManifestResourceStream(typeof(TrendDrawing), "Resources." + name))
            {
                return new Bitmap(Image.FromStream(stream));
            }
        }
    }

    public enum PlayMode
    {
        Play
    }
}
