/*
 * A WPF user control that shows process channels on canvases named in its XAML, plus a caption
 * placed above or below them. CreateChannel builds a Channel for the next free canvas and passes
 * it the current history length and resolution. It keeps the channel in a list that Dispose later
 * walks so each channel can release its signal group. The caption text and the plugin-interface
 * label location both feed one layout routine, and a size-change handler keeps the caption's grid
 * row as tall as the rendered caption. Calls from other threads are queued onto the UI dispatcher.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Controls;


namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ProcessControls.ACU
{
  /// <summary>
  /// Interaction logic for ACUcontrolFull.xaml
  /// </summary>
  public partial class ACUcontrolFull : UserControl, IPAPControl
  {
    #region Members

    /// <summary>
    /// Set only through the IPAPControl LabelLocation property; read by the layout routine and by
    /// the label size handler.
    /// </summary>
    private PAPControlBase.LabelLocation _labelLocation;
    /// <summary>
    /// Channels in creation order; its count decides which canvas the next CreateChannel call looks
    /// for.
    /// </summary>
    private List<Channel> _channels = new List<Channel>();
    /// <summary>
    /// Both this and the resolution are copied into each Channel when it is created, so changing
    /// them afterwards affects only channels created later.
    /// </summary>
    private int _historyLength = 100;
    private int _resolution = 100;

    #endregion

    #region Constructor

    public ACUcontrolFull()
    {
      InitializeComponent();
      // Keeps the caption row height in step with the caption once WPF has measured it, since
      // ActualHeight can still be zero when the layout routine first runs.
      label.SizeChanged += label_SizeChanged;
    }

    #endregion

    #region Properties
    public int HistoryLength
    {
      get { return _historyLength; }
      set
      {
        // Zero and negative values are ignored silently and the previous value stays.
        if(ValidInt(value))
        {
          _historyLength = value;
        }
      }
    }

    public int Resolution
    {
      get { return _resolution; }
      set
      {
        if(ValidInt(value))
        {
          _resolution = value;
        }
      }
    }

    private bool ValidInt(int value)
    {
      if(value > 0)
      {
        return true;
      }
      return false;
    }

    #endregion

    #region PublicFunctions

    public void CreateChannel(
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure.IMachine machine,
      string signalGroupName,
      string actualValueSignalName,
      string setpointSignalName,
      string minValueSignalName,
      string maxValueSignalName)
    {
      // Off the UI thread the call is queued with the same arguments and returns at once, so the
      // channel is not yet in the list when the caller continues.
      if (!grid.Dispatcher.CheckAccess())
      {
        grid.Dispatcher.BeginInvoke(new CreateChannelDelegate(CreateChannel), machine, signalGroupName, actualValueSignalName, setpointSignalName, minValueSignalName, maxValueSignalName);
        return;
      }

      try
      {
        // Canvases are numbered from 1: the first call looks for canvas1, the second for canvas2.
        // If no canvas has that name, nothing is added, so the next call looks for the same name
        // again.
        var channelNumber = _channels.Count + 1;
        Canvas canvas = this.grid.FindName("canvas" + channelNumber) as Canvas;

        if (canvas != null)
        {
          var channel = new Channel("Channel " + channelNumber, canvas, channelNumber, _historyLength, _resolution);
          // The group must be set before the signal names, because each signal setter adds its tag
          // only when a group exists.
          channel.SetSignalGroup(machine, signalGroupName);
          channel.SetActualValueSignalName(actualValueSignalName);
          channel.SetSetpointSignal(setpointSignalName);
          channel.SetMinimumValueSignal(minValueSignalName);
          channel.SetMaximumValueSignal(maxValueSignalName);
          _channels.Add(channel);
        }
      }
      catch (Exception _ex)
      {
        // A failure anywhere in building or wiring the channel is logged, and the channel is not
        // added to the list.
        Logger.Internal.LogException(_ex);
      }
    }

    #endregion

    #region Private Functions

    private delegate void SetTextVisibilityDelegate();

    private void SetLabelLocationAndVisibility()
    {
      if (!this.label.Dispatcher.CheckAccess())
      {
        this.label.Dispatcher.BeginInvoke(new SetTextVisibilityDelegate(this.SetLabelLocationAndVisibility));
        return;
      }

      // Both rows are collapsed first so that only the row chosen below keeps a height; an empty
      // caption or location None leaves both at zero.
      this.topRow.Height = new System.Windows.GridLength(0);
      this.bottomRow.Height = new System.Windows.GridLength(0);

      if (string.IsNullOrEmpty(this.label.Text))
      {
        this.label.Visibility = System.Windows.Visibility.Collapsed;
      }
      else
      {
        switch (this._labelLocation)
        {
          case PAPControlBase.LabelLocation.Top:
            this.label.Visibility = System.Windows.Visibility.Visible;
            this.label.SetValue(Grid.RowProperty, 0);
            // ActualHeight is the last measured height and may still be zero here;
            // label_SizeChanged then sets the row once the caption is measured.
            this.topRow.Height = new System.Windows.GridLength(this.label.ActualHeight);
            break;

          case PAPControlBase.LabelLocation.Bottom:
            this.label.Visibility = System.Windows.Visibility.Visible;
            this.label.SetValue(Grid.RowProperty, 2);
            this.bottomRow.Height = new System.Windows.GridLength(this.label.ActualHeight);
            break;

          case PAPControlBase.LabelLocation.None:
            this.label.Visibility = System.Windows.Visibility.Collapsed;
            break;
        }
      }
    }

    private void label_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
    {
      // Location None has no case, so no row is resized.
      switch (this._labelLocation)
      {
        case PAPControlBase.LabelLocation.Top:
          this.topRow.Height = new System.Windows.GridLength(this.label.ActualHeight);
          break;

        case PAPControlBase.LabelLocation.Bottom:
          this.bottomRow.Height = new System.Windows.GridLength(this.label.ActualHeight);
          break;
      }
    }

    public void Dispose()
    {
      // Each channel removes its own tags and signal group; a second call is harmless because a
      // disposed channel has no group left.
      foreach (var channel in _channels)
      {
        channel.Dispose();
      }
    }

    #endregion

    #region IPAPControl Members
    UserControl IPAPControl.UserControl
    {
      get { return this; }
    }

    System.Drawing.Size IPAPControl.GetDesiredSize(PAPControlBase.Display displayMode)
    {
      // The size comes from the grid's declared Width and Height, not its measured size, and the
      // display mode is not used.
      return new System.Drawing.Size((int)this.grid.Width,
          (int)this.grid.Height);
    }

    public System.Windows.Controls.Viewbox ViewBox
    {
      get { return this.viewBox; }
    }

    public string Label
    {
      get
      {
        return this.label.Text;
      }
      set
      {
        // Setting the text re-runs the layout, so an empty string collapses the caption whatever
        // the location.
        this.label.Text = value;
        SetLabelLocationAndVisibility();
      }
    }

    PAPControlBase.LabelLocation IPAPControl.LabelLocation
    {
      get
      {
        return this._labelLocation;
      }
      set
      {
        this._labelLocation = value;
        SetLabelLocationAndVisibility();
      }
    }

    #endregion

    private delegate void CreateChannelDelegate(PluginAPI.PlantStructure.IMachine machine, string signalGroupName, string actualValueSignalName, string setpointSignalName, string minValueSignalName,
      string maxValueSignalName);
  }
}
