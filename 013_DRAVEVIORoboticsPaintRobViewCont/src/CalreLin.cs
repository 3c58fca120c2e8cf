using DRAVEVIO.Robotics.Paint.Controls.CalreLin;
namespace DRAVEVIO.Robotics.Paint.RobView.Controls.CalreLin
{
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls;
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.Attributes;
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Data;
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Designer.TypeEditors;
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;
	using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers;
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;


	/// <summary>
	/// DRAVEVIO Button class that will show DRAVEVIO Button graphic
	/// </summary>
	[ToolboxBitmap(typeof(CalreLin), "white_on_down.gif")]
	[ControlInfo("DRAVEVIO Button", "Controls", "DRAVEVIO AS, Robotics")]
	public partial class CalreLin : DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controls.ControlBase
	{
		/// <summary>
		/// Its signature matches OnInitControl so that method can repost itself through
		/// BeginInvoke.
		/// </summary>
		private delegate void InitDelegate();

		#region Private Members

		IDataSource m_DataSource = null;

		string m_LampSignalName = "";
		/// <summary>
		/// -1 means the name is not resolved to a position in MetaData.Tags. Lookups are retried
		/// only while it stays negative.
		/// </summary>
		int m_LampSignalIndex = -1;
		string m_ButtonSignalName = "";
		int m_ButtonSignalIndex = -1;

		bool m_LampState = false;
		bool m_ToggleValue = false;
		string m_ReleasedValue = "0";
		string m_PressedValue = "1";
		bool m_LampOnValue = true;

		IDataServerTag m_LampServerTag = null;
		IDataServerTag m_ButtonServerTag = null;
		
		#endregion



		/// <summary>
		/// Constructor
		/// </summary>
		public CalreLin()
		{
			InitializeComponent();

			// Prevent flicker
			DoubleBuffered = true;
		}

		#region ControlBase

		/// <summary>
		/// This subscribes only if DataSource is already set. Assigning DataSource later adds no
		/// handler, and each call adds another one.
		/// </summary>
		protected override void OnInitControl()
		{
			// Late initialize
			if (InvokeRequired) 
			{
				// This reposts itself so the subscription happens on the thread that owns the
				// control.
				BeginInvoke(new InitDelegate(OnInitControl));
				return;
			}

			// Subscribe to value changes
			if (DataSource != null) // Avoid null refernce
				DataSource.OnDataUpdate +=
					new DataUpdateEventHandler(DataSource_ValueChanged);
		}

		public override void OnTranslation(string language)
		{
		}

		#endregion


		#region Properties

		/// <summary>
		/// DataSource that the button is associated with.
		/// </summary>
        [Category("Data")]
        [DesignerVisible(true)]
		public IDataSource DataSource
		{
			get
			{
				return m_DataSource;
			}
			set
			{
				// Setting this does not resolve the signal indices again.
				m_DataSource = value;
			}
		}


		/// <summary>
		/// Name of the lamp signal from the DataSource MetaData
		/// </summary>
		[DesignerVisible(true), 
		 Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor)), 
		 Category("Data")]
		public string LampSignal
		{
			get
			{
				return m_LampSignalName;
			}
			set
			{
				m_LampSignalName = value;
				SetLampTagIndex();
			}
		}


		[DesignerVisible(true), 
		 Category("Data")]
		public bool Toggle
		{
			get 
			{ 
				return m_ToggleValue; 
			}
			set 
			{ 
				m_ToggleValue = value; 
			}
		}

		void SetLampTagIndex()
		{
			if (string.IsNullOrEmpty(m_LampSignalName))
			{
				m_LampSignalIndex = -1; // Index below array bounds
				return;
			}

			// If MetaData is not available yet, the index is left unchanged, so a name set early
			// stays at -1 until a later update or press retries the lookup.
			if (m_DataSource != null && m_DataSource.MetaData != null && m_DataSource.MetaData.Tags != null)
				m_LampSignalIndex = m_DataSource.MetaData.Tags.IndexOf(m_LampSignalName);
		}

		void SetButtonTagIndex()
		{
			if (string.IsNullOrEmpty(m_ButtonSignalName))
			{
				m_ButtonSignalIndex = -1; // Index below array bounds
				return;
			}

			if (m_DataSource != null && m_DataSource.MetaData != null && m_DataSource.MetaData.Tags != null)
				m_ButtonSignalIndex = m_DataSource.MetaData.Tags.IndexOf(m_ButtonSignalName);
		}

		/// <summary>
		/// Name of the button signal from the DataSource MetaData
		/// </summary>
		[DesignerVisible(true), 
		 Editor(typeof(SignalEditor), typeof(System.Drawing.Design.UITypeEditor)), 
		 Category("Data")]
		public string ButtonSignal
		{
			get
			{
				return m_ButtonSignalName;
			}
			set
			{
				m_ButtonSignalName = value;
				SetButtonTagIndex();
			}
		}

		void SetButtonTag()
		{
			try
			{
				// The lookup is retried here because ButtonSignal may be assigned before
				// DataSource has MetaData.
				if (m_ButtonSignalIndex < 0)
					SetButtonTagIndex();

				if (m_DataSource != null && m_DataSource.Tags != null)
					if (m_ButtonSignalIndex >= 0)
						m_ButtonServerTag = m_DataSource.Tags[m_ButtonSignalIndex];
					else
						m_ButtonServerTag = null;
			}
			catch (Exception ex)
			{
				Internal.LogException(ex);
			}
		}

		/// <summary>
		/// Value of the lamp signal that will determine whether the Lamp shall be on or off.
		/// </summary>
		[DesignerVisible(true), Category("Data")]
		public bool LampOnValue
		{
			get
			{
				return m_LampOnValue;
			}
			set
			{
				m_LampOnValue = value;
			}
		}

		/// <summary>
		/// String value to write to the controller when the button is pressed.
		/// </summary>
		[DesignerVisible(true),
		 Category("Data")]
		public string PressedValue
		{
			get { return m_PressedValue; }
			set { m_PressedValue = value; }
		}

		/// <summary>
		/// String value to write to the controller when the button is released.
		/// </summary>
		[DesignerVisible(true),
		 Category("Data")]
		public string ReleasedValue
		{
			get { return m_ReleasedValue; }
			set { m_ReleasedValue = value; }
		}


		[DesignerVisible(true),
        Category("Appearance")]
		public CalreLin1.ButtonColor LampColor
		{
			get
			{
				return calreLin11.Color;
			}
			set
			{
				calreLin11.Color = value;
			}
		}


		[DesignerVisible(true),
        Category("Appearance")]
		public string ToolTip
		{
			get
			{
				return calreLin11.ToolTip;
			}
			set
			{
				calreLin11.ToolTip = value;
			}
		}


		#endregion


		#region Callbacks

		void DataSource_ValueChanged(IDataSource sender, IDataServerTag[] newValue)
		{
			try
			{
				// Just ignore all arguments if we're given something weird (just to be safe)
				if (newValue == null) return;

				// Updates may arrive on another thread. The handler reposts itself so the child
				// control is only touched on the UI thread.
				if (InvokeRequired)
				{
					BeginInvoke(new DataUpdateEventHandler(DataSource_ValueChanged), sender, newValue);
					return;
				}

				// No data signals? Then do nothing.
				if (string.IsNullOrEmpty(m_LampSignalName)) return;

				// Index stale? Try fetch again.
				if (m_LampSignalIndex < 0)
					SetLampTagIndex();

				// Valid index?
				if (m_LampSignalIndex >= 0 && m_LampSignalIndex < newValue.Length)
				{
					// Get the new value
					m_LampServerTag = newValue[m_LampSignalIndex];
				}
				else
				{
					// This logs but does not return, so the lamp is judged again from the last
					// stored tag and keeps its previous state.
					Internal.LogMessage(Severity.Info, Name,
						"Unable to update value. m_SignalName = {0}, m_SignalIndex = {1}, newValue.Length = {2}" +
						"\nMetaData = {3}", m_LampSignalName, m_LampSignalIndex, newValue.Length,
						m_DataSource != null && m_DataSource.MetaData != null ?
						m_DataSource.MetaData.ToString() : "(null)");
				}

				SetLampState(m_LampServerTag);
			}
			catch (Exception ex)
			{
				Internal.LogException(ex);
			}
		}

		/// <summary>
		/// A null tag, meaning no value has been stored yet, leaves the lamp unchanged.
		/// </summary>
		void SetLampState(IDataServerTag stateValue)
		{
			try
			{
				if (stateValue == null) return;
				
				bool lampState = false;

				lampState = stateValue.CompareValue(m_LampOnValue);

				// The child's LampOn is written only when the state changes.
				if (lampState != m_LampState)
				{
					m_LampState = lampState;
					calreLin11.LampOn = m_LampState;
				}
			}
			catch (Exception ex)
			{
				Internal.LogException(ex);
			}
		}


		private void calreLin11_ButtonPressed(object sender, EventArgs e)
		{
			SetButtonTag(); // Update now

			// In toggle mode a press writes once and the release writes nothing.
			if (m_ToggleValue == false)
			{
				if (m_ButtonServerTag != null) 
					m_ButtonServerTag.Value = m_PressedValue;
			}
			else 
				SetToggleValue();
		}

		private void calreLin11_ButtonReleased(object sender, EventArgs e)
		{
			SetButtonTag(); // Update now

			if (m_ToggleValue == false)
			{
				if (m_ButtonServerTag != null) 
					m_ButtonServerTag.Value = m_ReleasedValue;
			}
		}

		#endregion

		/// <summary>
		/// The next value follows the lamp feedback, not what was last written. A lit lamp writes
		/// ReleasedValue; otherwise PressedValue is written. Without a lamp signal, m_LampState
		/// stays false, so every press writes PressedValue.
		/// </summary>
		void SetToggleValue()
		{
			if (m_ButtonServerTag != null) 
				m_ButtonServerTag.Value = m_LampState ? m_ReleasedValue : m_PressedValue;
		}
	}
}
