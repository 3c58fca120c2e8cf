using System;
namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary
{
    public class TimeSegmentControl : System.Windows.Forms.Control
    {
        public event EventHandler<TimeSegmentEventArgs> SelectedTimeSegmentChanged;

        private System.Drawing.Drawing2D.LinearGradientBrush m_leftLinearBrush;
        private System.Drawing.Drawing2D.LinearGradientBrush m_rightLinearBrush;
        protected System.Drawing.Drawing2D.LinearGradientBrush m_fillBrush;
        private System.Drawing.Brush m_fontBrush;
        private DateTime m_start;
        private DateTime m_end;
        private double m_ticksPerPixel;
        private System.Drawing.Drawing2D.GraphicsPath m_leftMarker;
        private System.Drawing.Drawing2D.GraphicsPath m_rightMarker;
        private SegmentSelected m_selectedObject;
        private int m_clickPosition;

        private string m_timeFormatString = "G";
        private double m_height = 35;
        private double m_startX = 20;
        private double m_startY = 15;
        private double m_innerHeigt = 31;
        private double m_innerStartX = 17;

        public TimeSegmentControl()
        {
            SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
            SetDefaultValues();
            DoubleBuffered = true;
            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.Translate(25.0f, 0);
            RightMarker.Transform(matrix);
        }
        #region Properties

        public System.Drawing.Drawing2D.GraphicsPath LeftMarker
        {
            get
            {
                if (m_leftMarker == null)
                {
                    m_leftMarker = new System.Drawing.Drawing2D.GraphicsPath();
                    m_leftMarker.AddPolygon(new System.Drawing.Point[] {
                        new System.Drawing.Point(0,0),
                        new System.Drawing.Point(10,15),
                        new System.Drawing.Point(10,50),
                        new System.Drawing.Point(0,70),
                        new System.Drawing.Point(10,70),
                        new System.Drawing.Point(20,50),
                        new System.Drawing.Point(20,15),
                        new System.Drawing.Point(10,0)});
                }
                return m_leftMarker;
            }
        }

        public System.Drawing.Drawing2D.GraphicsPath RightMarker
        {
            get
            {
                if (m_rightMarker == null)
                {
                    m_rightMarker = new System.Drawing.Drawing2D.GraphicsPath();
                    m_rightMarker.AddPolygon(new System.Drawing.Point[] {
                        new System.Drawing.Point(10,0),
                        new System.Drawing.Point(00,15),
                        new System.Drawing.Point(00,50),
                        new System.Drawing.Point(10,70),
                        new System.Drawing.Point(20,70),
                        new System.Drawing.Point(10,50),
                        new System.Drawing.Point(10,15),
                        new System.Drawing.Point(20,0)});
                }
                return m_rightMarker;
            }
        }

        public System.Drawing.Drawing2D.LinearGradientBrush LeftLinearBrush
        {
            get
            {
                if (m_leftLinearBrush == null)
                {
                    System.Drawing.RectangleF rect = m_leftMarker.GetBounds();
                    m_leftLinearBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, System.Drawing.Color.LightGray, System.Drawing.Color.DarkGray, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
                }
                return m_leftLinearBrush;
            }
        }
        public System.Drawing.Drawing2D.LinearGradientBrush RightLinearBrush
        {
            get
            {
                if (m_rightLinearBrush == null)
                {
                    System.Drawing.RectangleF rect = m_rightMarker.GetBounds();
                    m_rightLinearBrush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, System.Drawing.Color.LightGray, System.Drawing.Color.DarkGray, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
                }
                return m_rightLinearBrush;
            }
        }

        public DateTime End { get { return m_end; } }

        public DateTime Start { get { return m_start; } }

        public DateTime LeftMarkerTime
        {
            get
            {
                System.Drawing.RectangleF rectangle = LeftMarker.GetBounds();
                return new System.DateTime((long)(m_start.Ticks + (m_ticksPerPixel * ((rectangle.X + rectangle.Width) - m_startX))));
            }
        }
        public DateTime RightMarkerTime
        {
            get
            {
                System.Drawing.RectangleF rectangle = RightMarker.GetBounds();
                return new System.DateTime((long)(m_start.Ticks + (m_ticksPerPixel * (rectangle.X - m_startX))));
            }
        }
        public void Databind(DateTime start, DateTime end)
        {
            if (start < end)
            {
                m_start = start;
                m_end = end;
                CalculateTimeToPixel();
            }
        }
        #endregion
        #region Helper methods
        protected System.Drawing.Drawing2D.LinearGradientBrush FillBrush
        {
            get
            {
                if (m_fillBrush == null)
                {
                    m_fillBrush = new System.Drawing.Drawing2D.LinearGradientBrush(ClientRectangle, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.Green, System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal);
                }
                return m_fillBrush;
            }
        }

        public System.Drawing.Brush FontBrush
        {
            get
            {
                if (m_fontBrush == null)
                {
                    m_fontBrush = new System.Drawing.SolidBrush(this.ForeColor);
                }
                return m_fontBrush;
            }
        }

        public override System.Drawing.Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                m_fontBrush = null;
                base.ForeColor = value;
            }
        }

        #endregion

        #region Event methods

        private bool m_moveOnClick;
        public bool MoveOnClick
        {
            get { return m_moveOnClick; }
            set { m_moveOnClick = value; }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            m_height = 35;
            m_startX = 20.0f;
            m_startY = 15.0f;
            m_innerHeigt = 31.0f;
            m_innerStartX = 17.0f;

            m_fillBrush = null;
            m_rightLinearBrush = null;
            m_leftLinearBrush = null;
            m_leftMarker = null;
            m_rightMarker = null;

            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.Translate(25.0f, 0);
            RightMarker.Transform(matrix);

            matrix = new System.Drawing.Drawing2D.Matrix();
            float scale = (float)Height / 70.0f;
            matrix.Scale(scale, scale);

            LeftMarker.Transform(matrix);
            RightMarker.Transform(matrix);

            m_startX *= scale;
            m_startY *= scale;
            m_height *= scale;
            m_innerHeigt *= scale;
            m_innerStartX *= scale;
            CalculateTimeToPixel();
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {

            if (this.m_moveOnClick)
            {

                m_leftMarker = null;
                m_rightMarker = null;
                m_rightLinearBrush = null;
                m_leftLinearBrush = null;
                float scale = (float)Height / 70.0f;
                System.Drawing.RectangleF r = LeftMarker.GetBounds();
                int lengthOfLeftMarker = (int)((float)r.Width * scale);

                System.Drawing.Drawing2D.Matrix leftMatrix = new System.Drawing.Drawing2D.Matrix();
                System.Drawing.Drawing2D.Matrix rightMatrix = new System.Drawing.Drawing2D.Matrix();

                if (e.X > m_startX)
                {
                    leftMatrix.Translate((float)(e.X - lengthOfLeftMarker), 0);
                    rightMatrix.Translate((float)e.X, 0);
                }
                else
                {
                    leftMatrix.Translate((float)(this.m_startX - lengthOfLeftMarker), 0);
                    rightMatrix.Translate((float)this.m_startX, 0);
                }

                leftMatrix.Scale(scale, scale);
                rightMatrix.Scale(scale, scale);


                LeftMarker.Transform(leftMatrix);
                RightMarker.Transform(rightMatrix);
                this.m_selectedObject = SegmentSelected.Right;
                this.m_clickPosition = e.X;

                Invalidate();
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                System.Drawing.RectangleF search = RightMarker.GetBounds();
                if (search.Contains((float)e.X, (float)e.Y))
                {
                    this.m_selectedObject = SegmentSelected.Right;
                    this.m_clickPosition = e.X;
                }
                if (LeftMarker.GetBounds().Contains((float)e.X, (float)e.Y))
                {
                    this.m_selectedObject = SegmentSelected.Left;
                    this.m_clickPosition = e.X;
                }
            }
            base.OnMouseDown(e);
        }



        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (m_selectedObject != SegmentSelected.None)
            {
                FireSelectedTimeSegmentChanged();
            }
            this.m_selectedObject = SegmentSelected.None;
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (m_selectedObject != SegmentSelected.None)
                {
                    if (ClientRectangle.Contains(e.Location))
                    {
                        if (m_selectedObject == SegmentSelected.Left)
                        {
                            MoveMarker(e, SegmentSelected.Left);
                            m_leftLinearBrush = null;
                        }
                        if (m_selectedObject == SegmentSelected.Right)
                        {
                            MoveMarker(e, SegmentSelected.Right);
                            m_rightLinearBrush = null;
                        }

                        Invalidate();
                    }
                }
            }
        }

        private void MoveMarker(System.Windows.Forms.MouseEventArgs e, SegmentSelected selectedSegment)
        {
            System.Drawing.RectangleF leftRect = LeftMarker.GetBounds();
            System.Drawing.RectangleF rightRect = RightMarker.GetBounds();

            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            int deltaMovement = e.X - m_clickPosition;
            if (selectedSegment == SegmentSelected.Left)
            {
                if (deltaMovement + (leftRect.X + leftRect.Width) > rightRect.X)
                {
                    deltaMovement = (int)(rightRect.X - (leftRect.X + leftRect.Width));
                }
                else if (deltaMovement + leftRect.X < 0)
                {
                    deltaMovement = (int)(leftRect.X * -1);
                }
                matrix.Translate(deltaMovement, 0);
                LeftMarker.Transform(matrix);
            }
            else
            {
                if (deltaMovement + rightRect.X < leftRect.X + leftRect.Width)
                {
                    deltaMovement = (int)(leftRect.X + leftRect.Width - rightRect.X);
                }
                else if (deltaMovement + rightRect.X + rightRect.Width > Width)
                {
                    deltaMovement = (int)(Width - (rightRect.X + rightRect.Width));
                }

                matrix.Translate(deltaMovement, 0);
                RightMarker.Transform(matrix);
            }
            m_clickPosition = e.X;
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)m_startX, (int)m_startY, (int)(Width - (2 * m_startX)), (int)m_height);
            System.Windows.Forms.ControlPaint.DrawBorder3D(e.Graphics, rect, System.Windows.Forms.Border3DStyle.Sunken);

            System.Drawing.RectangleF leftRect = LeftMarker.GetBounds();
            System.Drawing.RectangleF rightRect = RightMarker.GetBounds();

            rect = new System.Drawing.Rectangle((int)(leftRect.X + leftRect.Width), (int)m_innerStartX, (int)(rightRect.X - leftRect.X - leftRect.Width + 1), (int)m_innerHeigt);
            if (rect.Width > 1 && rect.Height > 0)
            {
                e.Graphics.FillRectangle(FillBrush, rect);
            }
            DrawMarkers(e);
            DrawSelectedTimeToString(e);

        }
        #endregion

        #region Helpers


        private void DrawMarkers(System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.FillRegion(LeftLinearBrush, new System.Drawing.Region(LeftMarker));
            e.Graphics.DrawPath(System.Drawing.Pens.Black, m_leftMarker);

            e.Graphics.FillRegion(RightLinearBrush, new System.Drawing.Region(RightMarker));
            e.Graphics.DrawPath(System.Drawing.Pens.Black, m_rightMarker);
        }

        private void DrawSelectedTimeToString(System.Windows.Forms.PaintEventArgs e)
        {
            e.Graphics.DrawString(LeftMarkerTime.ToString(m_timeFormatString), Font, FontBrush, 0, 0);
            System.Drawing.SizeF size = e.Graphics.MeasureString(RightMarkerTime.ToString(m_timeFormatString), Font);
            e.Graphics.DrawString(RightMarkerTime.ToString(m_timeFormatString), Font, FontBrush, Width - size.Width - 2, Height - size.Height);
        }

        private void SetRegion(System.Drawing.Rectangle rect)
        {
            System.Drawing.Region newRegion = new System.Drawing.Region(LeftMarker);
            newRegion.Union(RightMarker);
            newRegion.Union(rect);

            System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix();
            matrix.Scale(1.1f, 1.1f);

            Region = newRegion;
        }
        #endregion

        #region TimeToPixel
        private void SetDefaultValues()
        {
            m_start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
            m_end = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
            CalculateTimeToPixel();
        }

        private void CalculateTimeToPixel()
        {
            double countPixel = Width - 2.0f * m_startX;
            long ticks = (m_end.Ticks - m_start.Ticks);
            this.m_ticksPerPixel = ticks / countPixel;
            if (m_end.Subtract(m_start).TotalDays >= 1.0)
            {
                m_timeFormatString = "G";
                return;
            }
            m_timeFormatString = "T";
        }

        private void FireSelectedTimeSegmentChanged()
        {
            if (SelectedTimeSegmentChanged != null)
            {
                this.SelectedTimeSegmentChanged(this, new TimeSegmentEventArgs(this.LeftMarkerTime, this.RightMarkerTime));
            }
        }
        #endregion
    }
}
