/*
 * Holds an image paired with a color in a holder that cannot change after construction, and shows
 * such a pair in a picture box. The control displays only the image; the color is read only
 * through the holder's property.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessStatus
{
    public class ImageAndColorControl : PictureBox
    {
        public ImageAndColorControl() 
        {
            this.InitializeComponent();
        }

        public void SetImageAndColor(ImageAndColor imageAndColor)
        {
            this.Image = imageAndColor.Image;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }



        private void InitializeComponent()
        {

        }
    }

    
    public class ImageAndColor
    {
        private Image m_image;
        private Color m_color;

        public ImageAndColor(Image image, Color color)
        {
            // Only a null image or the default, unset Color value is rejected; no other check is
            // made.
            if ((image == null) || (color == new Color()))
                throw new Exception("Image or color have a null value");
            m_image = image;
            m_color = color;
        }

        public Color Color
        {
            get { return m_color; }
        }

        public Image Image
        {
            get { return m_image; }
        }
    }
}
