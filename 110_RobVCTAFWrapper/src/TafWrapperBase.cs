using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Windows.Forms;

using DRAVEVIO.Robotics.Dcl;

using System.Collections;
using System.Collections.Generic;
using System.Reflection;


namespace RobVCTAFWrapper
{
	/// <summary>
	/// An exception for certain errors in this COM-accessible DLL
	/// </summary>
	/// <remarks>
	/// This exception is used internally in this COM-accessible DLL
	/// </remarks>
	class TAFException : System.Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TAFException()
		{
			// HResult 0 means no specific error code; callers that check HResult cannot tell this
			// apart from success.
			HResult = 0;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <remarks>
		/// Initializes the exception with an errorcode.
		/// </remarks>
		/// <param name="errorcode">The errorcode to initialize the exception with</param>
		public TAFException(int errorcode)
		{
			// Every throw site in these files passes -1, so COM callers see that value as the
			// failing HRESULT.
			HResult = errorcode;
		}
	}




	
	/// <summary>
	/// A wrapper base class for accessing the Rapid Virtual Controller Program Studio through an COM-accessible interface.
	/// </summary>
	/// <remarks>
	/// This class is the base class for the Rapid Virtual Controller Program Studio Wrapper.
	/// It's responsible for the following tasks:
	///		- implementing an interface for accessing Rapid Virtual Controller Program Studio
	///		  functionality through an COM-accessible DLL.
	///	
	/// Thus, this class is mainly used for accessing Rapid Virtual Controller Program Studio through
	/// a COM-accessible interface.
	/// </remarks>
	public class TafWrapperBase : MarshalByRefObject
	{

	#region Support methods for importing TAF methods through kernel32.dll
		
		[DllImport("kernel32.dll", CharSet=CharSet.Auto)]
		protected static extern IntPtr LoadLibrary(string lpFileName);
		#endregion
#region Support methods for importing TAF methods through ketopapi.dll
		/// <summary>
		/// Only the Ex entry point is bound, so the loaded ketopapi must export KtpSetJoystickPosEx
		/// or the first call fails with EntryPointNotFoundException.
		/// </summary>
		[DllImport("ketopapi", EntryPoint="KtpSetJoystickPosEx")]
		protected static extern Int32 KtpSetJoystickPos(Int32 x, Int32 y, Int32 z);
		[DllImport("ketopapi", EntryPoint="KtpPressKey")]
		protected static extern Int32 KtpPressKey(Int32 keytype);
		[DllImport("ketopapi", EntryPoint="KtpReleaseKey")]
		protected static extern Int32 KtpReleaseKey(Int32 keytype);
		#endregion

		#region Support methods for importing TAF methods through ketopapi.dll
		/// <summary>
		/// This entry point may be absent from some ketopapi builds; SetJoystickMode catches
		/// MissingMethodException for that case and returns -1.
		/// </summary>
		[DllImport("ketopapi", EntryPoint="DRAVEVIOSetJoystickMode")]
		protected static extern Int32 DRAVEVIOSetJoystickMode(Int32 mode);
		#endregion
		
	#region "Member data declarations"
		/// <summary>
		/// Holds the path to the TPS directory.
		/// </summary>
		/// 
		protected string _tpspath = string.Empty;
		/// <summary>
		/// Holds the path to the system directory.
		/// </summary>
		/// 
		protected string _sysPath = string.Empty;

		/// <summary>
		/// This is matched exactly against the resolve request name, and Init loads it by this
		/// simple name, so it must stay without a version or extension.
		/// </summary>
		internal const string AssemblyName = "Taf";		
		internal const string AssemblyType = ".exe";		
		private const string logFileName = "c:\\rob.txt";		
		internal TAFHelper _tafHelper;				
	#endregion
		
	#region Constructors and destructors
		/// <summary>
		/// The public constructor.
		/// </summary>
		public TafWrapperBase()
		{
			// The helper must exist before any AssemblyResolve callback, because the resolve
			// handler uses it for option lookup.
			_tafHelper = new TAFHelper();

			RemoveLogFile();
		}
	#endregion	

	#region Public methods and fields		
		/// <summary>
		/// The device platform.
		/// </summary>
		public int DeviceVersion
		{
			get
			{
				int result = 2; // Back compatibility with TAF

				try
				{
					// DevicePlatform is zero-based while DeviceVersion is one-based, so platform 1
					// reports as 2 and platform 2 as 3.
					result = (int)DclBase.Platform + 1;
				}
				catch
				{
					// device was not found, using last setting found in code
				}

				return result;
			}
			set
			{
				// Only 2 and 3 map onto platforms; any other value is ignored without an error.
				if ((value >= 2) && (value <= 3))
				{
					try
					{
						DclBase.Platform = (DevicePlatform)(value - 1);
					}
					catch
					{
						// device was not found, using last setting found in code
					}
				}
			}
		}

		/// <summary>
		/// Sets the joystick mode., 1 = Real HW, 2 = Latch SWPanel, 3 = Freeze SWPanel
		/// </summary>
		public int SetJoystickMode(int mode)
		{
			try
			{
				// The native return code is discarded; 0 only means the call did not throw.
				DRAVEVIOSetJoystickMode(mode);
			}
			catch (System.MissingMethodException)
			{ 
				Trace.WriteLine(string.Format("[RobVCTafWrapper] {0}", "SetJoystickMode()"));
			
				return -1;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "SetJoystickMode()", ex.Message));

				// throw TAFError
				throw new TAFException(-1);
			}
			return 0;
		}
		#endregion

	#region Assembly info
		protected static void SimpleTrace(string msg)
		{
			// Disable trace.
		}

		private void RemoveLogFile()
		{
		}
		/// <summary>
		/// Sorts by assembly full name with the current culture's ordering.
		/// </summary>
		private static int CompareAssemblies(DictionaryEntry x, DictionaryEntry y)
		{
			return ((string)x.Key).CompareTo(y.Key);
		}

		public static void ShowAssemblies(bool list) 
		{
			try
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				
				// When the list is enabled, entries are sorted by name before tracing;
				// assembly.Location is empty for in-memory assemblies and is traced as is.
				if((assemblies != null) && (assemblies.Length > 0))
				{
					List<DictionaryEntry> info = new List<DictionaryEntry>(assemblies.Length);
					
					foreach(Assembly assembly in assemblies)
					{
						info.Add(new DictionaryEntry(assembly.FullName, assembly.Location));
					}
					
					SimpleTrace(string.Format("Assemblies loaded in domain: '{0}'  #: {1}", AppDomain.CurrentDomain.FriendlyName, info.Count));
					
					if(list)
					{
						info.Sort(new Comparison<DictionaryEntry>(CompareAssemblies));
						
						foreach(DictionaryEntry entry in info)
						{
							SimpleTrace(string.Format("  assembly: '{0}'", entry.Key.ToString()));							
							SimpleTrace(string.Format("  location:    '{0}'", entry.Value.ToString()));							
						}
					}
				}
			}
			catch(Exception ex)
			{
				Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "ShowAssemblies()", ex.Message));
			}
		}

		/// <summary>
		/// Returns the file name to load and sets path to a full path only for rooted input. Null
		/// or empty names are caught and logged here, and the method returns an empty name without
		/// throwing.
		/// </summary>
		private string GetAssemblyName(string assemblyName, ref string path)
		{
			string name = string.Empty;

			try
			{
				if(assemblyName == null)
				{
					throw new ArgumentNullException("assemblyName");
				}
				if(assemblyName.Length == 0)
				{
					throw new ArgumentException("assemblyName");
				}
				
				
				assemblyName = assemblyName.Trim();
				
				// Public key token assembly check.
				if(assemblyName.Contains("PublicKeyToken"))
				{
					// Strong-named requests are turned into "<simple name>.dll" with no path, so
					// they are probed later through the option and TPS directory fallbacks. If
					// there is no comma after the first character, the result is empty.
					path = string.Empty;
					
					// format: VCTafWrapper, Version=1.0.9.0, Culture=neutral, PublicKeyToken=9cc3505c823dc6ea
					int commaPos = assemblyName.IndexOf(",");
					
					if(commaPos > 0)
					{
						name = assemblyName.Substring(0, commaPos);
						name += ".dll";
					}

					return name;
				}
				
				// Not public key token assembly.

				try
				{
					// Relative names keep path empty, so the handler skips a direct LoadFrom and
					// falls through to the option and TPS lookups.
					if(Path.IsPathRooted(assemblyName))
					{
						// locate full path
						path = Path.GetFullPath(assemblyName);
						
						// Locate the file name.
						name = Path.GetFileName(path);
					}
					else
					{
						name = Path.GetFileName(assemblyName);
					}
				}
				catch(SystemException)
				{
					// An invalid path character makes the whole requested string the name, so the
					// later LoadFrom calls will most likely fail and be logged.
					path = string.Empty;
					name = assemblyName;
				}
			}
			catch(Exception ex)
			{
				Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "GetAssemblyName()", ex.Message));
			}

			return name;
		}

		/// <summary>
		/// This method handles the AssemlyResolve event.
		/// When an assembly is missing, this method will be invoked.
		/// </summary>
		protected Assembly MyResolveEventHandler(object sender, ResolveEventArgs args)
		{
			string path = string.Empty;

			string assemblyName = GetAssemblyName(args.Name, ref path);
			Assembly asmbl = null;
			
			// Filter path for optional exe.
		    try
            {
                // The pendant executable is requested by its simple name "Taf", and it lives in
                // the TPS directory as Taf.exe.
                if (args.Name == AssemblyName)
                {
                    path = _tpspath + "\\" + args.Name + AssemblyType;
                }

                if (path != null && path.Length > 0)
                {
                    asmbl = Assembly.LoadFrom(path);
                }

                // Lookup order is explicit path, installed option directories, the name as given,
                // and then the TPS directory. Each later step runs only if the earlier one found
                // nothing.
                if (asmbl == null)
                {
                    if (_tafHelper.checkForOptions(assemblyName, _sysPath, out path))
                    {
                        asmbl = Assembly.LoadFrom(path);
                    }
                    else
                    {
                        try
                        {
                            asmbl = Assembly.LoadFrom(assemblyName);
                        }
                        catch (Exception)
                        {
                            // A failure here reaches the outer catch, is logged, and the handler
                            // returns null, so the runtime reports the original load failure.
                            path = _tpspath + "\\" + assemblyName;
                            asmbl = Assembly.LoadFrom(path);
                        }
                    }
                }

		        return asmbl;
			}
			catch(Exception ex)
			{
				Trace.WriteLine(string.Format("[RobVCTafWrapper] {0} {1}", "MyResolveEventHandler()", ex.Message));
			}
			return asmbl;
        }
	#endregion
	}
}
