/*
 * Represents one item that moves along a conveyor with a position signal. Update finds the signal
 * by name in the source's tag list, converts the value at that index to a number and stores it as
 * Position. UpdateLeft then maps that position from the range between the parent's MinDist and
 * MaxDist to a pixel Left across the parent's Width, or hides the item when the position lies
 * outside that range. SetConveyor must be called before Height, RefreshSize or a position update
 * is used, because all of them read the parent. Every update is also passed on to the item's
 * DataObjects.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
  public class ConveyorObject : BindableBase
  {
    private Brush _backgroundBrush;
    private Color _backgroundColor;
    private int _left = 0;
    private Conveyor _parent;
    private double _pos;
    /// <summary>
    /// Starts Hidden, so an item shows nothing until an in-range position arrives.
    /// </summary>
    private Visibility _show = Visibility.Hidden;
    private BitmapImage _objectImage;
    /// <summary>
    /// Cleared after the first conversion failure, so only that first exception is logged.
    /// </summary>
    private bool _logError = true;

    public List<DataObjects> DataObjects { get; set; } = new List<DataObjects>();

    public ConveyorObject()
    {
      _backgroundBrush = Brushes.LightGreen;
    }

    public Brush BackgroundBrush
    {
      get
      {
        return _backgroundBrush;
      }
    }

    public Color BackgroundColor
    {
      get
      {
        return _backgroundColor;
      }

      set
      {
        // The change is queued through the base class's BeginInvoke, so the brush is replaced
        // later on the dispatcher thread.
        BeginInvoke(new Action(delegate ()
        {
          _backgroundColor = value;
          _backgroundBrush = new SolidColorBrush(_backgroundColor);
        }));
      }
    }

    public int Height
    {
      get
      {
        return _parent.ObjectHeight;
      }
    }

    public int Left
    {
      get
      {
        return _left;
      }

      set
      {
        SetProperty(ref _left, value);
      }
    }

    public BitmapImage ObjectImage
    {
      get
      {
        return _objectImage;
      }

      set
      {
        _objectImage = value;
      }
    }

    public ConveyorObjectStyle Style { get; set; }

    public bool ShowImage
    {
      get
      {
        return ObjectImage != null;
      }
    }

    public double Position
    {
      get
      {
        return _pos;
      }
      // Only a real change, or a hidden item, recomputes Left. Size changes go through RefreshSize instead.
      private set
      {
        if (value != _pos || _show != Visibility.Visible)
        {
          _pos = value;
          UpdateLeft();
        }
      }
    }

    public string PositionSignal { get; set; }

    public Visibility Show
    {
      get
      {
        return _show;
      }

      private set
      {
        SetProperty(ref _show, value);
      }
    }

    public string Text { get; set; }

    public Visibility TextVisable
    {
      get
      {
        if (string.IsNullOrWhiteSpace(Text))
        {
          return Visibility.Hidden;
        }
        else
        {
          return Visibility.Visible;
        }
      }
    }

    public int Width { get; set; }

    internal void RefreshSize()
    {
      OnPropertyChanged("Height");
      OnPropertyChanged("Width");
      UpdateLeft();
    }

    internal void SetConveyor(Conveyor cnv)
    {
      _parent = cnv;
    }

    internal void Update(IDataSource sender, IDataServerTag[] newValue)
    {
      if ((newValue != null) && (sender != null) && (sender.MetaData != null))
      {
        // The tag at the same index of newValue is taken as the position, so newValue must follow
        // the order of MetaData.Tags. An unknown signal leaves Position and Show untouched.
        int idxPos = sender.MetaData.Tags.IndexOf(PositionSignal);
        if (idxPos >= 0)
        {
          IDataServerTag t = newValue[idxPos];
          if ((t != null) && (t.Value != null))
          {
            try
            {
              double val = Convert.ToDouble(t.Value);
              Position = val;
            }
            catch (Exception e)
            {
              if (_logError)
              {
                PluginAPI.Logger.Internal.LogExceptionAsDebug(e);
              }
              _logError = false;
            }
          }
          else
          {
            // A missing tag or value hides the item without changing the stored position.
            Show = Visibility.Hidden;
          }
        }

        // Runs whether or not the position signal was found.
        foreach (var o in DataObjects)
        {
          o.Update(sender, newValue);
        }
      }
    }

    private void UpdateLeft()
    {
      // Example: MinDist 100, MaxDist 9000 and position 4550 give an offset of 4450 and a range of
      // 8900, so the fraction is 0.5.
      double offset = _pos - _parent.MinDist;
      double range = _parent.MaxDist - _parent.MinDist;
      // Both ends belong to the range, so a position exactly at MinDist or MaxDist is shown.
      if (_pos < _parent.MinDist || _pos > _parent.MaxDist)
      {
        Show = Visibility.Hidden;
        return;
      }
      else
      {
        Show = Visibility.Visible;
      }

      double percentage = offset / range;

      if (_parent.Direction == Direction.Left)
      {
        // With the example above and a conveyor 800 wide, Left is 400, measured from the left
        // edge.
        Left = (int)(percentage * _parent.Width);
      }
      else
      {
        // Mirrored, so the item's right edge lands on the mapped point. With the example, a
        // conveyor 800 wide and an item 100 wide, Left is 800 - 400 - 100 = 300.
        Left = (int)(_parent.Width - (percentage * _parent.Width)) - Width;
      }
    }
  }
}
