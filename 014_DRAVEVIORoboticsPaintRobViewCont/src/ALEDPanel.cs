/*
 * Draws a resizable LED status panel control: a cached background bitmap holds the chosen panel
 * picture with the rotated group labels, CH headers and signal names, and each repaint draws LED
 * images on top of it. The constructor builds 43 signal rows, seven group labels and two CH
 * headers in picture units, then binds every row to one or two bits of eight SignalStatus blocks.
 * OnInitControl attaches those blocks to a data server group on a machine, either the one found by
 * MachineName or the one chosen in the global machine selector. A 250 ms timer keeps invalidating
 * so the LEDs follow the live statuses, and resizing keeps the original aspect ratio, rebuilds the
 * cache and clips the control to a rounded outline.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;
  using DRAVEVIO.Robotics.Paint.RobView.Controls.ALEDPanel.Properties;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeConverters;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.Selectors;
  using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

  [ToolboxBitmap(typeof(ALEDPanel), "Resources.ALEDicon.jpg")]
  [ControlInfo("ALED Panel", "Controller Related", "DRAVEVIO AS, Robotics")]
  public class ALEDPanel : ControlBase, IMachineTypeConverterUser
  {
    /// <summary>
    /// Default size in pixels and the aspect ratio OnResize keeps: height = width × 493/385, about
    /// 1.28.
    /// </summary>
    private const double OriginHeight = 493;
    private const double OriginWidth = 385;
    /// <summary>
    /// Vertical step between LED rows in picture units; left rows move down by it and right rows
    /// move up by it.
    /// </summary>
    private const double DifferenzLED = 0.666;
    private const int TimerRefreshInMs = 250;
    /// <summary>
    /// The minimum size keeps the 385:493 ratio (154 × 493/385 = 197.2), and the item classes then
    /// compute a font size of (int)(8 × 154/385) = 3 at the smallest width.
    /// </summary>
    private const double MinHeight = 197.2;
    private const double MinWidth = 154;
    /// <summary>
    /// Top and bottom of the first left LED row in picture units; the 0.53 difference is the LED
    /// diameter that every row uses.
    /// </summary>
    private const double Signaltopy = 1.52;
    private const double Signalbottomy = 2.05;
    private const double NumberOfLed = 20;
    private const double LeftXOfLeftTextRectangle = 1;
    private const double RightXOfLeftTextRectangle = 1.63;
    private const double LeftXOfRightTextRectangle = 7.2;
    private const double RightXOfRightTextRectangle = 7.8;
    /// <summary>
    /// Fractions of the client width (radius, left and right edges) and of the client height
    /// (bottom and top edges) that DrawBackground uses to build the rounded clipping outline.
    /// </summary>
    private const double RadiusRatio = 0.06841339155749636;
    private const double LeftDistanzRatio = 0.011644832605531296;
    private const double RightDistanzRatio = 0.992721979621543;
    private const double BottomDistanzRatio = 0.990909090909091;
    private const double TopDistanzRatio = 0.005681818181818182;
    /// <summary>
    /// Starts at 1, rises when any panel adds a server group and falls when it removes one.
    /// </summary>
    private static int m_AledPanelCount = 1;
    /// <summary>
    /// Rises once per constructed panel and never falls. Each panel reads it once, in the
    /// constructor, to name its group.
    /// </summary>
    private static int m_AledPanelNameCount = 0;
    private List<ALEDPanelText> m_aledTexts = new List<ALEDPanelText>();
    private List<ALEDPanelTextCh> m_aledTextsCh = new List<ALEDPanelTextCh>();
    /// <summary>
    /// The order of this list is fixed by the constructor (21 left rows, Display Valid, 21 right
    /// rows), and SetupSignalStatus binds by index into it.
    /// </summary>
    private List<ALEDPanelSignal> m_aledSignal = new List<ALEDPanelSignal>();
    private Timer timer = new Timer();
    /// <summary>
    /// Eight status blocks, each read by bit number 0 to 7; together they feed all 43 signal rows.
    /// </summary>
    private SignalStatus[] m_signalStaus = new SignalStatus[8];
    private IMachineSelector _machineSelector;
    private bool _useGlobalMachineSelector = false;
    private IDataServerGroup m_dataServerGroup;
    /// <summary>
    /// Machine whose data server hosts the group; set by the MachineName setter through SetMachine
    /// or by the selector handler.
    /// </summary>
    private IMachine _machine;
    private string m_machineName;
    private Image m_image;
    private BackgroundPicture m_backPic;
    private IContainer components;
    /// <summary>
    /// Made unique in the constructor, e.g. "ALEDPanel1" for the first panel built and "ALEDPanel2"
    /// for the second, and used as the data server group name.
    /// </summary>
    private string GROUPNAME = "ALEDPanel";
    public ALEDPanel()
      : base()
    {
      this.InitializeComponent();

      // Neither size change draws anything: OnResize returns at once while _inCtor is still true,
      // before the item lists are filled.
      this.MinimumSize = new Size((int)ALEDPanel.MinWidth, (int)ALEDPanel.MinHeight);
      //Set Size of Control to original size
      Size = new Size((int)OriginWidth, (int)OriginHeight);

      GROUPNAME = GROUPNAME + (++ALEDPanel.m_AledPanelNameCount).ToString();

      // The order of the steps below matters: the lists must be filled before SetupSignalStatus
      // binds by index, and Translate must set the texts that the background cache draws.
      timer.Interval = TimerRefreshInMs;
      timer.Tick += new EventHandler(timer_Tick);
      this.AddPanelText();
      this.AddPanelTextCh();
      this.LeftLEDSignals();
      this.RightLEDSignals();
      this.SetupSignalStatus();
      this.Translate();
      // From here on OnResize adjusts the height and redraws the background.
      this._inCtor = false;
    }

    [Description("Set this to True if it should be possible to change machine using the machine selector.\nIf set to False, it is not possible to change machine in runmode, and the machine is then set by the MachineName property.")]
    [DesignerVisible(true)]
    public bool UseGlobalMachineSelector
    {
      get { return _useGlobalMachineSelector; }
      set { _useGlobalMachineSelector = value; }
    }

    protected override void OnInitControl()
    {
      base.OnInitControl();

      // With the global selector, data is bound through the selector's change handler; otherwise
      // SetupData uses the machine found by the MachineName setter and binds nothing if none was
      // found.
      if (_useGlobalMachineSelector)
      {
        this.SetupMachineSelector();
      }
      else
      {
        this.SetupData();
      }
    }

    private void SetupMachineSelector()
    {
      if (!this.DesignMode && _useGlobalMachineSelector)
      {
        _machineSelector = API.PlantStructure.Selector.ShowMachineSelector(this);
        _machineSelector.SelectedChangedEvent += _machineSelector_SelectedChangedEvent;
        // Calls the handler once by hand so the machine selected at start is bound, not only after
        // the first change.
        _machineSelector_SelectedChangedEvent(this, new MachineSelectorEventArgs(_machineSelector.Selected));
      }
    }

    private void _machineSelector_SelectedChangedEvent(object sender, MachineSelectorEventArgs e)
    {
      // RemoveData must run before _machine changes, because it removes the old group from the old
      // machine's data server.
      this.RemoveData();
      _machine = e.Machine;
      this.SetupData();
    }

    protected override void OnLoad(EventArgs e)
    {

      // In design mode the timer never starts, so LEDs are drawn only on other repaints.
      if (!this.DesignMode)
      {
        timer.Start();
      }
    }

    private void SetupSignalStatus()
    {
      // Each block covers eight LED bits; the name strings are passed to SignalStatus as they
      // stand.
      this.m_signalStaus[0] = new SignalStatus("ObjectModel.AledStatus.Signal.LED01_08");
      this.m_signalStaus[1] = new SignalStatus("ObjectModel.AledStatus.Signal.LED09_16");
      this.m_signalStaus[2] = new SignalStatus("ObjectModel.AledStatus.Signal.LED17_24");
      this.m_signalStaus[3] = new SignalStatus("ObjectModel.AledStatus.Signal.LED25_32");
      this.m_signalStaus[4] = new SignalStatus("ObjectModel.AledStatus.Signal.LED33_40");
      this.m_signalStaus[5] = new SignalStatus("ObjectModel.AledStatus.Signal.LED41_48");
      this.m_signalStaus[6] = new SignalStatus("ObjectModel.AledStatus.Signal.LED49_56");
      this.m_signalStaus[7] = new SignalStatus("ObjectModel.AledStatus.Signal.LED57_64");
      int ledNumer = 0;
      // Indices 0–20 are the 21 two-LED left rows: each uses bits n and n+1, so four rows fill one
      // block, e.g. row 5 binds block 5/4 = 1 at bit 2. Row 20 takes block 5 bit 0 and leaves
      // ledNumer at 2.
      for (int i = 0; i < 21; i++)
      {
        this.m_aledSignal[i].Databind(this.m_signalStaus[i / 4], ledNumer);
        ledNumer = ledNumer + 2;
        if (ledNumer >= 8)
        {
          ledNumer = 0;
        }
      }
      // Indices 21–42 (Display Valid and the 21 right rows) use one bit each, continuing in block
      // 5 at bit 2: (i − 3)/8 + 3 gives block 5 for i = 21–26 (bits 2–7), block 6 for 27–34 and
      // block 7 for 35–42.
      for (int i = 21; i < 43; i++)
      {
        this.m_aledSignal[i].Databind(this.m_signalStaus[((i - 3) / 8) + 3], ledNumer);
        ledNumer = ledNumer + 1;
        if (ledNumer >= 8)
        {
          ledNumer = 0;
        }
      }
    }


    public override void OnTranslation(String language)
    {
      this.Translate();
    }

    private void Translate()
    {
      // The texts are set before DrawBackground because the cached background bakes in every label
      // and signal name; the work is queued through the base control's BeginInvokeCheckDisposed.
      this.BeginInvokeCheckDisposed(() =>
        {
          foreach (ALEDPanelSignal signal in m_aledSignal)
          {
            signal.Text = Translation.GetString(signal.TextId);
          }

          foreach (ALEDPanelText aledText in m_aledTexts)
          {
            aledText.Text = Translation.GetString(aledText.TextId);
          }

          foreach (ALEDPanelTextCh aledText in m_aledTextsCh)
          {
            aledText.Text = Translation.GetString(aledText.TextId);
          }
          this.DrawBackground();
        });
    }

    private void timer_Tick(Object sender, EventArgs e)
    {
      // Only invalidates; OnPaint then re-reads each bound status, so LED changes appear by the
      // next tick.
      this.Invalidate();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
      {
        this.components.Dispose();
      }

      if (disposing)
      {
        timer.Tick -= new EventHandler(timer_Tick);
        timer.Dispose();
      }

      // Runs whether or not disposing is true: the status blocks are disposed and RemoveData
      // detaches the server group.
      this.RemoveSignalStatus();

      if (_machineSelector != null)
      {
        _machineSelector.SelectedChangedEvent -= _machineSelector_SelectedChangedEvent;
      }

      base.Dispose(disposing);
    }
    private void RemoveSignalStatus()
    {
      foreach (SignalStatus status in this.m_signalStaus)
      {
        if (status != null)
        {
          status.Dispose();
        }
      }
      // Runs after the blocks are disposed; it does nothing if no group was added.
      this.RemoveData();
    }

    private void RightLEDSignals()
    {
      //Set start Coordinates for led positions
      double topy = 14.84;
      double bottomy = topy + 0.53;

      // Right rows are added bottom-up from 14.84, the top of the last left row, so after 20 steps
      // of 0.666 "Enable Main" lands at 1.52 beside the first left row.
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "User3");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "User2");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "User1");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Cooling Fan");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "System Fault");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Process Status");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Purge Timer");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Min. Flow");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Pressurized");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Overpressure");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable Chain Closed");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Temp. Cabinet");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Power Status");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "2 Ch. Monitoring");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable Manipulator 2");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable Manipulator 1");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable MIB");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable SIB");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable PIB");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable Axis");
      this.AddALEDPanelSignalRight(ref topy, ref bottomy, "Enable Main");
    }

    private void LeftLEDSignals()
    {
      //Set start Coordinates for led positions
      double topy = ALEDPanel.Signaltopy;
      double bottomy = ALEDPanel.Signalbottomy;

      // Left rows go top-down from 1.52, so the 21st row (User5) sits at 1.52 + 20 × 0.666 =
      // 14.84; Display Valid is then added one row lower at 15.506, with a single LED at the
      // second-column x and a ch2X of −1.
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Emy Stop Panel");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Emy Stop Pendant");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Emy Stop External");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Emy Stop Chain");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Mode Stop");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Enabling Device");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "General Mode Stop");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Delayed Stop");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Chain Closed");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Robot 1");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Process - 2.1/2.2");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Paint Enable");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "HV Chain");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Encoder 1 -A/B");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Encoder 2 -A/B");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "Start - 1/2");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "PIB CAN 1 - MS/NS");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "PIB CAN 2 - MS/NS");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "SPI - Int./Ext.");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "User4");
      this.AddALEDPanelSignalLeft(ref topy, ref bottomy, "User5");

      //Display Valid Signal
      this.m_aledSignal.Add(new ALEDPanelSignal(15.506, 16.036, 1.735, -1, 3.5, "Display Valid", this));
    }

    private void AddALEDPanelSignalRight(ref double topy, ref double bottomy, string signalName)
    {
      // A ch2X of −1 scales to a negative pixel x, which ALEDPanelSignal treats as having no
      // second LED, so right rows show one LED each.
      m_aledSignal.Add(new ALEDPanelSignal(topy, bottomy, 7.895, -1, 8.7, signalName, this));
      topy = (topy - ALEDPanel.DifferenzLED);
      bottomy = bottomy - ALEDPanel.DifferenzLED;
    }

    private void AddALEDPanelSignalLeft(ref double topy, ref double bottomy, string signalName)
    {
      // Left rows get two LEDs, at x 2.685 and 1.735, with the name starting at x 3.5.
      this.m_aledSignal.Add(new ALEDPanelSignal(topy, bottomy, 2.685, 1.735, 3.5, signalName, this));
      topy = (topy + ALEDPanel.DifferenzLED);
      bottomy = bottomy + ALEDPanel.DifferenzLED;
    }

    private void AddPanelText()
    {
      // Group labels are drawn rotated in the left strip (x 1 to 1.63) and the right strip (x 7.2
      // to 7.8), each centered on its vertical range in picture units.
      this.m_aledTexts.Add(new ALEDPanelText(1.5, 7.4, 1, ALEDPanel.RightXOfLeftTextRectangle, "RUN CHAIN", this));
      this.m_aledTexts.Add(new ALEDPanelText(7.5, 8.7, 1, ALEDPanel.RightXOfLeftTextRectangle, "DRIVE", this));
      this.m_aledTexts.Add(new ALEDPanelText(8.9, 12.0, 1, ALEDPanel.RightXOfLeftTextRectangle, "PROCESS", this));
      this.m_aledTexts.Add(new ALEDPanelText(12.15, 14.05, 1, ALEDPanel.RightXOfLeftTextRectangle, "COMM.", this));
      this.m_aledTexts.Add(new ALEDPanelText(14.3, 15.3, 1, ALEDPanel.RightXOfLeftTextRectangle, "USER", this));
      this.m_aledTexts.Add(new ALEDPanelText(1.5, 13.4, ALEDPanel.LeftXOfRightTextRectangle, ALEDPanel.RightXOfRightTextRectangle, "SYSTEM", this));
      this.m_aledTexts.Add(new ALEDPanelText(13.6, 15.3, ALEDPanel.LeftXOfRightTextRectangle, ALEDPanel.RightXOfRightTextRectangle, "USER", this));
    }

    private void AddPanelTextCh()
    {
      // Column headers above the left LED pairs, placed at their first x value and top y.
      this.m_aledTextsCh.Add(new ALEDPanelTextCh(1.0, 1.3, 1.68, 1.95, "CH1", this));
      this.m_aledTextsCh.Add(new ALEDPanelTextCh(1.0, 1.3, 2.63, 2.95, "CH2", this));
    }
    [DefaultValue(BackgroundPicture.Normal)]
    [DesignerVisible(true)]
    public BackgroundPicture LEDOffColour
    {
      get { return this.m_backPic; }
      set
      {
        // The background cache is rebuilt because the panel picture is baked into it.
        this.m_backPic = value;
        this.DrawBackground();
        Invalidate();
      }
    }


    [DesignerVisible(true)]
    [TypeConverter(typeof(IMachineTypeConverter))]
    public string MachineName
    {
      get { return this.m_machineName; }
      set
      {
        // Only looks up _machine; OnInitControl builds the data group from it later when the
        // global selector is off.
        this.m_machineName = value;
        this.SetMachine();
      }
    }


    private void SetupData()
    {
      // Without a machine or its IPS no group is created and the status blocks stay unbound.
      if (this._machine != null && this._machine.IPS != null)
      {

        // The group is named with this panel's GROUPNAME, so two panels on one machine get
        // separate groups.
        m_dataServerGroup = this._machine.IPS.DataServer.AddServerGroup(GROUPNAME);
        ALEDPanel.m_AledPanelCount++;
        m_dataServerGroup.Active = true;
        m_dataServerGroup.UpdateRate = 250;
        foreach (SignalStatus status in this.m_signalStaus)
        {
          status.Databind(m_dataServerGroup);
        }
      }
    }

    private void RemoveData()
    {
      if (m_dataServerGroup != null)
      {
        // Tags are removed even when the data server is no longer reachable; a second call finds
        // the field null and does nothing.
        m_dataServerGroup.RemoveAllTags();
        if (_machine != null && _machine.IPS != null && this._machine.IPS.DataServer != null)
        {
          this._machine.IPS.DataServer.RemoveServerGroup(m_dataServerGroup);
        }
        m_dataServerGroup = null;
        ALEDPanel.m_AledPanelCount--;
      }
    }

    private void SetMachine()
    {
      if (!this.DesignMode)
      {
        try
        {
          if (API.PlantStructure != null)
          {
            // The loop does not stop at a match, so with duplicate names the last machine found
            // wins; with no match _machine keeps its previous value.
            foreach (IMachine m in API.PlantStructure.GetAllElements<IMachine>())
            {
              if (m.Name == this.m_machineName)
              {
                this._machine = m;
              }
            }
          }
        }
        catch (Exception ex)
        {
          // Lookup failures are only logged.
          Logger.Internal.LogException(ex);
        }
      }
    }

    protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
    {
      // Builds the cache on first use, then stretches it over the client area instead of painting
      // a back color.
      if (this.m_image == null)
      {
        this.DrawBackground();
      }
      if (this.m_image != null)
      {
        e.Graphics.DrawImage(this.m_image, this.ClientRectangle);
      }
    }

    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      // LED images are drawn on every paint over the cached background; each paint also moves
      // flashing LEDs one phase.
      e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
      foreach (ALEDPanelSignal signal in this.m_aledSignal)
      {
        signal.DrawLED(e.Graphics);
      }
    }

    private Boolean _inCtor = true;
    protected override void OnResize(EventArgs e)
    {
      // Skipped during construction, including base.OnResize, so the Resize event is not raised
      // there either.
      if (this._inCtor) return;
      base.OnResize(e);
      // Height follows width at 493/385, e.g. a width of 154 gives (int)(154 × 1.2805) = 197.
      // Setting Height re-enters OnResize, which computes the same height again.
      Height = (int)(Width * (OriginHeight / OriginWidth));

      this.DrawBackground();
    }

    private void DrawBackground()
    {
      if (this.InvokeRequired)
      {
        // Re-queues itself on the UI thread, because the bitmap and the Region belong to the
        // control.
        this.BeginInvoke(new MethodInvoker(this.DrawBackground));
        return;
      }
      Image oldImage = this.m_image;
      // The new bitmap is assigned before the old one is disposed, so m_image never refers to a
      // disposed image.
      this.m_image = new Bitmap(Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
      if (oldImage != null)
      {
        oldImage.Dispose();
      }
      using (Graphics graphics = Graphics.FromImage(this.m_image))
      {
        using (Bitmap bitmap = this.GetBackgroundImage())
        {
          // The chosen picture is stretched over the client area first, so the labels drawn next
          // land on top of it.
          graphics.DrawImage(bitmap, this.ClientRectangle);
        }

        foreach (ALEDPanelText aledPanelText in this.m_aledTexts)
        {
          aledPanelText.DrawString(graphics);
        }

        foreach (ALEDPanelTextCh aledPanelTextCh in this.m_aledTextsCh)
        {
          aledPanelTextCh.DrawSignal(graphics);
        }

        foreach (ALEDPanelSignal signal in this.m_aledSignal)
        {
          signal.DrawString(graphics);
        }
      }
      #region FormRoundingRound aren't corners....its curves

      GraphicsPath graphicsPath = new GraphicsPath();

      // Example at the default 385 × 493 size: client extents 384 and 492 give radius 26, diameter
      // 52, x from 4 to 381 and y from 2 to 487.
      Int32 radius = (int)(this.ClientRectangleWidth * ALEDPanel.RadiusRatio);
      Int32 diameterOfCircle = 2 * radius;
      Int32 xLeftLineOfPath = (int)(this.ClientRectangleWidth * ALEDPanel.LeftDistanzRatio);
      Int32 xRightLineOfPath = (int)(this.ClientRectangleWidth * ALEDPanel.RightDistanzRatio);
      Int32 yBottomLineOfPath = (int)(this.ClientRectangleHeight * ALEDPanel.BottomDistanzRatio);
      Int32 yTopLineOfPath = (int)(this.ClientRectangleHeight * ALEDPanel.TopDistanzRatio);

      // Arcs run clockwise from bottom-left to bottom-right; consecutive arcs are joined by
      // straight edges and CloseFigure closes the last gap.
      graphicsPath.AddArc(xLeftLineOfPath, yBottomLineOfPath - diameterOfCircle, diameterOfCircle, diameterOfCircle, 90, 90);
      graphicsPath.AddArc(xLeftLineOfPath, yTopLineOfPath, diameterOfCircle, diameterOfCircle, 180, 90);
      graphicsPath.AddArc(xRightLineOfPath - diameterOfCircle, yTopLineOfPath, diameterOfCircle, diameterOfCircle, 270, 90);
      graphicsPath.AddArc(xRightLineOfPath - diameterOfCircle, yBottomLineOfPath - diameterOfCircle, diameterOfCircle, diameterOfCircle, 0, 90);
      graphicsPath.CloseFigure();
      Region oldRegion = this.Region;
      // The new region is assigned before the old one is disposed.
      this.Region = new Region(graphicsPath);
      graphicsPath.Dispose();
      if (oldRegion != null)
      {
        oldRegion.Dispose();
      }
      // Redraws the whole control with the new cache and outline.
      this.Invalidate();
      #endregion
    }

    private Bitmap GetBackgroundImage()
    {
      // Normal has no branch here and falls through to the extinguished picture, like any value
      // not listed.
      if (this.m_backPic == BackgroundPicture.Gray)
      {
        return Resources.ALEDGray;
      }
      else if (this.m_backPic == BackgroundPicture.LightGreen)
      {
        return Resources.ALED;
      }
      else if (this.m_backPic == BackgroundPicture.Black)
      {
        return Resources.ALEDblack;
      }
      //All other ones:
      return Resources.ALEDExtinguished;
    }

    /// <summary>
    /// Instance of IPlantStructureAPI to be used by controls
    /// </summary>
    public IPlantStructure PlantStructure
    {
      get { return API.PlantStructure; }
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // AledPanel
      // 
      this.AutoScaleMode = AutoScaleMode.None;
      this.AutoScroll = true;
      this.BackColor = System.Drawing.Color.Transparent;
      this.BackgroundImageLayout = ImageLayout.Zoom;
      this.Font = new System.Drawing.Font("Trebuchet MS", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
      this.Name = "ALEDPanel";
      this.ResumeLayout(false);

    }
    public int ClientRectangleWidth
    {
      get
      {
        // One less than the client width, e.g. 384 for a 385-pixel control; used for the outline
        // ratios.
        return this.ClientRectangle.Width - 1;
      }
    }
    public int ClientRectangleHeight
    {
      get
      {
        return this.ClientRectangle.Height - 1;
      }
    }

    #endregion Component Designer generated code
  }
}
