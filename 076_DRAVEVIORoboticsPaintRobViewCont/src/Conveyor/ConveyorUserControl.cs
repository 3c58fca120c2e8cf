/*
 * Shows a set of configured objects on a hosted WPF conveyor and keeps them fed with live signal
 * values. The constructor places a ConveyorControl inside elementHost1. Designer properties are
 * either copied into that control during OnInitControl or forwarded by their setters.
 * OnInitControl builds one ConveyorObject per ConveyorObjectData entry and subscribes to
 * DataSource. Each later data update is then handed to the conveyor to apply. Convert turns
 * System.Drawing images into WPF BitmapImages for both the object images and the conveyor
 * background.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using static DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Extensions;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Attributes;
using System.Windows.Forms.Integration;
using System.ComponentModel.Design;
using System.Windows.Media.Imaging;
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.Conveyor
{
    [ControlInfo("Conveyor", "Technology Preview")]
    [ToolboxBitmap(typeof(Controls.Conveyor.ConveyorUserControl), "DRAVEVIO.Robotics.Paint.RobView.Controls.ProtoTypes.Conveyor.windup_key.png")]
    public partial class ConveyorUserControl : ControlBase
    {
        /// <summary>
        /// Copied into the conveyor only in OnInitControl, so a change made after initialization
        /// does not reach the display.
        /// </summary>
        [DesignerVisible(true)]
        [Category("Conveyor")]
        [Description("The maximum value a conveyor object will have before it is hidden from screen")]
        public int MaxDist { get; set; } = 1000;

        /// <summary>
        /// Designer-edited configuration, read once in OnInitControl to build the displayed
        /// objects.
        /// </summary>
        private List<ConveyorObjectData> _conveyorObjects = new List<ConveyorObjectData>();

        private IDataSource _dataSource;

        /// <summary>
        /// Created in the constructor, so the Direction, BackColor and ConveyorObjectImage setters
        /// can forward to it from then on.
        /// </summary>
        private ConveyorControl _conveyorControl;

        private Direction _direction;

        private Image _conveyorObjectImage;
        

        public ConveyorUserControl()
        {
            this.InitializeComponent();

            //sets the initial background color to the system control color
            base.BackColor = System.Drawing.SystemColors.Control;

            // This is created after the base.BackColor assignment above. That assignment calls the
            // base implementation directly, so the overriding setter, which forwards to this
            // control, does not run while the control is still null.
            _conveyorControl = new ConveyorControl();
            // The host is docked to Fill in InitializeComponent, so the WPF conveyor always takes
            // the whole user control.
            elementHost1.Child = _conveyorControl;

            MinimumSize = new System.Drawing.Size(200, 100);

        }

        public override void OnTranslation(string language)
        {

        }

        protected override void OnInitControl()
        {
            base.OnInitControl();
            // The update handler is attached only here, so DataSource must be assigned before
            // initialization for values to reach the conveyor.
            if (DataSource != null)
            {
                DataSource.OnDataUpdate += DataSource_OnDataUpdate;
            }

            // Direction is sent again here even though its setter already forwards it, which
            // covers the case where the setter never ran.
            _conveyorControl.Conveyor.MaxDist = MaxDist;
            _conveyorControl.Conveyor.MinDist = MinDist;
            _conveyorControl.Conveyor.Direction = Direction;
            // In design mode no conveyor objects are built, so only the empty conveyor is drawn.
            if (!this.DesignMode)
            {
                // The object list is built later through BeginInvokeCheckDisposed rather than
                // inline in initialization.
                this.BeginInvokeCheckDisposed(() =>
                {
                    foreach (var conveyorObjectData in ConveyorObjects)
                    {
                        var conveyorObject = new ConveyorObject();
                        conveyorObject.PositionSignal = conveyorObjectData.PositionSignal;
                        conveyorObject.Text = conveyorObjectData.Header;
                        // Each of the three signal slots becomes a DataObjects entry only when its
                        // signal name is not blank. A header may still be empty, and
                        // DataObjects.ShowName then hides the label.
                        if (!string.IsNullOrWhiteSpace(conveyorObjectData.Signal1))
                        {
                            conveyorObject.DataObjects.Add(new DataObjects
                            {
                                Name = conveyorObjectData.SignalHeader1,
                                SignalName = conveyorObjectData.Signal1
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(conveyorObjectData.Signal2))
                        {
                            conveyorObject.DataObjects.Add(new DataObjects
                            {
                                Name = conveyorObjectData.SignalHeader2,
                                SignalName = conveyorObjectData.Signal2
                            });
                        }
                        if (!string.IsNullOrWhiteSpace(conveyorObjectData.Signal3))
                        {
                            conveyorObject.DataObjects.Add(new DataObjects
                            {
                                Name = conveyorObjectData.SignalHeader3,
                                SignalName = conveyorObjectData.Signal3
                            });
                        }
                        // The System.Drawing color is copied channel by channel into a WPF color.
                        // For example, ARGB (255, 10, 20, 30) becomes A=255, R=10, G=20, B=30.
                        System.Windows.Media.Color color = new System.Windows.Media.Color();
                        color.A = conveyorObjectData.Background.A;
                        color.B = conveyorObjectData.Background.B;
                        color.G = conveyorObjectData.Background.G;
                        color.R = conveyorObjectData.Background.R;
                        conveyorObject.BackgroundColor = color;
                        conveyorObject.Width = conveyorObjectData.Width;
                        // A null image leaves ObjectImage untouched. If conversion fails, Convert
                        // returns null and that null is assigned.
                        if (conveyorObjectData.ConveyorObjectImage != null)
                            conveyorObject.ObjectImage = Convert(conveyorObjectData.ConveyorObjectImage);
                        conveyorObject.Style = conveyorObjectData.Style;
                        _conveyorControl.AddConveyorObject(conveyorObject);
                    }
                });
            }
            
        }
        
        /// <summary>
        /// The whole tag array is passed on unchanged, and the conveyor applies it to its objects.
        /// </summary>
        private void DataSource_OnDataUpdate(IDataSource sender, IDataServerTag[] newValue)
        {
            _conveyorControl.Conveyor.Update(sender, newValue);
        }

        [DesignerVisible(true)]
        [Category("Data")]
        public IDataSource DataSource
        {
            get
            {
                return _dataSource;
            }
            set
            {
                _dataSource = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Conveyor")]
        [Description("The minimal value a conveyor object will have before it is shown on screen")]
        public int MinDist { get; set; }

        [DesignerVisible(true)]
        [DefaultValue(typeof(Image), null)]
        [Category("Conveyor")]
        [Description("Background image, can be used instead of arrow graphics")]
        public Image ConveyorObjectImage
        {
            get
            {
                return _conveyorObjectImage;
            }
            set
            {
                _conveyorObjectImage = value;
                // Assigning null clears the conveyor background as well as the stored image.
                if (_conveyorObjectImage != null)
                    _conveyorControl.Conveyor.BackgroundImage = Convert(_conveyorObjectImage);
                else
                    _conveyorControl.Conveyor.BackgroundImage = null;
            }
        }

        /// <summary>
        /// The image is encoded as PNG into a memory stream, and that stream is decoded as a
        /// BitmapImage.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage Convert(Image image)
        {
            System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                //Saving your System.Drawing Image to a stream
                using (var tStream = new MemoryStream())
                {
                    
                    image.Save(tStream, System.Drawing.Imaging.ImageFormat.Png);
                    
                    //Setting the Stream as the BitmapImage.
                    tStream.Seek(0, SeekOrigin.Begin);
                    bitmapImage.BeginInit();
                    // OnLoad makes EndInit decode the stream at once, so the image stays usable
                    // after the using block disposes the stream.
                    bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    bitmapImage.StreamSource = tStream;
                    bitmapImage.EndInit();
                }

                return bitmapImage;
            }
            catch (Exception)
            {
                // Any failure while saving or decoding yields null, which callers treat as having
                // no image.
                return null;
            }
        }

        [DesignerVisible(true)]
        [Editor(typeof(ConveyorObjectEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(ConveyorObjectDataConverter))]
        [Category("Conveyor")]
        [Description("Configure object to be shown on Conveyor")]
        public List<ConveyorObjectData> ConveyorObjects
        {
            get
            {
                return _conveyorObjects;
            }
            set
            {
                // Replacing the list after OnInitControl has no effect on objects already shown.
                _conveyorObjects = value;
            }
        }

        [DesignerVisible(true)]
        [Category("Conveyor")]
        [Description("Flow direction of objects on conveyor")]
        public Direction Direction
        {
            get
            {
                return _direction;
            }
            set
            {
                _direction = value;
                // Unlike MaxDist and MinDist, a change here reaches the conveyor immediately.
                _conveyorControl.Conveyor.Direction = value;
            }
        }

        [DesignerVisible(true)]
        [Description("Background color of control")]
        public override Color BackColor
        {
            get => base.BackColor;
            set
            {
                base.BackColor = value;
                // The WPF conveyor is kept in step with the WinForms background color.
                _conveyorControl.Conveyor.SetBackColor(value);
            }
        }
    }
}
