/*
 * Draws one group label rotated a quarter turn counterclockwise, centered in a strip given in the
 * 13.48 × 17.36 picture-unit space and scaled by the panel's current size. ALEDPanel calls
 * DrawString only while building its cached background.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel
{
  using System;
  using System.Drawing;
  using System.Drawing.Imaging;

  internal class ALEDPanelText
  {
    private double m_topY;
    private double m_bottomY;

    /// <summary>
    /// These defaults are overwritten by the constructor.
    /// </summary>
    private double m_leftX = 1;
    private double m_rightX = 1.63;
    private ALEDPanel m_aledPanel;
    private string m_text;
    private string m_textId;

    private const double OriginWidth = 385;
    private const double MaxFontSize = 8;

    private const Double PictureWidth = 13.48;
    private const Double PictureHeight = 17.36;


    public ALEDPanelText(double topY, double bottomY, double leftX, double rightX, string text, ALEDPanel aledPanel)
    {
      this.m_aledPanel = aledPanel;

      this.m_bottomY = bottomY;
      this.m_leftX = leftX;
      this.m_rightX = rightX;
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

    protected float LeftX
    {
      get
      {
        return (float)((this.m_leftX / ALEDPanelText.PictureWidth)) * this.m_aledPanel.Width;
      }
    }
    protected float RightX
    {
      get
      {
        return (float)((this.m_rightX / ALEDPanelText.PictureWidth)) * this.m_aledPanel.Width;
      }
    }

    protected float TopY
    {
      get
      {
        return (float)((this.m_topY / ALEDPanelText.PictureHeight)) * this.m_aledPanel.Height;
      }
    }

    protected float BottomY
    {
      get
      {
        return (float)(this.m_bottomY / ALEDPanelText.PictureHeight) * this.m_aledPanel.Height;
      }
    }

    internal void DrawString(Graphics graphics)
    {

      // Font size follows width as (int)(8 × Width/385).
      Font font = new Font(this.m_aledPanel.Font.FontFamily, (float)(this.CalculateFontSize()));

      SizeF textSize = graphics.MeasureString(this.m_text, font);
      RectangleF rectangle = new RectangleF(this.CalculateXPositionText(ref textSize), this.CalculateYPositionText(ref textSize), textSize.Width, textSize.Height);
      // Moves the origin to the text's start and rotates so the text runs upward from there;
      // ResetTransform afterwards leaves the shared Graphics untransformed for the items drawn
      // next.
      graphics.TranslateTransform(rectangle.Left, rectangle.Top);
      graphics.RotateTransform(-90);
      graphics.DrawString(this.m_text, font, System.Drawing.Brushes.Black, new System.Drawing.RectangleF(0, 0, rectangle.Width, rectangle.Height));
      graphics.ResetTransform();
      font.Dispose();
    }

    private float CalculateYPositionText(ref SizeF textSize)
    {
      // After rotation the text's width is vertical, so starting half a width below the strip
      // center centers it: a 1.5–7.4 strip at height 493 spans 42.6 to 210.2 pixels, center 126.4,
      // so a 60-pixel text starts at 156.4.
      return (TopY + BottomY) / 2 + textSize.Width / 2;
    }

    private int CalculateFontSize()
    {
      return (int)(MaxFontSize * (this.m_aledPanel.Width / OriginWidth));
    }

    private float CalculateXPositionText(ref SizeF textSize)
    {
      // The rotated text's height extends to the right, so subtracting half of it centers the text
      // across the strip.
      return (LeftX + RightX) / 2 - textSize.Height / 2;
    }
  }
}
