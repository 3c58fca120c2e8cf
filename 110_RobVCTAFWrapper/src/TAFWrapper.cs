using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

using DRAVEVIO.Robotics.RobAPI;


using System.Drawing;
using System.Diagnostics;

using DRAVEVIO.Robotics.Dcl;


namespace RobVCTAFWrapper {
    /// <summary>
    /// A wrapper for accessing the Rapid Virtual Controller Program Studio through an COM-accessible interface.
    /// </summary>
    /// <remarks>
    /// This class is deriving from TAFWrapperBase and is used for accessing
    /// Rapid Virtual Controller Program Studio through a COM-accessible interface.
    /// </remarks>
    [GuidAttribute("7892DB05-05AC-48bc-9490-BE2053CC5ED0")]
    [ClassInterface(ClassInterfaceType.None)]
    public class TAFWrapper : TafWrapperBase, ITAFWrapper {
    #region Public delegates
    	/// <summary>
    	/// Invoke passes the arguments to Control.Invoke, so the delegate signature must match the
    	/// target method exactly.
    	/// </summary>
    	public delegate void JoystickCallback(int x, int y, int z);
    	public delegate void KeyCallback(int keytype);
    	public delegate void PosCallback(int x, int y);
    #endregion
    
    
        #region Member data declarations
        Form _tafForm;
        Thread _thread; 
        /// <summary>
        /// The caller waits on this event in Init. InternalInit sets it on success and on failure.
        /// </summary>
        AutoResetEvent _initCompleted = new AutoResetEvent(false);        
        
        string _systemGuid;
        
        bool _debugGTPU;    
        #endregion
        
        #region Constructors and destructor
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TAFWrapper() {

        }

        /// <summary>
        /// Constructor, same as the default.
        /// </summary>
        public TAFWrapper(string tpsConfigurationFileName) {

        }

        /// <summary>
        /// Instansiates the lifetime service
        /// </summary>
        public override object InitializeLifetimeService() {
            // Returning null designates an infinite lifetime.

            return null;
        }

        #endregion

        #region Initialize and Destroync
    	/// <summary>
    	/// Initiates TAF
    	/// </summary>
    	/// <remarks>
    	/// This function is used for initiating/starting TAF with a TPS file
    	/// corresponding to the systemGUID.
    	/// </remarks>
    	/// <exception cref="InvalidOperationException">
    	/// <see cref="Init"/> could be called only once per TAFWrapper object
    	/// </exception>
    		/// <param name="systemGUID">The GUID for the system, will be part of the name for the TPS file to use</param>
        public void Init(string systemGUID) {
			try {
				// The thread field is the single-use guard. The exception is caught and traced
				// below, so a second call returns without an error and does not restart anything.
				if (_thread != null) {
					throw new InvalidOperationException("Can only initiate once");
				}            
                _systemGuid = systemGUID;
                
                _thread = new Thread(new ThreadStart(InternalInit));
                
                ApartmentState aptSt = _thread.GetApartmentState();
                
                // The UI thread is made MTA, not STA. Forms and native pendant calls run in this
                // apartment, so changing it affects COM and clipboard behaviour.
                if (aptSt != ApartmentState.MTA) {
                    _thread.SetApartmentState(ApartmentState.MTA);
                }

                _thread.Start();                
                
                // Init blocks until the form is created and hidden, so other members can use
                // _tafForm right away after a successful start.
                _initCompleted.WaitOne();
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "Init()", ex.Message));
            }
        }
        
        /// <summary>
    	/// Internal initiation method called from a new thread
    	/// </summary>
    	/// <remarks>
    	/// In_InternalInit</remarks>
        private void InternalInit() {
        	string _guid = _systemGuid;
            
            try {
                // This must be registered before the Taf assembly is loaded below, because that
                // load by simple name only succeeds through the resolve handler.
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);  //Note: Please, do not remove or comment out this line!
                
                _tafForm = null;

				#region Read settings from registry and environment

					//Get the installation path
					string installationPath = string.Empty;
					_tafHelper.GetInstallationPath(out installationPath);

					//Get the path to tps-dir and system dir from the registry
					if (_tafHelper.GetTpsPath(_guid, out _tpspath, out _sysPath) == 1) {
						throw new TAFException(-1);
					}
					
					string path = _tafHelper.GetOptionRegistryPath(_sysPath);

					if (_tpspath != string.Empty) {
						//Preload ketopapi.dll
						string objLib = _tpspath + "\\ketopapi.dll";
						// ketopapi is loaded by full path here so the later DllImport calls, which
						// use only the bare name, bind to the copy in the TPS directory.
						TAFHelper.LoadLibrary(objLib);

						//Parse installed options
						if (path != null)
							_tafHelper.parseOptionRegistryXml(out _tafHelper.optionInfos, path);

						//Get strings in native language
						_tafHelper.GetLang("/" + _guid);
					}
                #endregion
            
                try {
                    _tafHelper.GenerateXMLData(_guid, _tpspath, _sysPath);

                    string sTPSFile = _guid + ".xml";
                    
                    // The pendant framework resolves relative files against the working directory,
                    // and this change applies to the whole process.
                    Directory.SetCurrentDirectory(_tpspath);

                    // Load UIS with GUID as a param.

                    Assembly asmbl = AppDomain.CurrentDomain.Load(AssemblyName);
                    // GetType uses ignoreCase true and throws false; a missing type yields null,
                    // and CreateInstance then throws and is caught below.
                    Type type = asmbl.GetType("DRAVEVIO.Robotics.WinCore.TPAppFwk.TafVC", false, true);

                    Object tf = Activator.CreateInstance(type, new object[] { _sysPath + "\\" + sTPSFile });

                    if (_debugGTPU == true) {
                        MethodInfo method = type.GetMethod("DebugVirtualGTPU");
                        method.Invoke(tf, new object[] { });
                    }
                    PropertyInfo pinfo = type.GetProperty("MainVCform");
                    _tafForm = (System.Windows.Forms.Form) pinfo.GetValue(tf, null);
                    // Show followed by Hide forces the window handle to be created, and Invoke
                    // calls from other threads need that handle.
                    _tafForm.Show();
                    _tafForm.Hide();

                    _tafForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
                } catch (Exception ex) {
					Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "InternalInit1()", ex.Message));
                    // Exceptions rethrown here reach the outer catch, which skips the
                    // Application.Run call below.
                    throw new TAFException(-1);
                }
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "InternalInit2()", ex.Message));
                _initCompleted.Set();
                return;
            }

            _initCompleted.Set();
            // This starts the message loop on the worker thread, and all form access is marshalled
            // to it. The loop ends only through Application.ExitThread in InternalClose.
            Application.Run();
        }


        public void Close() {
            try {
                // Invoke is used first, then Join, so the loop can exit before this thread waits
                // on it. Join waits without a timeout.
                _tafForm.Invoke(new SimpleCallback(InternalClose));

                _thread.Join();
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "Close()", ex.Message));
            }
        }

        /// <summary>
        /// Runs on the UI thread. ExitThread must come last so the form close and helper disposal
        /// finish while the loop still runs.
        /// </summary>
        private void InternalClose() {
            try {
                _tafForm.Close();
                _tafHelper.DisposeStuff();

                Application.ExitThread();
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "InternalClose()", ex.Message));
                throw new TAFException(-1);
            }
        }
        #endregion

    #region Window handling

        /// <summary>
        /// Sets window state to normal.
        /// </summary>
        public void SetToNormalWindowState() {
            try {
                _tafForm.Invoke(new SimpleCallback(InternalSetToNormalWindowState));
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "SetToNormalWindowState()", ex.Message));
            }
        }

        private void InternalSetToNormalWindowState() {
            try {
                _tafForm.WindowState = System.Windows.Forms.FormWindowState.Normal;
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "InternalSetToNormalWindowState()", ex.Message));
                throw new TAFException(-1);
            }
        }

        /// <summary>
        /// Sets window state to minimized.
        /// </summary>
        public void SetToMinimizedWindowState() {
            try {
                _tafForm.Invoke(new SimpleCallback(InternalSetToMinimizedWindowState));
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "SetToMinimizedWindowState()", ex.Message));
            }
        }

        private void InternalSetToMinimizedWindowState() {
            try {
                _tafForm.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "InternalSetToMinimizedWindowState()", ex.Message));
                throw new TAFException(-1);
            }
        }

        /// <summary>
        /// Sets window state to maximized.
        /// </summary>
        public void SetToMaximizedWindowState() {
            try {
                _tafForm.Invoke(new SimpleCallback(InternalSetToMaximizedWindowState));
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "SetToMaximizedWindowState()", ex.Message));
            }
        }

        private void InternalSetToMaximizedWindowState() {
            try {
                _tafForm.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            } catch (Exception ex) {
                Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "InternalSetToMaximizedWindowState()", ex.Message));
                throw new TAFException(-1);
            }
        }

		/// <summary>
		/// Sets the location for the TAF window using int values
		/// </summary>
		/// <param name="x">The x position</param>
		/// <param name="y">The y position</param>		
		public void SetLocation(int x, int y)
		{
			// There is no try here, so a TAFException thrown on the UI thread comes back through
			// Invoke to the caller.
			_tafForm.Invoke(new PosCallback(InternalSetLocation), new object[]{x, y});
		}
		
		private void InternalSetLocation(int x, int y)
		{
			// The bounds come from the working area of the screen containing (0,0), so negative
			// values are accepted. On a 1920x1040 area, (1919,1039) is allowed and (1920,0)
			// throws.
			Rectangle rectNew = Screen.GetWorkingArea(new Point(0, 0));

			if ((x < rectNew.Width) && (y < rectNew.Height))
			{		
				_tafForm.Location = new Point(x, y);		
			}
			else
			{
				throw new TAFException(-1);
			}
		}
    #endregion 

    #region Toggle visibility
        /// <summary>
        /// Makes the TAF window visible.
        /// </summary>
        public void Show() {
            _tafForm.Invoke(new SimpleCallback(InternalShow));
        }

        private void InternalShow() {
            try {
                _tafForm.Show();
            } catch (Exception) {
                throw new TAFException(-1);
            }
        }

        /// <summary>
        /// Hides the TAF window.
        /// </summary>
        public void Hide() {
            _tafForm.Invoke(new SimpleCallback(InternalHide));
        }

        private void InternalHide() {
            try {
                _tafForm.Hide();
            } catch (Exception) {
                throw new TAFException(-1);
            }
        }
    #endregion

    #region Joystick and Keys methods
        /// <summary>
        /// Sets the position of the joystick, heartbeat 0-100, jogpad -100 - 100
        /// </summary>
        public void SetJoystickValues(int x, int y, int z) {
            try {
                // These native calls run on the caller's thread, not the UI thread, and their
                // return codes are ignored.
                KtpSetJoystickPos(x, y, z);
            } catch (Exception) {
                throw new TAFException(-1);
            }
        }

        /// <summary>
        /// Press a key with specified key type.
        /// </summary>
        /// <param name="keytype"></param>
        public void PressKey(int keytype) {
            try {
                KtpPressKey(keytype);
            } catch (Exception) {
                throw new TAFException(-1);
            }
        }

        /// <summary>
        /// Release a key with specified key type.
        /// </summary>
        public void ReleaseKey(int keytype) {
            try {
                KtpReleaseKey(keytype);
            } catch (Exception) {
                throw new TAFException(-1);
            }
        }
    #endregion

    #region"Property get/set methods"

        /// <summary>
        /// Gets or sets the title bar text (TAF window .
        /// </summary>
        /// <returns>
        /// The title bar text.
        /// </returns>
        /// <param name="newVal">New title bar text.</param>
        public string TitleBarText {
            get {
                string text = null;
                _tafForm.Invoke(new MethodInvoker(delegate { text = _tafForm.Text; }));
                return text;
            }
            set {
                _tafForm.Invoke(new MethodInvoker(delegate { _tafForm.Text = value; }));
            }
        }

        /// <summary>
        /// Gets or sets whether the control box should be visible or not.
        /// </summary>
        /// <returns>
        /// True if the control box is visible.
        /// </returns>
        /// <param name="newVal">New visibility setting for the control box.</param>
        public bool ControlBox {
            get {
                bool result = false;
                _tafForm.Invoke(new MethodInvoker(delegate { result = _tafForm.ControlBox; }));
                return result;
            }
            set {
                _tafForm.Invoke(new MethodInvoker(delegate { _tafForm.ControlBox = value; }));
            }
        }

        /// <summary>
        /// Gets or sets whether the minimize box should be visible or not.
        /// </summary>
        /// <returns>
        /// True if the minimize box is visible.
        /// </returns>
        /// <param name="newVal">New visibility setting for the minimize box.</param>
        public bool MinimizeBox {
            get {
                bool result = false;
                _tafForm.Invoke(new MethodInvoker(delegate { result = _tafForm.MinimizeBox; }));
                return result;
            }
            set {
                _tafForm.Invoke(new MethodInvoker(delegate { _tafForm.MinimizeBox = value; }));
            }
        }


        /// <summary>
        /// Gets or sets whether the maximize box should be visible or not.
        /// </summary>
        /// <returns>
        /// True if the maximize box is visible.
        /// </returns>
        /// <param name="newVal">New visibility setting for the maximize box.</param>
        public bool MaximizeBox {
            get {
                bool result = false;
                _tafForm.Invoke(new MethodInvoker(delegate { result = _tafForm.MaximizeBox; }));
                return result;
            }
            set {
                _tafForm.Invoke(new MethodInvoker(delegate { _tafForm.MaximizeBox = value; }));
            }
        }

        /// <summary>
        /// Debug GTPU
        /// </summary>
        public bool DebugGTPU {
            // This flag is read only during InternalInit, so it must be set before Init to have
            // any effect.
            set {
                _debugGTPU = value;
            }
        }
    #endregion
    
    
    }
}
