using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RobVCTAFWrapper
{
	public class SingleMdiVGTPU : TafWrapperBase
	{
		public enum RobVCVGTPUKeytype
		{

			/// <summary>VGTPU Stop Button</summary>
			KeyStop = 0xB0,
			/// <summary>VGTPU Forward Button </summary>
			KeyForward = 0xB1,
			/// <summary>VGTPU Start Button</summary>
			KeyStart = 0xB2,
			/// <summary>VGTPU Backward Button</summary>
			KeyBackward = 0xB3,
			/// <summary>VGTPU User 4 Button</summary>
			KeyUser4 = 0xB4,
			/// <summary>VGTPU User 3 Button</summary>
			KeyUser3 = 0xB5,
			/// <summary>VGTPU User 2 Button</summary>
			KeyUser2 = 0xB6,
			/// <summary>VGTPU User 1 Button</summary>
			KeyUser1 = 0xB7,
			/// <summary>VGTPU Hold To Run Button 1</summary>
			KeyHoldToRun1 = 0xB8,
			/// <summary>VGTPU Hold To Run Button 2</summary>
			KeyHoldToRun2 = 0xB9,
		};

		#region Public methods

		/// <summary>
		/// Constructor for the VirtualTPU.
		/// The TAF form is returned.
		/// 
		/// Expected exceptions:
		/// TAFException(-1)	-> Unable to find the TAF path.
		/// </summary>
		public SingleMdiVGTPU(string systemID,
			out System.Windows.Forms.Form tafForm)
		{
			Init(systemID,
				out tafForm);
		}

		#endregion


		#region Private members

		/// <summary>
		/// Initiates the Vtpu.
		/// </summary>
		/// <param name="systemGUID"> GUID of the Robotsystem </param>
		/// <param name="tafForm"> Output Tafform, which can be added to a subwindow </param>
		private void Init(string systemGUID,
			out System.Windows.Forms.Form tafForm)
		{
			tafForm = null;

			// It is registered before any load so that assemblies from the pendant folders resolve
			// through the handler.
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(MyResolveEventHandler);

			string installationpath = string.Empty;

			_tafHelper.GetInstallationPath(out installationpath);
			
			if(_tafHelper.GetTpsPath(systemGUID, out _tpspath, out _sysPath) == 1)
			{
				throw new TAFException(-1);
			}

			string optionRegistryPath = _tafHelper.GetOptionRegistryPath(_sysPath);

			if(_tpspath != string.Empty)
			{
				// Relative loads of native and managed pendant files resolve from vcbin.
				Directory.SetCurrentDirectory(_tpspath);

				string ketopApiPath = _tpspath + @"\ketopapi.dll";
				// ketopapi.dll is loaded up front so that later joystick and key calls can find
				// the native library already in the process.
				TAFHelper.LoadLibrary(ketopApiPath);

				//		if directory exists, get options
				if(optionRegistryPath != null)
					_tafHelper.parseOptionRegistryXml(out _tafHelper.optionInfos,optionRegistryPath);

				_tafHelper.GetLang("/"+systemGUID);
			}

			try
			{
				_tafHelper.GenerateXMLData(systemGUID, _tpspath, _sysPath);
				string configFileName = systemGUID + ".xml";

				Directory.SetCurrentDirectory(_tpspath);

				Assembly tafAssembly = AppDomain.CurrentDomain.Load(AssemblyName);
				Type tafType = tafAssembly.GetType("DRAVEVIO.Robotics.WinCore.TPAppFwk.TafVC", false, true);

				// The constructor receives the full path of the configuration file generated
				// above.
				object[] args = new object[] { _sysPath + @"\" + configFileName };
				object tafInstance = Activator.CreateInstance(tafType, args);

				PropertyInfo formProperty = tafType.GetProperty("MainVCform");
				tafForm = (System.Windows.Forms.Form) formProperty.GetValue(tafInstance, null);
				tafForm.FormBorderStyle = FormBorderStyle.FixedDialog;
			}
			catch(Exception)
			{
				throw new TAFException(-1);
			}
		}

		public void Jog ( int x,int y, int z )
		{
			try
			{
				KtpSetJoystickPos ( x, y, z );
			}
			catch(Exception)
			{
				// Every failure from the native call is reported as TAFException(-1).
				throw new TAFException(-1);
			}
		}

		public void PressKey ( RobVCVGTPUKeytype keytype )
		{
			try
			{
				KtpPressKey ( (int) keytype );
			}
			catch(Exception)
			{
				throw new TAFException(-1);
			}
		}

		public void ReleaseKey ( RobVCVGTPUKeytype keytype )
		{
			try
			{
				KtpReleaseKey ( (int) keytype );
			}
			catch(Exception)
			{
				throw new TAFException(-1);
			}
		}


		#endregion
	}
}
