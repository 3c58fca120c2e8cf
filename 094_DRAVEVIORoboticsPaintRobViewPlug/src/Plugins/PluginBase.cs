using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.IO;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.BaseClasses;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins
{
	/// <summary>
	/// Screen base hosted inside the main window; InitPlugin turns it into a borderless child form
	/// and starts initialization on a worker thread.
	/// </summary>
	public class PluginBase : Form, ICustomTranslation
	{
		#region Private fields

		private IPlugin m_Plugin;
		private bool m_bInitializing = false;
		private string strFolder;

		private ConnectionStatusControl connectionStatusControl;

		private bool _active;

		#endregion

		/// <summary>
		/// 	Properties
		/// </summary>
		public bool IsActive => _active;

		/// <summary>
		/// 	Constructor
		/// </summary>
		public PluginBase()
		{
			EnableDoubleBuffering();
			SizeChanged += OnSizeChanged;
 
			// API can still be null when the form is built, for example in the designer, so login
			// tracking is only hooked up when it exists. Dispose removes the same handler.
			if (API != null) API.UAS.OnUserLoginChanged += UAS_OnUserLoginChanged;
		}

		private void UAS_OnUserLoginChanged()
		{
			// Login changes are not assumed to arrive on the UI thread, so the access check is
			// handed to the form through BeginInvokeCheckDisposed.
			this.BeginInvokeCheckDisposed(() => SetMainPluginAccess());
		}

		private void SetMainPluginAccess()
		{
			// Plugin stays null until the host assigns it, and the screen is only closed or hidden
			// when HiddenByUAS is set.
			if (Plugin != null && Plugin.HiddenByUAS)
			{
				WillBeClosedByUAS();
				Plugin.CloseOrHide();
			}
			else
			{
				UpdatePluginUAS();
			}
		}

		/// <summary>
		/// Called before the screen is closed or hidden because the logged-in user lost access.
		/// </summary>
		protected virtual void WillBeClosedByUAS() {}

		/// <summary>
		/// Called after a login change when the screen stays open, to apply the user's access.
		/// </summary>
		protected virtual void UpdatePluginUAS() {}

		/// <summary>
		/// Keys the host hands to the screen; returns true when the screen handled the key.
		/// </summary>
		protected virtual bool OnProcessCommandKey(ref Message msg, Keys keyData) { return false; }

		/// <summary>
		/// Always reports false; assigned values are ignored.
		/// </summary>
		public bool ControllerRequired
		{
			get { return false; }
			set { }
		}

		/// <summary>
		/// Always reports false; assigned values are ignored.
		/// </summary>
		public bool IpsRequired
		{
			get { return false; }
			set { }
		}

		/// <summary>
		///		Checks to see if RobView has the connection status control.
		///		Create it through Invoke on the UI thread.
		/// </summary>
		private void CheckExist()
		{
			if (connectionStatusControl == null)
			{
				// Invoke needs a window handle, so one is created before marshalling.
				if (!IsHandleCreated) CreateHandle();


				MethodInvoker method = () =>
				                       	{
											connectionStatusControl = new ConnectionStatusControl(m_Plugin);
											Controls.Add(connectionStatusControl);

				                       		SetConnectionStatusControlLocation();
				                       	};

				// Blocks the caller until the control has been created and added on the form's
				// thread.
				Invoke(method);
			}
		}

		/// <summary>
		///		Returns a object representing RobView's MainForm (or RunTime)
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Control MainWindowHandle => RobView.Internals.GUIInternal.MainWindow;

		protected override void Dispose(bool disposing)
		{
			Translation.LanguageChanged -= Translation_LanguageChanged;
			if (API != null) API.UAS.OnUserLoginChanged -= UAS_OnUserLoginChanged;

			base.Dispose(disposing);
		}

		internal bool IsInitializing
		{
			get
			{
				// Reads under the same lock that InitPlugin and InitPluginThread use when they
				// write the flag.
				lock (this)
				{
					return m_bInitializing;
				}
			}
		}

		public IRobView API => RobView.API;

		public IPlugin Plugin
		{
			get
			{
				return m_Plugin;
			}
			set
			{
				m_Plugin = value;
			}
		}

		public string PluginPath
		{
			get
			{
				// Cached after the first call. It points at the folder of the derived type's
				// assembly, not at this library.
				if (strFolder == null)
				{
					strFolder = Path.GetDirectoryName(GetType().Assembly.ManifestModule.FullyQualifiedName);
				}
				return strFolder;
			}
		}

		/// <summary>
		/// The plugin's own folder under the user data folder (IRobView.DataPath), named after the
		/// derived type's assembly, where the plugin keeps its settings and data files.
		/// </summary>
		public string PluginDataPath => Path.Combine(RobView.API.DataPath, GetType().Assembly.GetName().Name);

		private void OnSizeChanged(object sender, EventArgs e)
		{
			SetConnectionStatusControlLocation();
		}

		private void SetConnectionStatusControlLocation()
		{
			if (connectionStatusControl != null)
			{
				// Centres the control. For an 800x600 form and a 200x100 control, Left = 300 and
				// Top = 250.
				connectionStatusControl.Left = (Width / 2) - (connectionStatusControl.Width / 2);
				connectionStatusControl.Top = (Height / 2) - (connectionStatusControl.Height / 2);
			}
		}


		/// <summary>
		/// Runs on a thread-pool thread, so OnPluginInit overrides run off the UI thread.
		/// </summary>
		private void InitPluginThread(object state)
		{
			try
			{
				OnPluginInit();

				// The language handler is attached only after OnPluginInit, and the current
				// language is then applied once so the first display is translated.
				Translation.LanguageChanged += Translation_LanguageChanged;
				OnTranslation(Translation.CurrentLanguage);

				lock (this)
				{
					m_bInitializing = false;
				}
			}
			catch (Exception ex)
			{
				// If init throws, IsInitializing stays true and no language handler is attached.
				Logger.Internal.LogMessage(Severity.Error, Name, "OnInitPlugin() threw an exception - {0}", new object[] {ex.Message});
				Logger.Internal.LogException(ex);
			}
		}

		internal void InitPlugin()
		{
			lock (this)
			{
				m_bInitializing = true;
			}

			// Make sure the handle has been created first
			while (!IsHandleCreated) {var dummy = Handle;}

			// The queued work can run at the same time as the form setup below.
			ThreadPool.QueueUserWorkItem(InitPluginThread);

			ControlBox = false;
			MaximizeBox = false;
			MinimizeBox = false;
			FormBorderStyle = FormBorderStyle.None;
			WindowState = FormWindowState.Normal;
			// A non-top-level form is required before it can be parented inside the main window.
			TopLevel = false;
			Location = new Point(0, 0);
		}

		internal void ActivatePlugin(object sender, ActivationData activationData)
		{
			try
			{
				// Set before the hook runs, so overrides already see IsActive as true. It stays
				// true even if the hook throws.
				_active = true;
				OnPluginActivate(sender, activationData);
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}

			try
			{
				// In its own try block so the access check still runs when OnPluginActivate
				// throws.
				SetMainPluginAccess();
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		internal void DeactivatePlugin()
		{
			try
			{
				_active = false;
				OnPluginDeactivate();
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}

		private void EnableDoubleBuffering()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();
		}

		protected virtual void OnPluginInit()
		{
		}

		protected virtual void OnPluginActivate(object sender, ActivationData activationdata)
		{
		}

		protected virtual void OnPluginDeactivate()
		{
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			ClientSize = new Size(792, 566);
			ResumeLayout(false);
		}

		private void Translation_LanguageChanged(string strLanguage)
		{
			OnTranslation(strLanguage);
		}

		#region ICustomTranslation Members

		/// <summary>
		/// Implementation of the ICustomTranslation interface
		/// </summary>
		/// <remarks>Overwrite to supplant translation defaults</remarks>
		/// <param name="language">Language name. Typically, the two letters of the countries ISO code.</param>
		/// <example>
		/// Base class method call may be omitted if custom translation overwrites the entire source.
		/// <code lang="CS">
		/// public override void OnTranslation(string language)
		/// {
		///		// do some tranlsation for this class that is not handled by resource files
		///		// ... Translate code ...
		///		
		///		// now call base class method
		///		base.OnTranslation(language);
		/// }
		/// </code>
		/// </example>
		public virtual void OnTranslation(string language)
		{
			// Translates using resources from the derived type's assembly. The callback then calls
			// OnTranslationCompleted.
			Translation.TranslateGUI(System.Reflection.Assembly.GetAssembly(GetType()), this, OnTranslationCompleted);
		}

		private void OnTranslationCompleted(Control ctrl)
		{
			OnTranslationCompleted();
		}

		/// <summary>
		/// Callback method from the ICustimTranslation interface.
		/// </summary>
		/// <remarks>Called when a language translation has been completed.</remarks>
		/// <example>
		/// This code example demonstrates how to implement OnTranslationComplete, then
		/// overwrite it in a derived class and add custom code.
		/// <code lang="CS">
		/// protected virtual void OnTranslationCompleted()
		/// {
		///     // Refresh ListView Control
		///	    listViewXYZ.Refresh();
		/// }
		/// </code>
		/// </example>
		protected virtual void OnTranslationCompleted() {}

		#endregion
	}
}
