using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DRAVEVIO.Robotics.Paint.RobView.Discovery
{
	/// <summary>
	/// Reads the display name of the logged-on user through secur32 GetUserNameEx. Where the
	/// library is missing (not Windows) the call throws and the caller falls back to the user name.
	/// </summary>
	internal static class GetUserNameExUtil
	{
		private const int NameDisplay = 3;

		[DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool GetUserNameEx(int nameFormat, StringBuilder userName, ref uint size);

		internal static string GetUserFullName()
		{
			uint size = 256;
			StringBuilder name = new StringBuilder((int)size);
			if (!GetUserNameEx(NameDisplay, name, ref size))
			{
				throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
			}
			return name.ToString();
		}
	}
}
