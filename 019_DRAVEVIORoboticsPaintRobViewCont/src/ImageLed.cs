using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;

/// CODE BEHIND LIMITATIONS
///     - Note that all methods that access/or update UI components requires running on the UI Thread. (Controls.InvokeRequired)
///     - Local copies of dynamic data without use of DataSource_ValueChanged() should use DataSource.QueueGuiWork() to perform refreshes.
///     - Use of intermediate threads and timers should be avoided due to the limitatios above.

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.ImageLed
{
    /// <summary>
    /// Example of custom control that illustrates the use of data binding, image files and colors for SystemOutputs..
    /// </summary>
    [ControlInfo("Image Led", "Graphic Controls", "DRAVEVIO AS, Robotics")]
    [ToolboxBitmap(typeof(ImageLed), "bullet_ball_glass_green_click16.png")]
    public partial class ImageLed : ControlBase
    {
        // Lock for the _imageList .NET Control
        private static object _lockObject = new object();

        // Context variables storing the DataSource and Tag that this example will display "Signal" get property.
        private IDataSource m_DataSource = null;                // DataSource property
        private string m_SignalName = null;                     // Signal Property Value
        private int m_SignalIndex = -1;                         // Cached Signal Index
        private bool m_LampState;                               // ON=true, OFF=false
        private Image m_OffStateImage;                          // User defined Off Image
        private Image m_OnStateImage;                           // User defined On Image

        private bool m_LightedRedOffState;                      // Toggles lighted red off state
        private LightedColor m_LightedColor = LightedColor.Green; // Default lighted color.
        private bool m_InitStateChange = true;                  // Used to update the initial state.

        private ImageList _imageList128 = null;                 // User .NET Image Collecttion object for the Lamps

        private static ImageList _imageList128Static;           // Static Image Collection for the LightLamps

        // Colors options for the SetColorState() property
        public enum LightedColor
        {
            Green = 0,
            Red,
            Yellow
        }

        // Stores the current values for the bound tag.
        private IDataServerTag m_serverTag;

        // Images used in custom rendering of the LED (compatability with DataFlex)
        private bool m_lampOn = false;
        private Image _offImage = null;
        private Image _onImage = null;

        /// <summary>
        /// Creates a new ImageLed and initializes the control.
        /// </summary>
        public ImageLed()
        {
            InitializeComponent();

            // Retrieve the image collection for the lamps.
            _imageList128 = GetImageList();

            // This control is implemented with double buffering.
            // Note that by using double buffering any background image, and thus only the
            // changed image parts will be redrawn and not the entire form, when for example
            // bounding a value to the Image control.
            this.DoubleBuffered = true;

            // Sets the label to empty string
            label1.Text = "";
        }

        // Singleton: Fetch the Image List for the lamps, instantiating if necessary.
        private ImageList GetImageList()
        {
            // The lock keeps controls created at the same time from each building their own list;
            // all ImageLed instances then share one static list.
            lock (_lockObject)
            {
                // Use the static version of the Control but only if it been initialized.
                if (_imageList128Static == null)
                {
                    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageLed));
                    _imageList128Static = new System.Windows.Forms.ImageList();
                    // The image stream is read from the ImageLed resources under
                    // "imageList128.ImageStream", so the order of images in it must match the
                    // indexes named below.
                    _imageList128Static.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList128.ImageStream")));
                    _imageList128Static.TransparentColor = System.Drawing.Color.Transparent;

                    // These key names are the strings every Images[...] lookup in this class uses;
                    // a key that does not match returns null and the lamp draws no image.
                    _imageList128Static.Images.SetKeyName(0, "bullet_ball_glass_grey.png");
                    _imageList128Static.Images.SetKeyName(1, "bullet_ball_glass_green.png");
                    _imageList128Static.Images.SetKeyName(2, "bullet_ball_glass_yellow.png");
                    _imageList128Static.Images.SetKeyName(3, "bullet_ball_glass_red.png");
                }

                return _imageList128Static;
            }
        }

        /// <summary>
        /// 5.12 Performs control initialization using meta-data from DataSource.MetaData.
        /// This method is called by the framework when during startup and after a configuration change.
        /// The control should now create all its signal/tag subscriptions and configure itself to display values.
        /// This method will execute on the GUI thread. See comments at the top of the file.
        /// </summary>
        protected override void OnInitControl()
        {
            // Re-posted to the UI thread when called from elsewhere, since it sets BackgroundImage
            // and reads control state.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(OnInitControl));
            }
            else
            {
                // The off image is shown before any data arrives, so the lamp never appears blank;
                // the user image wins over the built-in grey ball.
                if (OffStateImage != null)
                {
                    BackgroundImage = OffStateImage;
                }
                else
                {
                    BackgroundImage = _imageList128.Images["bullet_ball_glass_grey.png"];
                }

                // Obtains led signal initial values from  datasource if Signal exists in meta data.
                if (m_DataSource != null)
                {
                    // Subscribed here and not in the DataSource setter, so a data source assigned
                    // later is only bound on the next init call. Dispose removes this same
                    // handler.
                    DataSource.OnDataUpdate -= new DataUpdateEventHandler(DataSource_ValueChanged);
                    DataSource.OnDataUpdate += new DataUpdateEventHandler(DataSource_ValueChanged);

                    // The meta data may have changed, so the cached signal index is resolved again.
                    SetLedIndex();

                    // After the event binding, the DataSource_ValueChanged will be excuted to return the
                    // current value of the tags used by the data binding.
                    DataSource_ValueChanged(m_DataSource, m_DataSource.Tags);
                }
            }
        }
        /// <summary>
        ///  Control must handle the OnTranslation method from ControlBase to handle the parsing
        ///  new language based on the user selection in RobView.
        /// </summary>
        /// <param name="language">ID of selected language.</param>
        public override void OnTranslation(string language)
        {
            // Handle selected language...
        }

        // Update the signal index based on the selected tag
        private void SetLedIndex()
        {
            if (string.IsNullOrEmpty(m_SignalName))
            {
                // An empty signal name clears the cache so no stale index can be used after
                // unbinding.
                m_SignalIndex = -1;
                return;
            }
            if (m_DataSource != null && m_DataSource.MetaData != null && m_DataSource.MetaData.Tags != null)
            {
                // IndexOf gives -1 when the name is not in the meta data; with no meta data the
                // previous index is kept.
                m_SignalIndex = m_DataSource.MetaData.Tags.IndexOf(m_SignalName);
            }
        }

        /// <summary>
        /// 5.5 Generally control should implement a minimum of two DataSource properties (Data.DataSource and Signal).
        /// The data source is resolved using a mechanism similar to Telerik (Parent properties are used as a fallback)
        /// see: http://www.telerik.com/help/wpf/telerik-presentation-framework-architecture.html
        /// </summary>
        /// <returns>A IDataSource if selected, otherwise null.</returns>
        [Category("Data")]
        [DesignerVisible(true)]
        public IDataSource DataSource
        {
            get { return m_DataSource; }
            set { m_DataSource = value; }
        }

        /// <summary>
        /// the Signal selected.
        /// </summary>
        /// <returns> A string representing which Signal property this control is bound to.</returns>
        [Category("Data")]
        [DesignerVisible(true)]
        [Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Signal
        {
            get { return m_SignalName; }
            set
            {
                m_SignalName = value;
                SetLedIndex();
            }
        }

        /// <summary>
        /// The image used when the led state is OFF.
        /// </summary>
        /// <returns>Image.</returns>
        [DesignerVisible(true)]
        public Image OffStateImage
        {
            get { return m_OffStateImage; }
            set { m_OffStateImage = value; }
        }

        /// <summary>
        /// The image used when the led state is ON.
        /// </summary>
        /// <returns>Image.</returns>
        [DesignerVisible(true)]
        public Image OnStateImage
        {
            get { return m_OnStateImage; }
            set { m_OnStateImage = value; }
        }

        /// <summary>
        /// Defines if the Led shows greyed or illuminated red when off.
        /// </summary>
        /// <returns>TRUE or FALSE</returns>
        /// <remarks>NOTE: This option is also used as a backward compatibility access to the custom off state.</remarks>
        [DesignerVisible(true)]
        public bool LightedRedOffState
        {
            get { return m_LightedRedOffState; }
            set
            {
                m_LightedRedOffState = value;
                // Only the cached off image is rebuilt here; the background changes on the next
                // OFF redraw.
                SetLampOffImage();
            }
        }

        /// <summary>
        /// Background Image Rendering Style.
        /// </summary>
        /// <returns>ImageLayout enumeration.</returns>
        [DesignerVisible(true)]
        public ImageLayout ImageLayout
        {
            get { return this.BackgroundImageLayout; }
            set { this.BackgroundImageLayout = value; }
        }

        /// <summary>
        /// The lamp state color.
        /// </summary>
        /// <returns>LightedColor.</returns>
        [DesignerVisible(true)]
        public LightedColor OnStateColor
        {
            get { return m_LightedColor; }
            set
            {
                m_LightedColor = value;
                // Clearing the cached image makes the next SetOnState rebuild it in the new
                // colour; an image already on screen stays until the state is redrawn.
                _onImage = null; // force rebuild of the image.
            }
        }
        /// <summary>
        /// Label Text.
        /// </summary>
        [DesignerVisible(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("Appearance")]
        public override string Text
        {
            get
            {
                return this.label1.Text;
            }
            set
            {
                this.label1.Text = value;
                // The label is hidden when empty so it takes no room under the lamp.
                if (string.IsNullOrEmpty(this.label1.Text))
                {
                    this.label1.Visible = false;
                }
                else
                {
                    this.label1.Visible = true;
                }
            }
        }

        /// <summary>
        /// Text String label docking.
        /// </summary>
        /// <returns>DockStyle enumeration.</returns>
        [Category("Appearance")]
        [DesignerVisible(true)]
        public System.Windows.Forms.DockStyle TextDock
        {
            get { return this.label1.Dock; }
            set { this.label1.Dock = value; }
        }

        /// <summary>
        /// Text String location.
        /// </summary>
        /// <returns>Point.</returns>
        [Category("Appearance")]
        [DesignerVisible(true)]
        public Point TextLocation
        {
            get { return this.label1.Location; }
            set { this.label1.Location = value; }
        }

        /// <summary>
        /// Set text font.
        /// </summary>
        /// <returns>Font.</returns>
        [Category("Appearance")]
        [DesignerVisible(true)]
        public Font TextFont
        {
            get { return this.label1.Font; }
            set { this.label1.Font = value; }
        }

        /// <summary>
        /// Text color.
        /// </summary>
        /// <returns>Color.</returns>
        [Category("Appearance")]
        [DesignerVisible(true)]
        public Color TextColor
        {
            get { return this.label1.ForeColor; }
            set { this.label1.ForeColor = value; }
        }

        /// <summary>
        /// Image Led tooltip.
        /// </summary>
        /// <returns>String.</returns>
        [Category("Appearance")]
        [DesignerVisible(true)]
        public string ToolTip
        {
            get { return this.toolTip1.GetToolTip(this); }
            set { this.toolTip1.SetToolTip(this, value); }
        }

        /// <summary>
        /// Font for lamp ON/OFF label.
        /// </summary>
        [DesignerVisible(false)]
        public new Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// The real state of the lamp.
        /// </summary>
        public bool LampOn
        {
            get
            {
                return m_lampOn;
            }
            set
            {
                m_lampOn = value;

                // Setting LampOn draws directly on the calling thread and does not touch
                // m_LampState, so incoming data can redraw over it with the bound value.
                if (m_lampOn)
                    SetOnState();
                else
                    SetOffState();

            }
        }

        /// <summary>
        /// Detailed documentation can be found in chapter 5.6.
        /// The IDataSource interface is implemented by RobView.
        /// This method is valid only in release 5.08.02 and 5.09.
        /// </summary>
        /// <param name="sender">The DataSource that sends the event.</param>
        /// <param name="newValue">The new values of the subscribed tags.</param>
        private void DataSource_ValueChanged(IDataSource sender, IDataServerTag[] newValue)
        {
            try
            {
                // Quick Fail.
                if (newValue == null || string.IsNullOrEmpty(m_SignalName))
                {
                    return;
                }
                // The index is looked up again while unresolved because Signal may be set before
                // MetaData is available, which leaves it at -1.
                if (m_SignalIndex < 0)
                {
                    SetLedIndex();
                }
                // A cached index outside the received array is only logged; m_serverTag keeps the
                // previous tag, so SetLampState below redraws from the last known value, or
                // returns at once if none was received yet.
                if (m_SignalIndex >= 0 && m_SignalIndex < newValue.Length)
                {
                    // Pickup the new bound and updated tag associated with this instance of the control.
                    m_serverTag = newValue[m_SignalIndex];
                }
                else
                {
                    DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogMessage(DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Severity.Error, this.Name, "Unable to update value. m_SignalName = {0}, m_SignalIndex = {1}, newValue.Length = {2}\nMetaData = {3}", m_SignalName, m_SignalIndex, newValue.Length, m_DataSource != null && m_DataSource.MetaData != null ? (m_DataSource.MetaData.ToString()) : "(null)");
                }

                // Look at the tag and show the image associated with the current tag value.
                SetLampState(m_serverTag);
            }
            catch (Exception error)
            {
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogException(error);
            }
        }

        // This method updates the LED based on the provided value using custom or default images
        private void SetLampState(IDataServerTag tag)
        {


            // Note that this code uses two methods to extract the digital values from the Tag.
            if (tag?.Value == null)
            {
                // A missing tag or a null value leaves the current image and m_LampState
                // untouched.
                return;
            }
            bool value = false;
            if (tag.Value is bool)
            {//Directly convert bool to booloean
                value = (bool)tag.Value;
            }
            else if (tag.Value is int)
            {
                // Any non-zero int is ON, so -1 is ON here while the parsed-string path below
                // treats "-1" as OFF.
                value = ((int)tag.Value != 0);
            }
            else
            {
                // Other value types are parsed from their text: "True"/"false" first, then as an
                // integer where 1 or more means ON and 0 or any negative number means OFF, e.g.
                // "5" is ON and "-3" is OFF. Text that is neither leaves the lamp unchanged.
                if (!bool.TryParse(tag.Value.ToString(), out value))
                {
                    int convertResult = 0;

                    if (!int.TryParse(tag.Value.ToString(), out convertResult))
                    {
                        // Unable to convert the Value.  This statement will "drop out" the method.
                        return;
                    }
                    else
                    {
                        value = convertResult < 1 ? false : true;
                    }
                }

            }

            // update visual only if the value has changed.
            if ((m_InitStateChange) || (value != m_LampState))
            {
                m_LampState = value;
                if (m_LampState)
                    // Return the lampstate with an internal request to update the state
                    this.DataSource.QueueGuiWork(() => { SetOnState(); });
                else
                    this.DataSource.QueueGuiWork(() => { SetOffState(); });
                m_InitStateChange = false;
            }
        }

        // Sets the _onImage based on the m_LightedColor state.
        private void SetLampOnImage()
        {
            switch (m_LightedColor)
            {
                case LightedColor.Green:
                    _onImage = _imageList128.Images["bullet_ball_glass_green.png"];
                    break;
                case LightedColor.Red:
                    _onImage = _imageList128.Images["bullet_ball_glass_red.png"];
                    break;
                case LightedColor.Yellow:
                    _onImage = _imageList128.Images["bullet_ball_glass_yellow.png"];
                    break;
                default:
                    break;
            }
        }

        // Sets the off image.
        private void SetLampOffImage()
        {
            if (m_LightedRedOffState)
            {
                _offImage = _imageList128.Images["bullet_ball_glass_red.png"];
            }
            else
            {
                _offImage = _imageList128.Images["bullet_ball_glass_grey.png"];
            }
        }

        // Sets the BackGroundImage to the Off State.
        private void SetOffState()
        {
            // A user-supplied image always wins over the built-in balls; the built-in one is built
            // lazily and then cached.
            if (m_OffStateImage == null)
            {
                if (_offImage == null) SetLampOffImage();
                BackgroundImage = _offImage;
            }
            else
            {
                BackgroundImage = m_OffStateImage;
            }
        }
        // Sets the BackGoundImage to the On State
        private void SetOnState()
        {
            if (m_OnStateImage == null)
            {
                // _onImage stays null if m_LightedColor is outside the enum, which leaves
                // BackgroundImage empty.
                if (_onImage == null) SetLampOnImage();
                BackgroundImage = _onImage;
            }
            else
            {
                BackgroundImage = m_OnStateImage;
            }
        }

        /// <summary>
        /// 5.8 If the control is a composite of .NET controls, the .NET designer generates the Dispose()
        /// as follows. If the control does not use any special unmanaged resources(such as an event log
        /// instance), and does not embed in other controls the default code can be used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only this control's reference is dropped; the shared static list is not disposed
            // because other instances still use it.
            _imageList128 = null; // clean up the main image list

            // if some special "controlId" has to be removed from other objects or unmanaged resources,
            // a code as shown below can be used. If not, the default code should be used.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);

            // The handler is removed so the data source no longer holds this disposed control and
            // calls it.
            if (m_DataSource != null)
            {
                // release the datasource handler.
                DataSource.OnDataUpdate -= new DataUpdateEventHandler(DataSource_ValueChanged);
            }
        }
    }
}
