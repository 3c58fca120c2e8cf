/*
 * Declares a GUID-tagged interface through which callers set up a window from a configuration
 * file, show, hide, size and place it, and send it joystick and key input.
 */
using System.Runtime.InteropServices;

namespace RobVCTAFWrapper
{
	[GuidAttribute("13F739FE-7B2B-44b8-BDC5-A02CB093EEEA")]
	public interface ITAFWrapper
	{
		void Init( string tpsConfigurationFileName );
		void Show();
		void Hide();
		void Close();
		void SetToNormalWindowState();
		void SetToMinimizedWindowState();
		void SetToMaximizedWindowState();
		void SetLocation( int x, int y );
		void SetJoystickValues( int x, int y, int z );
		int  SetJoystickMode( int mode );
		void PressKey(int keytype);
		void ReleaseKey(int keytype);

		string TitleBarText { set; get; }
		bool ControlBox { set; get; }
		bool MinimizeBox { set; get; }
		bool MaximizeBox { set; get; }
		/// <summary>
		/// Write-only; the interface exposes no getter.
		/// </summary>
		bool DebugGTPU { set; }
	}
}
