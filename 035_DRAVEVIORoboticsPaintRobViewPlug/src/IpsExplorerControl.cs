using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology.dot;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.CommStatus.IciTopology
{
    /// <summary>
    /// Shows the node/port graph that DotProcess renders from a DotStructure, and turns clicks and
    /// hovering on the image into node names through the image map of the same render.
    /// </summary>
    public class IpsExplorerControl : ControlBase
    {
        private readonly DotProcess _dotProcess;
        private readonly Panel _imagePanel;
        private readonly PictureBox _pictureBox;
        private readonly ToolStripButton _refreshButton;
        private readonly ToolStripLabel _statusLabel;
        private readonly Timer _hoverTimer;
        private Point _hoverPoint;

        public ToolStrip toolStrip1;

        public event EventHandler<DotEventArgs> DotObjectClicked;
        public event EventHandler<DotEventArgs> ShowToolTip;

        public IpsExplorerControl()
        {
            _dotProcess = new DotProcess();
            _dotProcess.OnNewImage += DotProcess_OnNewImage;
            _dotProcess.OnProgressUpdate += (message, done) => SetStatus(message);
            _dotProcess.OnProcessExit += SetStatus;

            _pictureBox = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize, Location = new Point(0, 0) };
            _pictureBox.MouseClick += PictureBox_MouseClick;
            _pictureBox.MouseMove += PictureBox_MouseMove;
            _imagePanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
            _imagePanel.Controls.Add(_pictureBox);

            _refreshButton = new ToolStripButton("Refresh");
            _refreshButton.Click += (s, e) => _dotProcess.DrawImage();
            _statusLabel = new ToolStripLabel();
            toolStrip1 = new ToolStrip(_refreshButton, _statusLabel) { Name = "toolStrip1" };

            // Hovering is reported once the pointer has rested on the image for a moment.
            _hoverTimer = new Timer { Interval = 500 };
            _hoverTimer.Tick += HoverTimer_Tick;

            Controls.Add(_imagePanel);
        }

        public bool Active
        {
            get { return _dotProcess.Active; }
            set { _dotProcess.Active = value; }
        }

        public DotProcess.GraphGenTool GraphGenToolAlgo
        {
            get { return _dotProcess.GraphGenToolAlgo; }
            set { _dotProcess.GraphGenToolAlgo = value; }
        }

        public DotProcess.GraphPicType GraphicType
        {
            get { return _dotProcess.GraphicType; }
            set { _dotProcess.GraphicType = value; }
        }

        /// <summary>
        /// Sets the structure the graph is made from and renders it at once; null leaves the graph
        /// empty until a new structure is set.
        /// </summary>
        public void SetDotCreator(DotStructure dotStructure)
        {
            _dotProcess.SetDotCreator(dotStructure);
            if (dotStructure != null)
            {
                _dotProcess.DrawImage();
            }
            else
            {
                this.BeginInvokeCheckDisposed(() => _pictureBox.Image = null);
            }
        }

        private void DotProcess_OnNewImage(Image image)
        {
            // DotProcess disposes its image on the next render, so the control shows a copy.
            var copy = new Bitmap(image);
            this.BeginInvokeCheckDisposed(() =>
            {
                var old = _pictureBox.Image;
                _pictureBox.Image = copy;
                if (old != null)
                {
                    old.Dispose();
                }
            });
        }

        private void SetStatus(string message)
        {
            this.BeginInvokeCheckDisposed(() => _statusLabel.Text = message);
        }

        private void PictureBox_MouseClick(object sender, MouseEventArgs e)
        {
            string name = _dotProcess.PointToIpsDeviceName(e.Location);
            if (!string.IsNullOrEmpty(name) && DotObjectClicked != null)
            {
                DotObjectClicked(this, new DotEventArgs(name, e.Location));
            }
        }

        private void PictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            OnMouseMove(e);
            _hoverPoint = e.Location;
            _hoverTimer.Stop();
            _hoverTimer.Start();
        }

        private void HoverTimer_Tick(object sender, EventArgs e)
        {
            _hoverTimer.Stop();
            string name = _dotProcess.PointToIpsDeviceName(_hoverPoint);
            if (!string.IsNullOrEmpty(name) && ShowToolTip != null)
            {
                var point = PointToClient(_pictureBox.PointToScreen(_hoverPoint));
                ShowToolTip(this, new DotEventArgs(name, point));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _hoverTimer.Dispose();
                _dotProcess.Dispose();
                toolStrip1.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
