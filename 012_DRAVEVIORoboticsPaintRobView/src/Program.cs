using System;
using System.Windows.Forms;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.Configuration;
using DRAVEVIO.Robotics.Paint.RobView.Properties;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics;
using DRAVEVIO.Robotics.Paint.RobView.GUILibrary;

namespace DRAVEVIO.Robotics.Paint.RobView
{
	/// <summary>
	/// The main entry point for the application.
	/// </summary>
public class Program
{
    /// <summary>
    /// The static field keeps the named mutex alive and owned for the whole process lifetime. A
    /// second process finds it already created and exits.
    /// </summary>
    static Mutex _singleRobViewMutex;

    internal static int hCoInitializeSecurity = 0;
    /// <summary>
    /// GetDeviceCaps indexes for logical pixels per inch along screen width and height.
    /// </summary>
    private static readonly int LOGPIXELSX = 88;
    private static readonly int LOGPIXELSY = 90;

    /// <summary>
    /// Values mirror the native flags passed straight to CoInitializeSecurity; do not renumber
    /// them.
    /// </summary>
    [Flags]
    public enum EoAuthnCap
    {
        None = 0x00,
        MutualAuth = 0x01,
        StaticCloaking = 0x20,
        DynamicCloaking = 0x40,
        AnyAuthority = 0x80,
        MakeFullSIC = 0x100,
        Default = 0x800,
        SecureRefs = 0x02,
        AccessControl = 0x04,
        AppID = 0x08,
        Dynamic = 0x10,
        RequireFullSIC = 0x200,
        AutoImpersonate = 0x400,
        NoCustomMarshal = 0x2000,
        DisableAAA = 0x1000
    }

    /// <summary>
    /// Passed unchanged to ole32, so these values must match the native constants, as must
    /// RpcImpLevel below.
    /// </summary>
    public enum RpcAuthnLevel
    {
        Default = 0,
        None = 1,
        Connect = 2,
        Call = 3,
        Pkt = 4,
        PktIntegrity = 5,
        PktPrivacy = 6
    }

    public enum RpcImpLevel
    {
        Default = 0,
        Anonymous = 1,
        Identify = 2,
        Impersonate = 3,
        Delegate = 4
    }

	[DllImport("ole32.dll")]
	public static extern int CoInitializeSecurity(IntPtr pVoid,
												  int cAuthSvc,
												  IntPtr asAuthSvc,
												  IntPtr pReserved1,
												  RpcAuthnLevel level,
												  RpcImpLevel impers,
												  IntPtr pAuthList,
												  EoAuthnCap dwCapabilities,
												  IntPtr pReserved3);

	/// <summary>
	/// Gets the device capabilities.
	/// </summary>
	/// <param name="hdc">The HDC.</param>
	/// <param name="nIndex">Index of the n.</param>
	/// <returns></returns>
	[DllImport("gdi32.dll")]
	private static extern int GetDeviceCaps
	(
		IntPtr hdc, // handle to DC
		int nIndex  // index of capability
	);

	/// <summary>
	/// Gets the DC.
	/// </summary>
	/// <param name="hWnd">The h WND.</param>
	/// <returns></returns>
	[DllImport("user32.dll")]
	static extern IntPtr GetDC(IntPtr hWnd);

	/// <summary>
	/// Releases the DC.
	/// </summary>
	/// <param name="hWnd">The h WND.</param>
	/// <param name="hDC">The h DC.</param>
	/// <returns></returns>
	[DllImport("user32.dll")]
	static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);


	/// <summary>
	/// Mains this instance.
	/// </summary>
	[STAThread]
	static void Main()
	{
        bool createdNew = true;
        // initiallyOwned is true, so the first instance owns the mutex from here on.
        _singleRobViewMutex = new Mutex(true, "RobView5", out createdNew);
        if (createdNew == false)
        {
            System.Windows.Forms.MessageBox.Show("An instance of RobView 5 is allready running.", "RobView5 allready running", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return;
        }


        try
        {
            // These settings-driven checks only warn and never stop startup.
            if (Properties.Settings.Default.CheckForAdmin)
            {
                CheckForAdministratorPrivileges();
            }

            if (Properties.Settings.Default.CheckDPI)
            {
                CheckDPI();
            }

		// Must run before COM marshals any interface in this process, and succeeds only once per
		// process. Failure comes back as an HRESULT stored in hCoInitializeSecurity, not as an
		// exception. -1 lets COM choose the authentication services.
		hCoInitializeSecurity = CoInitializeSecurity(IntPtr.Zero, -1, IntPtr.Zero, IntPtr.Zero,
				Program.RpcAuthnLevel.None, Program.RpcImpLevel.Anonymous, IntPtr.Zero, Program.EoAuthnCap.None, IntPtr.Zero);

            //This event handler will catch exceptions on the main app thread (GUI)
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            // Must stay ahead of creating MainForm, because it throws once the application has
            // created a window.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            //This event handler will catch exceptions on threads other than the main thread
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
        }
        catch (Exception ex)
        {
            // A failure anywhere above is reported, but startup continues.
            ShowMessageAndLog(ex);
        }

		// Raises the priority of the whole process, not only the GUI thread.
		System.Diagnostics.Process.GetCurrentProcess().PriorityClass = ProcessPriorityClass.AboveNormal;
		Thread.CurrentThread.Name = "GUI Thread";
		Application.EnableVisualStyles();

        // Export files should always contain a . as decimal separator regardless of Windows regional settings
		System.Globalization.CultureInfo cultureInfo = Application.CurrentCulture.Clone() as System.Globalization.CultureInfo;
		// The unmodified regional culture is kept in _exportCultureInfo, and only the process
		// culture gets '.' as decimal separator. Cloning yields a writable copy, since the current
		// culture may be read-only.
		RobView._exportCultureInfo = Application.CurrentCulture;
		cultureInfo.NumberFormat.NumberDecimalSeparator = ".";
		Application.CurrentCulture = cultureInfo;

		// Runs on a pool thread that Main does not wait for, so the splash screen and MainForm
		// start while the check may still be running.
		System.Threading.Tasks.Task.Factory.StartNew(() =>
			{
				RobView._license.CheckEvaluationLicense();
			});

		// The splash screen is shown only when no debugger is attached.
		if (System.Diagnostics.Debugger.IsAttached == false)
		{
            SplashScreen.Show(Config.Version, RobView._license.Description, 60000);
		}

        //Start main application GUI
		try
		{
			// Exceptions escaping the message loop land here. After the report, Main returns and
			// the process ends.
			Application.Run(new MainForm());
		}
		catch (Exception ex)
		{
			ShowMessageAndLog(ex);
		}
	}


	/// <summary>
	/// Event handler for AppDomain exceptions (threads other than main application thread)
	/// </summary>
	private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
	{
		ShowMessageAndLog(e.ExceptionObject as Exception);
	}

	/// <summary>
	/// Event handler for application exceptions (GUI thread)
	/// </summary>
	private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
	{
		ShowMessageAndLog(e.Exception);
	}

	/// <summary>
	/// Displays a message to alert the user of the exception (and that RobView may be unstable) and logs the exception (in RobViewPluginAPI.Logger)
	/// </summary>
	/// <param name="ex"></param>
	private static void ShowMessageAndLog(Exception ex)
	{
		// Only one level of InnerException goes into details.
		string message = "RobView encountered an unhandled exception, which may result in unstable behaviour."
			+ "\n\n" + "Exception:" + "\n" + ex.Message;
		string details = "StackTrace:" + "\n" + ex.StackTrace;

		if (ex.InnerException != null)
		{
			details = details + "\n" + "\n" + "InnerException:" + "\n" + ex.InnerException.Message
				+ "\n" + "StackTrace:" + "\n" + ex.InnerException.StackTrace;
		}


		// Logged first, so the entry is written even if the popup cannot be shown. Without a main
		// form, the popup is shown on the calling thread.
		PluginAPI.Logger.Internal.LogException(ex);

		// MessageBox cannot be displayed on other threads than main
		if (MainForm.theApp != null && MainForm.theApp.InvokeRequired)
			MainForm.theApp.BeginInvoke((Action)delegate
				{ MessageBoxPopup.Show("Error", message, details, GUILibrary.MessageBox.Button.OK, GUILibrary.MessageBox.Image.Error, ""); });
		else
            MessageBoxPopup.Show("Error", message, details, GUILibrary.MessageBox.Button.OK, GUILibrary.MessageBox.Image.Error, "");
	}

	/// <summary>
	/// Checks for administrator privileges.
	/// </summary>
	private static void CheckForAdministratorPrivileges()
	{
		try
		{
			WindowsIdentity identity = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(identity);
			// Only warns; startup continues without Administrator rights.
			bool runsAsAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
			if (runsAsAdmin == false)
			{
				string message = string.Format(
					"The current user ({0}) does not have Administrator privileges\n\n" +
					"RobView requires Administrator privileges for database access.\n\n" +
					"You can continue, but database related issues might occur!", identity.Name);
                MessageBoxPopup.Show("Missing Administrator Privileges", message, GUILibrary.MessageBox.Button.OK, GUILibrary.MessageBox.Image.Error, "");
			}
		}
		catch (Exception ex)
		{
			System.Windows.Forms.MessageBox.Show(ex.ToString());
			PluginAPI.Logger.Internal.LogException(ex);
		}
	}

	/// <summary>
	/// Checks the DPI.
	/// </summary>
	private static void CheckDPI()
	{
		try
		{
			//to get the actual dpi setting
			Point pt = GetSystemDpi();

			// Only X feeds the percentage. For example, 120 DPI gives 120/96 = 1.25, shown as
			// 125%.
			if (pt.X != 96 || pt.Y != 96)
			{
				float maxtextdpi = pt.X / (float)96;
				int dpi = (int)(maxtextdpi * 100);
				string message = "A DPI setting of " + dpi + "% has been detected, but RobView only supports DPI setting of 100%.\nThis has no impact on the functionality of RobView, but you might experience some layout issues. To avoid this, use DPI setting 100% (see Help for info).";
                MessageBoxPopup.Show("DPI Settings", message, GUILibrary.MessageBox.Button.OK, GUILibrary.MessageBox.Image.Warning, "http://windows.microsoft.com/en-us/windows7/Make-the-text-on-your-screen-larger-or-smaller");
				// Saving false means the warning appears at most once, after the first mismatch.
				Properties.Settings.Default.CheckDPI = false;
				Properties.Settings.Default.Save();

			}
		}
		catch (Exception ex)
		{
			System.Windows.Forms.MessageBox.Show(ex.ToString());
			PluginAPI.Logger.Internal.LogException(ex);
		}
	}

	/// <summary>
	/// Gets the system DPI.
	/// </summary>
	/// <returns></returns>
	public static Point GetSystemDpi()
	{
		Point p;
		p = new Point();

		// A zero handle gives the whole-screen DC, which must be released with the same zero
		// handle.
		IntPtr screen = GetDC(IntPtr.Zero);

		// Get X DPI
		p.X = GetDeviceCaps(screen, LOGPIXELSX);

		// Get Y DPI
		p.Y = GetDeviceCaps(screen, LOGPIXELSY);

		ReleaseDC(IntPtr.Zero, screen);

		return p;
	}


}

}
