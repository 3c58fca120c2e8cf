/*
 * Scales pixel sizes by the screen's horizontal DPI relative to 96, measured once in the static
 * constructor from a temporary control's graphics. At 144 DPI, Factor is 1.5 and Adjust(new
 * Point(10, 4)) gives (15, 6). SmallImageSize grows from 16x16 to 24x24, because small images are
 * scaled only when Factor exceeds 1.3.
 */
using System.Drawing;
using System.Windows.Forms;
namespace DRAVEVIO.Robotics.RobotStudio
{
    public static class DpiSupport
    {
        public static float Factor { get; private set; }

        static DpiSupport()
        {
            using (var control = new Control())
            {
                using (var g = control.CreateGraphics())
                {
                    Factor = g.DpiX / 96f;
                }
            }

            _smallImageSize = new Size(16, 16);
            if (Factor > 1.3f)
            {
                _smallImageSize.Width = (int)(SmallImageSize.Width * Factor);
                _smallImageSize.Height = (int)(SmallImageSize.Height * Factor);
            }
        }

        static Size _smallImageSize;
        public static Size SmallImageSize { get { return _smallImageSize; } }

        /// <summary>
        /// The offset damps the scaling, computed as val*(offset+Factor)/(offset+1). With Factor
        /// 1.5, val 20 and offset 1, the result is 20*2.5/2 = 25 instead of 30; offset 0 scales
        /// fully. The cast truncates.
        /// </summary>
        public static int Adjust(int val, float offset = 0f)
        {
            return (int)(val * (offset + Factor) / (offset + 1));
        }

        public static Point Adjust(Point pt)
        {
            return new Point((int)(pt.X * Factor), (int)(pt.Y * Factor));
        }

        public static Padding Adjust(Padding p)
        {
            return new Padding(
                Adjust(p.Left, 0), Adjust(p.Top, 0), Adjust(p.Right, 0), Adjust(p.Bottom, 0)
                );

        }

        /// <summary>
        /// Returns the size unchanged when Factor is at or below the threshold, so the default of 1
        /// leaves sizes alone at 96 DPI and below.
        /// </summary>
        public static Size Adjust(Size sz, float threshold = 1f)
        {
            if (Factor <= threshold)
                return sz;
            return new Size((int)(sz.Width * Factor), (int)(sz.Height * Factor));
        }
    }
}
