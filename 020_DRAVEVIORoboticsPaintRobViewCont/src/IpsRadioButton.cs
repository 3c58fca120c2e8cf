/*
 * Shows a data server's paint-applicator status on a radio button drawn as a push button, with a
 * bell image and small indicator pictures for connection, enable, paint flow, high voltage and
 * alarm. Setting Server creates an active "ActiveSignals" group on that server. Setting
 * SignalGroup then copies the matching tags into that group and subscribes to their change
 * notifications, so Server must be set first. Each notification is run on the UI thread and
 * switches an indicator between its off and on image-list entries, or shows or hides the alarm
 * picture. OnResize scales and places every indicator relative to the bell.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls
{
	public class IpsRadioButton : RadioButton
	{
		private readonly string HIGHVOLT_NAME = "HighVolt";
		private readonly string ENABLE_TAG_NAME = "Enable";
		private readonly string NEEDLE_TAG_NAME = "Needle";
		private readonly string ALARM_TAG_NAME = "Alarm";
		private readonly string CONNECT_TAG_NAME = "Connect";
		/// <summary>
		/// Manifest resource name read by CreatePictureBox(string, Size) for the bell picture.
		/// </summary>
		private static readonly string m_imageName = "DRAVEVIO.Robotics.Paint.RobView.Controls.Resources.Bell-small.png";
		private PictureBox m_picBell;
		private PictureBox m_picConnected;
		private PictureBox m_picEnable;
		private PictureBox m_picHiVolt;
		private PictureBox m_picPaintFlow;
		private PictureBox m_picError;
		private IDataServerGroup m_signalGroup;
		private IDataServer m_server;
		/// <summary>
		/// Group created on the current server that holds the watched tags; it is emptied and
		/// removed from the server when Server changes or the control is disposed.
		/// </summary>
		private IDataServerGroup m_activeSignalGroup;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip m_toolTip;
		private System.Windows.Forms.ImageList imageList;

		/// <summary>
		/// Used to post the high-voltage indicator change to the UI thread from AddSignals.
		/// </summary>
		private delegate void UpdateGUIDelegate();
		/// <summary>
		/// Lets UpdateTagData re-invoke itself on the UI thread.
		/// </summary>
		private delegate void UpdateTagDataDelegate(IDataServerTag tag);

		public IpsRadioButton()
			: base()
		{
			// Must run before SetupImages, which reads imageList and m_toolTip created here.
			InitializeComponent();
            {
                Appearance = System.Windows.Forms.Appearance.Button;
                Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                TabStop = true;
                Text = "IPC.OPC.Server";
                TextAlign = ContentAlignment.BottomCenter;
                UseVisualStyleBackColor = true;
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
                Visible = true;
            }

            this.SetupImages();
		}

		public IpsRadioButton(IDataServer server)
			: this()
		{
			// The server is cast to IMachineElement to get its display name, which becomes the
			// button caption.
			Text = ((IMachineElement)server).Name;
			Server = server;

			bool isAvailable = (server.DataAccessStatus == ServerState.Connected);
			// Enabled reflects the connection state only at construction; later state changes do
			// not alter it here.
			Enabled = isAvailable;
		}

		public IDataServer Server
		{
			get { return m_server; }
			// The old group is removed before switching, so the previous server keeps no
			// subscriptions from this control; assigning null only detaches.
			set
			{
				if (m_server != null)
				{
					m_activeSignalGroup.RemoveAllTags();
					m_server.RemoveServerGroup(m_activeSignalGroup);
				}

				m_server = value;

				if (m_server != null)
				{
					m_toolTip.SetToolTip(m_picBell, ((IMachineElement)m_server).Name);

					m_activeSignalGroup = Server.AddServerGroup("ActiveSignals");
					// The group is made active so its tags deliver change notifications.
					m_activeSignalGroup.Active = true;
				}
			}
		}

		public IDataServerGroup SignalGroup
		{
			set
			{
				// Assigning the same group again does nothing, and assigning null keeps any tags
				// already added to the active group.
				if (value != m_signalGroup)
				{
					m_signalGroup = value;

					if (m_signalGroup != null)
					{
						AddSignals();
					}
				}
			}
			get { return m_signalGroup; }
		}

		/// <summary>
		/// Positions here assume a 61x48 bell and are replaced on the first OnResize. Image list
		/// indices 0–3 are the off images (connected, enabled, high voltage, paint flow), 4–7 the
		/// matching on images, and 8 the error image. An exception is logged and leaves the
		/// remaining pictures null, which OnResize checks for.
		/// </summary>
		private void SetupImages()
		{
			try
			{
                m_picBell = CreatePictureBox(m_imageName, new Size(61, 48));
                m_picBell.Location = new Point(this.Width - m_picBell.Width - 9, this.Margin.Top);
				Controls.Add(m_picBell);

				m_picPaintFlow = CreatePictureBox(3);
				m_picPaintFlow.Location = new Point(m_picBell.Left + 50 - 12, m_picBell.Top + m_picBell.Height);
				Controls.Add(m_picPaintFlow);
				m_toolTip.SetToolTip(m_picPaintFlow, NEEDLE_TAG_NAME);

				m_picEnable = CreatePictureBox(1);
				m_picEnable.Location = new Point(this.Left + this.Margin.Left + 5, m_picBell.Top + 18 - m_picEnable.Height / 2);
				Controls.Add(m_picEnable);
				m_toolTip.SetToolTip(m_picEnable, ENABLE_TAG_NAME);

				m_picConnected = CreatePictureBox(0);
				m_picConnected.Location = new Point(this.Left + this.Margin.Left + 5, m_picBell.Top + m_picBell.Height);
				Controls.Add(m_picConnected);
				m_toolTip.SetToolTip(m_picConnected, CONNECT_TAG_NAME);

				m_picHiVolt = CreatePictureBox(2);
				m_picHiVolt.Location = new Point(m_picBell.Left + 5, m_picBell.Top + m_picBell.Height);
				Controls.Add(m_picHiVolt);
				m_toolTip.SetToolTip(m_picHiVolt, "High voltage");

				m_picError = CreatePictureBox(8);
				m_picError.Location = new Point(m_picBell.Left + m_picBell.Width - m_picError.Width, m_picBell.Top);
				Controls.Add(m_picError);
				m_toolTip.SetToolTip(m_picError, ALARM_TAG_NAME);
				// Brought to front so the error picture overlays the bell's top-right corner; it
				// stays hidden until the alarm tag reads true.
				m_picError.BringToFront();
				m_picError.Visible = false;

				// Shown only once AddSignals finds a HighVolt tag.
				m_picHiVolt.Visible = false;
			}
			catch (Exception ex)
			{
				PluginAPI.Logger.Internal.LogException(ex);
			}
		}

		private PictureBox CreatePictureBox(string fileName, Size size)
		{
			PictureBox picture = new PictureBox();
			// Forwarding clicks lets a click on any picture act like a click on the button itself.
			picture.Click +=new EventHandler(pictureBox_Click);
			picture.BackColor = Color.Transparent;
			picture.Size = size;
			picture.Image = Image.FromStream(GetType().Assembly.GetManifestResourceStream(fileName));
			picture.SizeMode = PictureBoxSizeMode.StretchImage;
			return picture;
		}

		private PictureBox CreatePictureBox(int imageListIndex)
		{
			PictureBox picture = new PictureBox();
			picture.Click +=new EventHandler(pictureBox_Click);
			picture.BackColor = Color.Transparent;
			picture.Size = new Size(48, 48);
			// The image-list images are sized 48x48 here; Zoom keeps their aspect ratio when
			// OnResize changes the box size.
			picture.Image = imageList.Images[imageListIndex];
            picture.SizeMode = PictureBoxSizeMode.Zoom;
			return picture;
		}

		private void pictureBox_Click(object sender, EventArgs e)
		{
           OnClick(e);
		}

		/// <summary>
		/// Runs from tag change callbacks on any thread; Invoke blocks the caller until the UI
		/// thread has applied the update.
		/// </summary>
		private void UpdateTagData(IDataServerTag tag)
		{
			if (InvokeRequired)
			{
				UpdateTagDataDelegate caller = new UpdateTagDataDelegate(UpdateTagData);
				this.Invoke(caller, new object[] { tag });
			}
			else
			{
                try
                {
                    bool result = tag_state(tag);

                    // High-voltage tags end in "Enable", as AddSignals builds them, so they are
                    // matched by "A1HV" anywhere in the name and handled first to keep them out of
                    // the Enable branch below.
                    if (tag.Name.Contains("A1HV"))
                    {
                        if (result)
                        {
                            m_picHiVolt.Image = imageList.Images[6];
                        }
                        else
                        {
                            m_picHiVolt.Image = imageList.Images[2];
                        }
                        return;
                    }

                    // Takes the last dotted segment, e.g. "Device.A1.Needle" gives "Needle"; a
                    // name without a dot is used whole because LastIndexOf returns -1.
                    string subName = tag.Name.Substring(tag.Name.LastIndexOf('.') + 1);

                    if (subName == ENABLE_TAG_NAME)
                    {
                        if (result)
                        {
                            m_picEnable.Image = imageList.Images[5];
                        }
                        else
                        {
                            m_picEnable.Image = imageList.Images[1];
                        }
                    }
                    else if (subName == NEEDLE_TAG_NAME)
                    {
                        if (result)
                        {
                            m_picPaintFlow.Image = imageList.Images[7];
                        }
                        else
                        {
                            m_picPaintFlow.Image = imageList.Images[3];
                        }
                    }
                    else if (subName == ALARM_TAG_NAME)
                    {
                        if (result)
                        {
                            m_picError.Visible = true;
                        }
                        else
                        {
                            m_picError.Visible = false;
                        }
                    }
                    else if (subName == CONNECT_TAG_NAME)
                    {
                        if (result)
                        {
                            m_picConnected.Image = imageList.Images[4];
                        }
                        else
                        {
                            m_picConnected.Image = imageList.Images[0];
                        }
                    }


                }
                catch (Exception ex)
                {
                    PluginAPI.Logger.Internal.LogException(ex);
                }

                // Requests a repaint even after a logged exception.
                Invalidate();
			}
		}

		private bool tag_state(IDataServerTag tag)
		{
			// Only a Good-quality boxed bool equal to true counts as on; any other value type
			// counts as off.
			return (tag.Quality == TagQuality.Good && tag != null && tag.Value is bool && (bool)tag.Value);    
		}

		/// <summary>
		/// Requires Server to be set, since tags are added to m_activeSignalGroup by name. Each new
		/// non-null SignalGroup adds and subscribes its tags again, while tags from earlier groups
		/// stay in the active group.
		/// </summary>
		private void AddSignals()
		{
			foreach (IDataServerTag tag in m_signalGroup.TagList)
			{
                string subName = tag.Name.Substring(tag.Name.LastIndexOf('.') + 1);
				if (subName == ENABLE_TAG_NAME || subName == NEEDLE_TAG_NAME ||
					subName == CONNECT_TAG_NAME || subName == ALARM_TAG_NAME)
				{
					IDataServerTag t = m_activeSignalGroup.AddTag(tag.Name);
					t.OnDataChanged += new DataChangeCallback(UpdateTagData);
				}

				if (subName == HIGHVOLT_NAME)
				{
                    // Example: "Device.A1.HighVolt" becomes "Device.A1.Enable", then
                    // "Device.A1HV.Enable"; Replace changes every "A1" in the path.
                    string highVoltagePath = tag.Name.Substring(0, tag.Name.LastIndexOf('.'))+ ".Enable";
                    highVoltagePath = highVoltagePath.Replace("A1", "A1HV");
					IDataServerTag t = m_activeSignalGroup.AddTag(highVoltagePath);
					t.OnDataChanged += new DataChangeCallback(UpdateTagData);
					// AddSignals can run off the UI thread, so showing the indicator is posted to
					// the UI thread when needed, and set directly otherwise.
					UpdateGUIDelegate call = delegate() { m_picHiVolt.Visible = true; };
					if (InvokeRequired)
						BeginInvoke(call);
					else
						call();
				}
			}
		}

		/// <summary>
		/// The ratios keep the SetupImages proportions: a button about 103x94 gives a bell about
		/// 61x48, with the bell's right edge 9 pixels from the button's right edge.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			if (m_picBell != null)
			{
				m_picBell.Size = new Size((int)(this.Width * 0.592233f), (int)(this.Height * 0.5106383f));
				m_picBell.Location = new Point(this.Width - m_picBell.Width - 9, this.Margin.Top);
			}
			if (m_picPaintFlow != null)
			{
				// Side is the 9-pixel right margin plus 11/61 of the bell width, times 1.2; for a
				// 61-wide bell, (9 + 11) × 1.2 = 24.
				int size = (int)((this.Width - m_picBell.Left - m_picBell.Width + m_picBell.Width * 11.0f / 61.0f) * 24.0f / 20.0f);
				m_picPaintFlow.Size = new Size(size, size);
				// Centred horizontally at 50/61 of the bell width and vertically in the space
				// below the bell, then raised 10 pixels.
				m_picPaintFlow.Location = new Point(m_picBell.Left +
													(int)(m_picBell.Width * 50.0f / 61.0f) - m_picPaintFlow.Width / 2,
													m_picBell.Top + m_picBell.Height +
													(this.Height - m_picBell.Top - m_picBell.Height) / 2 - m_picPaintFlow.Height / 2 - 10);
			}
			if (m_picConnected != null)
			{
				// Mirrors the paint-flow picture across the button's vertical centre line: its
				// left edge is the button width minus paint flow's right edge.
				m_picConnected.Size = m_picPaintFlow.Size;
				m_picConnected.Location = m_picPaintFlow.Location;
				m_picConnected.Left = this.Width - m_picPaintFlow.Left - m_picPaintFlow.Width;
			}
			if (m_picHiVolt != null)
			{
				m_picHiVolt.Size = m_picPaintFlow.Size;
				m_picHiVolt.Location = m_picPaintFlow.Location;
				// Centred in the gap between the connected picture's right edge and the paint-flow
				// picture's left edge.
				m_picHiVolt.Left = m_picConnected.Left + m_picConnected.Width +
								  (m_picPaintFlow.Left - m_picConnected.Width - m_picConnected.Left) / 2 - m_picHiVolt.Width / 2;
			}
			if (m_picEnable != null)
			{
				m_picEnable.Size = m_picPaintFlow.Size;
				m_picEnable.Location = m_picConnected.Location;
				// Centred at 18/48 of the bell height, the same ratio as the +18 in SetupImages;
				// the width stands in for the height because all these boxes are square.
				m_picEnable.Top = m_picBell.Top + (int)(m_picBell.Height * 18.0f / 48.0f) - m_picConnected.Width / 2;
			}
			if (m_picError != null)
			{
				m_picError.Size = m_picPaintFlow.Size;
				m_picError.Location = new Point(m_picBell.Left + m_picBell.Width - m_picError.Width, m_picBell.Top);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Detaches from the server as the Server setter does, so the server stops calling
			// UpdateTagData on a disposed control.
			if (m_server != null)
			{
				m_activeSignalGroup.RemoveAllTags();
				m_server.RemoveServerGroup(m_activeSignalGroup);
			}

			base.Dispose(disposing);
            GC.SuppressFinalize(this);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IpsRadioButton));
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.m_toolTip = new System.Windows.Forms.ToolTip();
            this.SuspendLayout();
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "ConnectedOff.png");
            this.imageList.Images.SetKeyName(1, "EnabledOff.png");
            this.imageList.Images.SetKeyName(2, "HiVoltOff.png");
            this.imageList.Images.SetKeyName(3, "PaintFlowOff.png");
            this.imageList.Images.SetKeyName(4, "ConnectedOK.png");
            this.imageList.Images.SetKeyName(5, "EnabledOK.png");
            this.imageList.Images.SetKeyName(6, "HiVoltOn.png");
            this.imageList.Images.SetKeyName(7, "PaintFlowOn.png");
            this.imageList.Images.SetKeyName(8, "ErrorOn.png");
            this.ResumeLayout(false);

		}
		#endregion
	}
}
