/*
 * Describes one LED row: its position in a 13.48 × 17.36 picture-unit space, its name, and up to
 * two LEDs bound to bits of a SignalStatus block. Every coordinate is scaled by the panel's
 * current Width or Height on each read, so drawing follows resizes without any recomputation.
 * ALEDPanel calls DrawString while building its cached background and DrawLED on every paint,
 * where the LED images are chosen from the bound status.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel
{
  using System;
  using System.Drawing;
  using DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel.Properties;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;

  internal class ALEDPanelSignal
  {
    /// <summary>
    /// Positions are in picture units; a negative m_ch2X marks a row with only one LED.
    /// </summary>
    private double m_topY;
    private double m_bottomY;
    private double m_ch1X;
    private double m_ch2X;
    private double m_signalTextX;
    private ALEDPanel m_aledPanel;
    private string m_textId;
    private string m_text;
    /// <summary>
    /// The current LED images persist between paints so that flashing can toggle them.
    /// </summary>
    private System.Drawing.Image m_currentImageCh1;
    private System.Drawing.Image m_currentImageCh2;
    private SignalStatus m_signalStatus;
    /// <summary>
    /// Bit used by the first LED; the second LED uses the next bit.
    /// </summary>
    private int m_ledNumber;

    private const double OriginWidth = 385;
    private const double MaxFontSize = 8;

    private const Double PictureWidth = 13.48;
    private const Double PictureHeight = 17.36;

    public ALEDPanelSignal(double topY, double bottomY, double ch1X, double ch2X, double signalTextX, string text, ALEDPanel aledPanel)
    {
      this.m_aledPanel = aledPanel;

      this.m_bottomY = bottomY;

      this.m_ch1X = ch1X;
      this.m_ch2X = ch2X;
      this.m_textId = text;
      this.m_signalTextX = signalTextX;
      this.m_aledPanel = aledPanel;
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
        return (float)((this.m_ch1X / ALEDPanelSignal.PictureWidth)) * this.m_aledPanel.Width;
      }
    }
    protected float Ch2X
    {
      get
      {
        return (float)((this.m_ch2X / ALEDPanelSignal.PictureWidth)) * this.m_aledPanel.Width;
      }
    }
    protected float SignalTextX
    {
      get
      {
        return (float)((this.m_signalTextX / ALEDPanelSignal.PictureWidth)) * this.m_aledPanel.Width;
      }
    }

    protected float TopY
    {
      get
      {
        // Example at height 493: a topY of 1.52 gives 1.52/17.36 × 493 ≈ 43.2 pixels.
        return (float)((this.m_topY / ALEDPanelSignal.PictureHeight)) * this.m_aledPanel.Height;
      }
    }

    protected float BottomY
    {
      get
      {
        return (float)(this.m_bottomY / ALEDPanelSignal.PictureHeight) * this.m_aledPanel.Height;
      }
    }


    protected Size EllipseSize
    {
      get
      {
        // The square LED side comes from the row height; 0.53 units at height 493 give (int)15.05
        // = 15 pixels.
        return new Size((int)(this.BottomY - this.TopY), (int)(this.BottomY - this.TopY));
      }
    }

    public void Databind(SignalStatus signalStaus, int ledNumber)
    {
      this.m_signalStatus = signalStaus;
      this.m_ledNumber = ledNumber;
    }

    internal void DrawLED(Graphics graphics)
    {
      // Images are updated on each paint, so a flashing LED changes phase with every repaint.
      this.SetLEDImages();
      if (this.m_currentImageCh1 != null)
        graphics.DrawImage(this.m_currentImageCh1, this.Ch1X, this.TopY, (float)EllipseSize.Width, (float)EllipseSize.Height);
      if (this.m_currentImageCh2 != null)
        graphics.DrawImage(this.m_currentImageCh2, this.Ch2X, this.TopY, (float)EllipseSize.Width, (float)EllipseSize.Height);
    }

    internal void DrawString(Graphics graphics)
    {

      // Font size scales with width as (int)(8 × Width/385), e.g. 8 at 385 and 3 at 154.
      using (Font font = new Font(this.m_aledPanel.Font.FontFamily, (float)this.CalculateFontSize()))
      {
        SizeF textSize = graphics.MeasureString(this.Text, font);
        RectangleF rectangle = new RectangleF(this.SignalTextX, this.TopY, textSize.Width, textSize.Height);
        graphics.DrawString(this.Text, font, System.Drawing.Brushes.Black, rectangle);
      }
    }

    private void SetLEDImages()
    {
      if (this.m_signalStatus != null)
      {
        this.SetLEDImage(ref this.m_currentImageCh1, this.m_signalStatus[this.m_ledNumber]);
        // The second LED is drawn only when its scaled x is positive, which excludes rows with a
        // ch2X of −1.
        if (this.Ch2X > 0)
        {
          this.SetLEDImage(ref this.m_currentImageCh2, this.m_signalStatus[this.m_ledNumber + 1]);
        }
      }
    }

    private void SetLEDImage(ref Image image, LEDStatus ledStatus)
    {
      // Flashing toggles by null-ness, not by color: a lit image goes dark and a dark one lights,
      // so one on-off cycle takes two paints, 500 ms when only the 250 ms timer repaints.
      if (ledStatus == LEDStatus.FlashGreen)
      {
        if (image == null)
          image = Resources.green;
        else
          image = null;
      }
      if (ledStatus == LEDStatus.FlashRed)
      {
        if (image == null)
          image = Resources.red;
        else
          image = null;
      }

      if (ledStatus == LEDStatus.LightsGreen)
      {
        image = Resources.green;
      }
      if (ledStatus == LEDStatus.LightsRed)
      {
        image = Resources.red;
      }

      // Any status not matched here leaves the previous image in place.
      if (ledStatus == LEDStatus.Extinguished)
      {
        image = null;
      }
    }

    private int CalculateFontSize()
    {
      return (int)(MaxFontSize * (this.m_aledPanel.Width / OriginWidth));
    }
  }
}
