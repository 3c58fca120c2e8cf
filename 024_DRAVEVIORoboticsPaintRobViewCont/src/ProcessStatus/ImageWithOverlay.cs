/*
 * A picture box that paints an optional overlay image over its normal picture. A large overlay is
 * stretched over the repainted area, and a smaller one is scaled into a cached 48 by 48 box near
 * the bottom-right corner.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    public class ImageWithOverlay : PictureBox
    {
        private Image m_overlayImage;
        private Rectangle m_overlayRectangle;

        public ImageWithOverlay()
        {
            InitializeComponent();
        }

        public Image OverlayImage
        {
            get { return m_overlayImage; }
            set { m_overlayImage = value; }
        }

        /// <summary>
        /// Computed on first use while the field is still empty, then kept, so later resizes or
        /// overlay changes do not move it. For a 200 by 100 control and a 48 by 48 overlay it
        /// starts at (151, 51), one pixel in from the edges. OnPaint reads it only when an overlay
        /// is set.
        /// </summary>
        private Rectangle OverlayRectangle
        {
            get
            {
                if (m_overlayRectangle == new Rectangle())
                {
                    m_overlayRectangle = new Rectangle(
                    new Point(this.Width - m_overlayImage.Width - 1, this.Height - m_overlayImage.Height - 1),
                    new System.Drawing.Size(48, 48));
                }
                return m_overlayRectangle;
            }
        }
        protected override void OnPaint(PaintEventArgs pe)
        {
            // The base paint draws the main image first, so the overlay ends up on top.
            base.OnPaint(pe);
            
            if (m_overlayImage != null)
                //If the overlay is at least as large as the picture, stretch it over the painted area...
                if ((m_overlayImage.Size.Height >= this.Size.Height) && (m_overlayImage.Size.Width >= this.Size.Width))
                    pe.Graphics.DrawImage(m_overlayImage, pe.ClipRectangle, 0, 0, m_overlayImage.Width, m_overlayImage.Height, GraphicsUnit.Pixel);
                else
                    //If not, draw it in a predefined place
                    pe.Graphics.DrawImage(m_overlayImage, OverlayRectangle, 0, 0, m_overlayImage.Width, m_overlayImage.Height, GraphicsUnit.Pixel);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {

        }
    }
}
