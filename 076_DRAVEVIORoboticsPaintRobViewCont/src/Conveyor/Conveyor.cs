/*
 * Holds the state of one conveyor strip that a WPF control binds to. That state covers the travel
 * range MinDist to MaxDist, the drawn width and item height, the direction, the background brush
 * or image, and the collection of items on the strip. The control pushes its size in through
 * SetMaxWidth and SetHeight. Data updates arrive through Update, which hands each one to every
 * item. Items read MinDist, MaxDist, Width and Direction back from here to place themselves, and
 * change notices let bindings follow background, image and direction changes.
 */
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using System.Collections.ObjectModel;
using System.Drawing.Design;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
  public class Conveyor : BindableBase
  {
    private SolidColorBrush _brush;
    private Direction _direction;
    private BitmapImage _backgroundImage;
    public int MaxDist { get; set; } = 9000;
    public int MinDist { get; set; } = 100;
    public ObservableCollection<ConveyorObject> Objects { get; set; } = new ObservableCollection<ConveyorObject>();

    public Conveyor()
    {
      // Passes the dispatcher current on the constructing thread to the base class.
      SetDispatcher(Dispatcher.CurrentDispatcher);
    }

    public Brush BackgroundColor
    {
      get
      {
        // Created on first read as an opaque light grey brush; SetBackColor replaces it later.
        if (_brush == null)
        {
          _brush = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
        }

        return _brush;
      }
    }

    public BitmapImage BackgroundImage
    {
      get
      {
        return _backgroundImage;
      }

      set
      {
        SetProperty(ref _backgroundImage, value);
        // ShowImage and ShowPathGraph both depend on the image, so both are announced again; one
        // is always Visible and the other Hidden.
        OnPropertyChanged("ShowImage");
        OnPropertyChanged("ShowPathGraph");
      }
    }

    public Direction Direction
    {
      get
      {
        return _direction;
      }

      set
      {
        SetProperty(ref _direction, value);
        // DirectionPathData is derived from Direction, so it is announced again with it.
        OnPropertyChanged("DirectionPathData");
      }
    }

    public string DirectionPathData
    {
      get
      {
        // Path markup for an arrow: for Left the head sits at x=0, and for any other direction at
        // x=16.
        if (Direction == Direction.Left)
        {
          return "M 0 4 L 16 4 M 0 4 L 6 0 M 0 4 L 6 8";
        }
        else
        {
          return "M 0 4 L 16 4 L 10 0 M 16 4 L 10 8";
        }
      }
    }

    public int ObjectHeight { get; private set; }

    public Visibility ShowImage
    {
      get
      {
        if (BackgroundImage != null)
        {
          return Visibility.Visible;
        }
        else
        {
          return Visibility.Hidden;
        }
      }
    }

    public Visibility ShowPathGraph
    {
      get
      {
        if (BackgroundImage == null)
        {
          return Visibility.Visible;
        }
        else
        {
          return Visibility.Hidden;
        }
      }
    }

    /// <summary>
    /// Set only by SetMaxWidth and not announced; items read it when they recompute their Left.
    /// </summary>
    public double Width { get; private set; }

    internal void Add(ConveyorObject cnvObj)
    {
      Objects.Add(cnvObj);
    }

    internal void SetBackColor(System.Drawing.Color value)
    {
      _brush = new SolidColorBrush(Color.FromArgb(value.A, value.R, value.G, value.B));
      OnPropertyChanged("BackgroundColor");
    }

    internal void SetHeight(double height)
    {
      // Fractions are truncated. Refreshing every item afterwards also recomputes each item's Left
      // with whatever Width is stored at that moment.
      ObjectHeight = (int)height;
      foreach (var o in Objects)
      {
        o.RefreshSize();
      }
    }

    internal void SetMaxWidth(double width)
    {
      Width = width;
    }

    internal void Update(IDataSource sender, IDataServerTag[] newValue)
    {
      foreach (ConveyorObject o in Objects)
      {
        o.Update(sender, newValue);
      }
    }
  }
}
