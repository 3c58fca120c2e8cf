/*
 * Hosts the conveyor model in a WPF layout panel and keeps the two in step. Size changes are
 * passed to the model. Items added from any thread are queued to the UI dispatcher, where each is
 * joined to the model and shown through a ContentControl whose template depends on the item's
 * style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
  /// <summary>
  /// Interaction logic for ConveyorControl.xaml
  /// </summary>
  public partial class ConveyorControl : UserControl
  {
    private Dispatcher _guiDisp;
    private Conveyor _cnv = new Conveyor();

    public Conveyor Conveyor
    {
      get
      {
        return _cnv;
      }
    }

    public ConveyorControl()
    {
      InitializeComponent();
      _cnv.Direction = Direction.Left;
      cnvLayout.DataContext = _cnv;

      // Saved so AddConveyorObject can queue its work onto the thread that created the control.
      _guiDisp = Dispatcher.CurrentDispatcher;
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
      // Width must go first, because SetHeight makes every item recompute its Left, and that step
      // reads the conveyor's Width.
      _cnv.SetMaxWidth(sizeInfo.NewSize.Width);
      _cnv.SetHeight(sizeInfo.NewSize.Height);
    }

    public void AddConveyorObject(ConveyorObject cnvObj)
    {
      // BeginInvoke returns at once; the item is added later, on the UI thread.
      _guiDisp.BeginInvoke(new Action(() =>
      {
        _cnv.Add(cnvObj);
        // Must come before the bindings below, because the item's Height reads the parent
        // conveyor.
        cnvObj.SetConveyor(_cnv);

        ContentControl c = new ContentControl();
        c.Content = cnvObj;
        c.DataContext = cnvObj;
        cnvLayout.Children.Add(c);

        // Any style other than these two uses the plain cnvObj template.
        if (cnvObj.Style == ConveyorObjectStyle.ImageBelowText)
        {
          c.ContentTemplate = (DataTemplate)this.FindResource("cnvObjImgBelow");
        }
        else if (cnvObj.Style == ConveyorObjectStyle.BackgroundImage)
        {
          c.ContentTemplate = (DataTemplate)this.FindResource("cnvObjImg");
        }
        else
        {
          c.ContentTemplate = (DataTemplate)this.FindResource("cnvObj");
        }

        Binding b1 = new Binding("Left");
        b1.Mode = BindingMode.TwoWay;
        // The item's computed Left places it horizontally on the canvas, and its Show value sets
        // its visibility.
        c.SetBinding(Canvas.LeftProperty, b1);

        Binding b2 = new Binding("Show");
        b2.Mode = BindingMode.OneWay;
        c.SetBinding(VisibilityProperty, b2);

        b1 = new Binding("Width");
        b1.Mode = BindingMode.OneWay;
        c.SetBinding(WidthProperty, b1);

        b1 = new Binding("Height");
        b1.Mode = BindingMode.OneWay;
        c.SetBinding(HeightProperty, b1);
      }));
    }
  }
}
