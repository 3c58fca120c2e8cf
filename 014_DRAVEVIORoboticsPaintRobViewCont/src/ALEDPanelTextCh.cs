/*
 * Draws one channel header, unrotated, at its first x value and top y, taken from the 13.48 ×
 * 17.36 picture-unit space and scaled to the panel's current size. ALEDPanel calls DrawSignal
 * while building its cached background.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel
{
  using System;
  using System.Drawing;
  using System.Drawing.Imaging;

  internal class ALEDPanelTextCh
  {
    private double m_topY;
    private double m_bottomY;

    private double m_ch1X;
    private double m_ch2X;
    private ALEDPanel m_aledPanel;
    private string m_text;
    private string m_textId;

    private const double OriginWidth = 385;
    private const double MaxFontSize = 8;

    private const Double PictureWidth = 13.48;
    private const Double PictureHeight = 17.36;


    public ALEDPanelTextCh(double topY, double bottomY, double Ch1X, double Ch2X, string text, ALEDPanel aledPanel)
    {
      this.m_aledPanel = aledPanel;

      this.m_bottomY = bottomY;
      this.m_ch1X = Ch1X;
      this.m_ch2X = Ch2X;
      this.m_textId = text;
      this.m_topY = topY;
    }

    public string TextId
    {
      get { return this.m_textId; }
    }

    public string Text
    {
      get { return m_text; }
      set
      {
        this.m_text = value;
      }
    }
    protected float Ch1X
    {
      get
      {
        return (float)((this.m_ch1X / ALEDPanelTextCh.PictureWidth)) * this.m_aledPanel.Width;
      }
    }
    protected float Ch2X
    {
      get
      {
        return (float)((this.m_ch2X / ALEDPanelTextCh.PictureWidth)) * this.m_aledPanel.Width;
      }
    }

    protected float TopY
    {
      get
      {
        // Example: a top of 1.0 at height 493 gives about 28.4 pixels.
        return (float)((this.m_topY / ALEDPanelTextCh.PictureHeight)) * this.m_aledPanel.Height;
      }
    }

    protected float BottomY
    {
      get
      {
        return (float)(this.m_bottomY / ALEDPanelTextCh.PictureHeight) * this.m_aledPanel.Height;
      }
    }

    internal void DrawSignal(Graphics graphics)
    {
      // Clears any transform left on the shared Graphics so the header is placed in plain client
      // coordinates.
      graphics.ResetTransform();
      // Font size is (int)(8 × Width/385), as for the other labels.
      Font font = new Font(this.m_aledPanel.Font.FontFamily, (float)(this.CalculateFontSize()));

      SizeF textSize = graphics.MeasureString(this.Text, font);
      RectangleF rectangle = new RectangleF(this.Ch1X, this.TopY, textSize.Width, textSize.Height);
      graphics.DrawString(this.Text, font, System.Drawing.Brushes.Black, rectangle);
      font.Dispose();
    }

    private int CalculateFontSize()
    {
      return (int)(MaxFontSize * (this.m_aledPanel.Width / OriginWidth));
    }
  }
}
