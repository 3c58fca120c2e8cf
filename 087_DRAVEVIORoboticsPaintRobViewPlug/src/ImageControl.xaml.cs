using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.IpsExplorer
{
    /// <summary>
    /// Shows the graph picture of the explorer: zoom by steps, pan, fit to the view, centre on a
    /// point of the picture, print or save what is visible, and report where the mouse rests.
    /// </summary>
    public partial class ImageControl : UserControl, IDisposable
    {
        public delegate void MouseHovering(int cursorX, int cursorY);
        public delegate void ZoomChanged(double zoomFactor);

        /// <summary>Raised when the mouse has rested on the picture; the point is in picture pixels.</summary>
        public event MouseHovering OnMouseHovering;
        public event ZoomChanged OnZoomChanged;

        private const double ZoomStep = 1.25;
        private readonly DispatcherTimer _hoverTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(600) };
        private Point _hoverPoint;

        public ImageControl()
        {
            InitializeComponent();
            AllowImageInitialization = true;
            _hoverTimer.Tick += hoverTimer_Tick;
        }

        /// <summary>Whether the picture takes the keyboard focus.</summary>
        public bool AllowFocus
        {
            get { return Focusable; }
            set { Focusable = value; }
        }

        /// <summary>True while a new picture is being loaded.</summary>
        public bool Busy { get; private set; }

        /// <summary>When set, the next picture is fitted to the view; otherwise it keeps the zoom and position.</summary>
        public bool AllowImageInitialization { get; set; }

        public double Zoom => scale.ScaleX;

        public void SetImage(Stream stream)
        {
            Busy = true;
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                image.Source = bitmap;
                image.Width = bitmap.PixelWidth;
                image.Height = bitmap.PixelHeight;
                if (AllowImageInitialization)
                {
                    AllowImageInitialization = false;
                    ZoomReset();
                }
            }
            finally
            {
                Busy = false;
            }
        }

        public void UnsetImage()
        {
            image.Source = null;
            AllowImageInitialization = true;
        }

        public void ZoomIn(double steps)
        {
            ZoomAroundCenter(Math.Pow(ZoomStep, steps));
        }

        public void ZoomOut(double steps)
        {
            ZoomAroundCenter(Math.Pow(ZoomStep, -steps));
        }

        /// <summary>Fits the whole picture into the view and centres it.</summary>
        public void ZoomReset()
        {
            if (image.Source == null || image.Width <= 0 || image.Height <= 0 || canvas.ActualWidth <= 0 || canvas.ActualHeight <= 0)
            {
                SetZoom(1.0);
                translate.X = translate.Y = 0;
                return;
            }
            double zoom = Math.Min(canvas.ActualWidth / image.Width, canvas.ActualHeight / image.Height);
            SetZoom(zoom);
            translate.X = (canvas.ActualWidth - image.Width * zoom) / 2;
            translate.Y = (canvas.ActualHeight - image.Height * zoom) / 2;
        }

        public void PanDistance(Vector distance)
        {
            translate.X -= distance.X;
            translate.Y -= distance.Y;
            HideCenterMarker();
        }

        /// <summary>Moves the picture so the given picture point sits in the middle of the view, marked.</summary>
        public void SetDisplayCenterFromImagePoint(Point imagePoint)
        {
            translate.X = canvas.ActualWidth / 2 - imagePoint.X * scale.ScaleX;
            translate.Y = canvas.ActualHeight / 2 - imagePoint.Y * scale.ScaleY;
            Canvas.SetLeft(centerMarker, canvas.ActualWidth / 2 - centerMarker.Width / 2);
            Canvas.SetTop(centerMarker, canvas.ActualHeight / 2 - centerMarker.Height / 2);
            centerMarker.Visibility = Visibility.Visible;
        }

        public void HideCenterMarker()
        {
            centerMarker.Visibility = Visibility.Collapsed;
        }

        public void PrintVisible()
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintVisual(canvas, "IPS Explorer");
            }
        }

        /// <summary>Saves what the view shows as a PNG picture; the user picks the file.</summary>
        public void SaveVisibleToFile(string defaultFileName)
        {
            var dialog = new SaveFileDialog { FileName = defaultFileName, DefaultExt = ".png", Filter = "PNG picture (*.png)|*.png" };
            if (dialog.ShowDialog() != true || canvas.ActualWidth < 1 || canvas.ActualHeight < 1)
            {
                return;
            }
            var bitmap = new RenderTargetBitmap((int)canvas.ActualWidth, (int)canvas.ActualHeight, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(canvas);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (var file = File.Create(dialog.FileName))
            {
                encoder.Save(file);
            }
        }

        public void Dispose()
        {
            _hoverTimer.Stop();
            image.Source = null;
        }

        private void ZoomAroundCenter(double factor)
        {
            double centerX = canvas.ActualWidth / 2, centerY = canvas.ActualHeight / 2;
            translate.X = centerX - (centerX - translate.X) * factor;
            translate.Y = centerY - (centerY - translate.Y) * factor;
            SetZoom(scale.ScaleX * factor);
            HideCenterMarker();
        }

        private void SetZoom(double zoom)
        {
            scale.ScaleX = scale.ScaleY = zoom;
            OnZoomChanged?.Invoke(zoom);
        }

        private void canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (AllowImageInitialization && image.Source != null)
            {
                AllowImageInitialization = false;
                ZoomReset();
            }
        }

        private void image_MouseMove(object sender, MouseEventArgs e)
        {
            _hoverPoint = e.GetPosition(image);
            _hoverTimer.Stop();
            _hoverTimer.Start();
        }

        private void image_MouseLeave(object sender, MouseEventArgs e)
        {
            _hoverTimer.Stop();
        }

        private void hoverTimer_Tick(object sender, EventArgs e)
        {
            _hoverTimer.Stop();
            OnMouseHovering?.Invoke((int)_hoverPoint.X, (int)_hoverPoint.Y);
        }
    }
}
