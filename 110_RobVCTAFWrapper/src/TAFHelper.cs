using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Microsoft.Win32;
using DRAVEVIO.Robotics.RobAPI.Interop.RobCtrlInfoLib;
using RobObjectBrowserLib = DRAVEVIO.Robotics.RobAPI.Interop.RobObjectBrowserLib;
using DCLBase = DRAVEVIO.Robotics.Dcl.DclBase;
using RobDataClass = DRAVEVIO.Robotics.RobAPI.Interop.RobDataLib.RobDataClass;
using RobInParams = DRAVEVIO.Robotics.RobAPI.Interop.RobDataLib.RobInParams;
using RobCallType = DRAVEVIO.Robotics.RobAPI.Interop.RobDataLib.RobCallType;

namespace RobVCTAFWrapper
{
	/// <summary>
	/// Summary description for TAFHelper.
	/// </summary>
	internal class TAFHelper
	{
		#region private data

		/// <summary>
		/// Writer for the configuration file; it stays null until GenerateXMLData opens a file, and
		/// the PutElement methods write nothing while it is null.
		/// </summary>
		XmlTextWriter w;

		private string _systemGuid = string.Empty;
		
		// Last used language.
		private string _lang   = string.Empty;
		/// <summary>
		/// While true, checkForOptions still has to add the language resource folders of every
		/// option; ResetTAFWrapper sets it back to true.
		/// </summary>
		private bool _dojustonce = true;
		// Kept up to date with up-to-date paths.
		public OptionInfo[] optionInfos;

		// List of all TAF .dll files.
		private ArrayList _arrList;
		
		// List of all TAF default resource .dll files, i.e. 
		// <option_path>/<language>/<option>/<option>.resources.dll.
		private ArrayList _defResArrList;
		
		/// <summary>
		/// Negative counts that mean a retrieval mode instead of an element count, passed in
		/// noOfElts of the retrieval parameters.
		/// </summary>
		private enum RobRetrievalMode
		{
			RetrieveOptimal = -1,
			RetrieveAll = -2,
			RetrieveNoElts = -3
		}

		#endregion
		
		#region Constructor

		public TAFHelper()
		{
			w = null;
		}
		#endregion
		
		/// <summary>
		/// The active language.
		/// </summary>
		public string CurrentLanguage
		{
			get { return _lang; }
		}
		
               
		#region PInvoke methods
		// Load the library.
		[DllImport("kernel32.dll", CharSet = CharSet.Auto)] 
		public static extern IntPtr LoadLibrary(string lpFileName);
		
		#endregion
               

		#region GetRAPIInfo

		/// <summary>
		/// Get a HomePC scan system info.
		/// </summary>
		/// <param name="pInfo">IRobCtrlInfo instance with the scan.</param>
		/// <param name="netScanID">Unique id.</param>
		/// <param name="systemGUID"> The systems GUID we want </param>
		/// <param name="relPath"> The release path for the system </param>
		/// <param name="sysPath"> The systems path </param>
		public void GetCtrlInfo(IRobCtrlInfo pInfo, uint netScanID, string systemGUID, out string relPath, out string sysPath)
		{
			relPath = string.Empty;
			sysPath = string.Empty;

			try
			{
				if (pInfo == null)
					return;

				// A direct cast throws InvalidCastException when the object does not implement
				// IRobCtrlIdentity; the catch below logs it, so the null check that follows cannot
				// catch that case.
				IRobCtrlIdentity pIdentity = (IRobCtrlIdentity) pInfo;

				if (pIdentity == null)
					return;

				string guid;
				pIdentity.GetSystemID(netScanID, out guid);

				// Paths are read only for the controller whose system ID equals the requested
				// GUID; for any other controller both outputs stay empty.
				if( systemGUID == guid )
				{
					pIdentity.GetReleasePath(netScanID, out relPath);
					pIdentity.GetCtrlAddress(netScanID, out sysPath);
				}
			}
			catch( Exception ex )
			{
				// disregard exceptions s.t. GetSystemID() and GetCtrlAddress().				
				System.Diagnostics.Trace.WriteLine("[RobVCTafWrapper] GetCtrlInfo()  {0}", ex.Message );
			}
		}
		

		/// <summary>
		/// Polls the controller list up to 20 times until it returns entries, then stops at the
		/// first controller whose release path is not empty. Both outputs stay empty if none
		/// matches.
		/// </summary>
		public void ScanForReleasePath( string systemGUID, out string relPath, out string sysPath)
		{
			relPath = string.Empty;
			sysPath = string.Empty;

			try
			{
				RobCtrlInfo pInfo = new RobCtrlInfoClass();
				RobRetrievalParams retrievalParams = new RobRetrievalParams();

				// RetrieveAll List of unstarted and running controllers and other resources
				// noOfElts = -2, Retrieve all available items; unlimited number of elements
				// mark = 0, start position index
				// bLast = 0,when false, enumerate from the first item in the list 
				//when true, enumerate backwards from the last item in the list.

				pInfo.Init();
				// RetrieveAll asks for every element; after the call noOfElts holds the number
				// actually returned, and the loop reads that number.
				retrievalParams.noOfElts = (int) RobRetrievalMode.RetrieveAll;
				retrievalParams.mark = 0;
				retrievalParams.bLast = 0;
				

				// So the COM server has time to find controllers...
				for( int i = 0; i < 20; i++)
				{
					IRobEnumCtrlIdentity iEnum;

					retrievalParams.noOfElts = (int) RobRetrievalMode.RetrieveAll;
					pInfo.GetCtrlList(ref retrievalParams, out iEnum);

					if((retrievalParams.noOfElts > 0) && (iEnum != null))
					{
						AvailableCtrlsListItem item;
						uint actualGet = 0;

						// For all scanned controllers...
						for( int j = 0 ; j < retrievalParams.noOfElts ; j++ )
						{
							iEnum.RemNext( 1, out item, out actualGet );

							// Each call first resets relPath and sysPath, so after the loop they
							// belong to the last controller checked.
							GetCtrlInfo(pInfo, item.netScanID, systemGUID, out relPath, out sysPath);

							// If we found a controller...
							if( relPath != string.Empty )
								j = retrievalParams.noOfElts;
						}

						// Quit when we have found a controller.
                        i = 20;
					}

					// Wait for controllers.
					System.Threading.Thread.Sleep(500);
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine("[RobVCTafWrapper] ScanForReleasePath() {0}", ex.Message );
			}
		}

		/// <summary>
		/// Scans the controllers for the one with the given system GUID and reads its version.
		/// </summary>
		/// <param name="systemGuid"> The system GUID to look for </param>
		/// <param name="versionMajor"> Major version, 0 if not found </param>
		/// <param name="versionMinor"> Minor version, 0 if not found </param>
		private void ScanForControllerVersion( string systemGuid, out uint versionMajor, out uint versionMinor )
		{
			versionMajor = 0;
			versionMinor = 0;
							
			try
			{
				RobCtrlInfo pInfo = new RobCtrlInfoClass();
				RobRetrievalParams retrievalParams = new RobRetrievalParams();

				// RetrieveAll List of unstarted and running controllers and other resources
				pInfo.Init();
				retrievalParams.noOfElts = (int)RobRetrievalMode.RetrieveAll;
				retrievalParams.mark = 0;
				retrievalParams.bLast = 0;
				
				// So the COM server has time to find controllers...
				for( int i = 0; i < 20; i++)
				{
					IRobEnumCtrlIdentity iEnum;

					retrievalParams.noOfElts = (int)RobRetrievalMode.RetrieveAll;
					pInfo.GetCtrlList(ref retrievalParams, out iEnum);

					if((retrievalParams.noOfElts > 0) && (iEnum != null))
					{
						AvailableCtrlsListItem item;
						uint actualGet = 0;

						// For all scanned controllers...
						for( int j = 0 ; j < retrievalParams.noOfElts ; j++ )
						{
							// Get next controller (item) from list.
							iEnum.RemNext( 1, out item, out actualGet );
						
							// A failed cast yields null here, and that controller is skipped
							// instead of throwing.
							IRobCtrlIdentity space = pInfo as IRobCtrlIdentity;
							try
							{
								if( space != null )
								{
									string guid;
									space.GetSystemID( item.netScanID, out guid );

									// Is this our controller.
									if( systemGuid == guid )
									{
										space.GetControllerVersion(item.netScanID, out versionMajor, out versionMinor);
									}
								}
							}
							catch
							{
								// Disregard exceptions s.t. GetSystemID() and 
								// GetControllerVersion().
							}

							// Found a controller, break the loop.
							if (versionMajor > 0)
								break;
						}

						// One non-empty list is enough; it is not polled again even when no
						// controller matched.
						break;
					}

					// Wait for controllers.
					System.Threading.Thread.Sleep(500);
				}
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine("[RobVCTafWrapper] ScanForControllerVersion() {0}", ex.Message );
			}
		}

		public bool GetControllerVersion(string systemGuid, out uint major, out uint minor)
		{
			major = 0;
			minor = 0;
			
			try
			{
				ScanForControllerVersion(systemGuid, out major, out minor);
				// Version 0.0 is treated as not found, so a major version of 0 counts as failure.
				return (major != 0);
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine("[RobVCTafWrapper] GetControllerVersion() {0}", ex.Message );
			}
			
			return false;
		}
		

		#endregion

		/// <summary>
		/// Returns the folder holding option_registry.xml for the given system path,
		/// or null if none is found.
		/// </summary>
		/// <param name="systemPath"> The systems path </param>
		public string GetOptionRegistryPath(string systemPath)
		{
			// The internal folder is checked first, then internal\system; the first folder that
			// holds option_registry.xml wins.
			string registryPath = Path.Combine(systemPath, "internal");
			if( File.Exists(Path.Combine(registryPath, "option_registry.xml")) )
				return registryPath;

			registryPath = Path.Combine(registryPath, "system");
			if( File.Exists(Path.Combine(registryPath, "option_registry.xml")) )
				return registryPath;

			return null;
		}
				
		/// <summary>
		/// Gets the vcbin path of the release used by the given system.
		/// Returns 0 on success and 1 on failure.
		/// </summary>
		/// <returns></returns>
		public int GetTpsPath( string systemGUID, out string tpspath, out string sysPath )
		{
			tpspath = string.Empty;
			sysPath = string.Empty;

            try
            {
                // Returns 1 when no controller with this GUID reports a release path; tpspath then
                // stays empty.
                string releasePath = string.Empty;
                ScanForReleasePath(systemGUID, out releasePath, out sysPath);

                // Error. 
                if( releasePath == string.Empty )
					return 1;

				// Return vcbin dir.
				tpspath = releasePath + @"\vcbin";
                return 0;
            }
            catch (Exception ex)
            {
				System.Diagnostics.Trace.WriteLine("[RobVCTafWrapper] GetTpsPath() {0}", ex.Message );
				return 1;
            }
		}

		/// <summary>
		/// Get the Robotstudio installation path
		/// </summary>
		/// <param name="installationpath"> The installation path to RobotStudio if it exist </param>
		public void GetInstallationPath(out string installationpath)
		{
			installationpath = string.Empty;

			try
			{
				// Opening the COM server key throws NullReferenceException on GetValue when the
				// key is absent; the catch leaves the path empty.
				RegistryKey RobotStudioPath = Registry.ClassesRoot.OpenSubKey(@"CLSID\{AE5E2857-AB93-4457-AA9F-F48144E05590}\LocalServer32", false);
				string  val = (string)RobotStudioPath.GetValue("");
				// remove last entry in the string
				string path = @"/\";
				// Splits on both '/' and '\' so that only the last path segment (the executable
				// name) is measured.
				char[]sep = path.ToCharArray();
				string[] strArr = null;
				strArr = val.Split(sep);
				// A leading quote is removed. The last segment from the split keeps its trailing
				// quote, so the quote is removed together with the segment. Example: "C:\A\b.exe"
				// gives C:\A\.
				if( val.StartsWith("\"") )
				{
					string vall = (val.Substring(1, val.Length -1));
					val = vall;
				}
				installationpath = val.Remove(val.Length-strArr[strArr.Length-1].Length, strArr[strArr.Length-1].Length);
			}
			catch( Exception ex )
			{
				System.Diagnostics.Trace.WriteLine("[RobVCTafWrapper] GetInstallationPath() {0}",  ex.Message );
			}
		}
		
		#region PutElement methods

		// add simple element to XML configuration file
		public void PutSimpleElement(string name, string val)
		{
			if (w != null)
			{
				w.WriteStartElement(name);
				w.WriteString(val);
				w.WriteEndElement();
			}
		}

		// add complex element to XML configuration file
		public void PutComplexElement(string startElementName, string attribName1, string attribValue1, string attribName2, string attribValue2, string textstr)
		{
			if (w != null)
			{
				w.WriteStartElement(startElementName);
				w.WriteAttributeString(attribName1, attribValue1);
				w.WriteAttributeString(attribName2, attribValue2);
				w.WriteString(textstr);
				w.WriteEndElement();
			}
		}

		#endregion
		
		/// <summary>
		/// Generate the XML config file that the TAF uses
		/// </summary>
		/// <param name="systemGUID"> The Robotsystem GUID </param>
		/// <param name="tpspath"> The TAF path </param>
		/// <param name="sysPath"> The Robot system path</param>
		public void GenerateXMLData(string systemGUID, string tpspath, string sysPath)
		{
			try
			{
				_systemGuid = systemGUID;

				string fileName = systemGUID + ".xml";
				
				// The file is named <GUID>.xml and is written in the system folder as UTF-16.
				this.w = new XmlTextWriter( sysPath + @"\" + fileName, Encoding.Unicode );

				this.w.Formatting = Formatting.Indented;
				this.w.Indentation = 8;

				this.w.WriteStartDocument();
				this.w.WriteStartElement("tafAppConfig");
				
				// Write explicit data.
				PutSimpleElement("appRoot", tpspath + @"\");
				// The root control gets "/" plus the GUID as initParam, the same form GetLang
				// receives.
				PutComplexElement("appRootControl", "assemblyName", @"TpsAppRootCtrl.dll", "initParam", "/" + systemGUID, "DRAVEVIO.Robotics.Tps.TpsAppRootCtrl");

				// Read existing data from file.
				XmlTextReader reader = null;
				string oldfilepath =  tpspath + @"\TpsConfiguration.xml";
				try
				{
					reader = new XmlTextReader(oldfilepath);
					reader.XmlResolver = null;

					// Only the children of tafAppConfig are copied from TpsConfiguration.xml.
					// appRoot and appRootControl are skipped because they were already written
					// above with this system's values.
					while (reader.Read()) 
					{
						// If we find a tafAppconfig element place the data between the root elements		
						//	
						if (reader.NodeType == XmlNodeType.Element) 
						{
							if (reader.Name == "tafAppConfig") 
							{
								while (reader.Read() && reader.NodeType != XmlNodeType.EndElement) 
								{
									if (reader.NodeType == XmlNodeType.Element) 
									{			
										switch (reader.Name)
										{
											// Copy all that is inside tafAppConfig, but not
											// appRoot, or appRootControl.
											case "appRoot":
												// Skip moves on to the next sibling, so continue
												// returns to the loop test without reading past it.
												reader.Skip();
												continue;
												
											case "appRootControl":
												reader.Skip();
												continue;

											default:
												// ReadOuterXml also moves past the element, so the
												// loop's next Read does not duplicate it.
												string elementString = reader.ReadOuterXml();
												this.w.WriteRaw(elementString);
												break;
										}
									}
								}
							}
							else
								reader.Skip();
						}
					}
				}
				catch( Exception ex )
				{
					// When the template is missing or unreadable, the file still gets only the two
					// explicit elements.
					System.Diagnostics.Trace.WriteLine( string.Format("[RobVCTafWrapper] GenerateXMLData exception: '{0}'", ex.ToString()));
				}
				finally
				{
					if( reader != null )
						reader.Close();
				}

				

				// close tafAppconfig element
				w.WriteEndElement();
				// close file
				w.Flush();
				w.Close();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("[RobVCTafWrapper] GenerateXMLData() {0}", ex.Message );
				System.Console.WriteLine("[RobVCTafWrapper] GenerateXMLData Exception: {0}", ex.Message );
			}
		}

		/// <summary>
		/// Scans all installed controllers for language.
		/// </summary>
		public string GetLang(string systemGUID)
		{
			try
			{
				//	First attempt to get the language through the DCLBase and Rapi data access
				if( _lang == null || _lang == string.Empty )
				{
					try
					{
						_lang = GetLanguage(systemGUID + "/CONFIG/SYS/LOCALIZATION/Language/Value");
					}
					catch( Exception ex )
					{
						System.Diagnostics.Trace.WriteLine(string.Format("[RobVCTafWrapper] GetLang exception: '{0}'", ex.ToString()));
					}
				}

				//	Second attempt for old systems
				//	Get language from RapiObjectBrowser, e.g. /1B1CC947-A616-482E-BE54-4A7BD9CB4269/CONFIG/SYS/LANGUAGE
				if( _lang == null || _lang == string.Empty )
				{
					try
					{
						_lang = GetLanguage2(systemGUID + "/CONFIG/SYS/LANGUAGE");
					}
					catch( Exception ex )
					{
						System.Diagnostics.Trace.WriteLine(string.Format("[RobVCTafWrapper] GetLang exception: '{0}'", ex.ToString()));
					}
				}
			}
			finally
			{
				//	if no language is set, default to English
				if( _lang == null || _lang.Length == 0 )
					_lang = "en";

				//	At all instances, it is important to setup the access path for the 
				//	data.
				SetUrl(systemGUID);
			}

			return this._lang;
		}
        
		/// <summary>
		/// This method sets up the URL for the data access using the 
		/// triple slash ("///")technology.  This URL does not require any 
		/// network connection.
		///
		/// @param url  The url to the robot  The url must contain the GUID.
		/// </summary>
		private void SetUrl(string url)
		{
			DCLBase.ControllerUrl = url;
		}


		private string GetLanguage(string Url)
		{
			string retVal = null;
			try
			{
				RobInParams robInParams = new RobInParams();

				robInParams.callType = RobCallType.CALLSYNC;
				robInParams.timeOut  = 5 * 1000;
				RobDataClass robData = new RobDataClass();
				robData.Init(Url);
				robData.Get(ref robInParams, out retVal);
				
				if(retVal != null && retVal != string.Empty)
				{
					// Trailing NUL characters from the controller buffer are stripped before the
					// value is compared with folder names.
					retVal = retVal.TrimEnd( new char[]{'\0'} ).Trim();

					System.Diagnostics.Trace.WriteLine(
						string.Format("[RobVCTafWrapper] Active language: '{0}'", retVal));
				}
			}
			catch(Exception e)
			{
				System.Diagnostics.Trace.WriteLine(
					string.Format("[RobVCTafWrapper] GetLanguage exception: '{0}'", e.ToString()));
			}
			
			return retVal;
		}


		/// <summary>
		/// Reads the language of old systems through the object browser.  The name of 
		/// the first object found at the given url is returned, or null if none is found 
		/// or an error occurred.
		/// </summary>
		/// <param name="Url">The URL of the language object.</param>
		private string GetLanguage2(string Url)
		{	
			string retVal = null;

			try
			{
				//	Create the paramters to be set 
				RobObjectBrowserLib.RobInParams robInParams = new RobObjectBrowserLib.RobInParams();
				RobObjectBrowserLib.RobRetrievalParams robRetParms = new RobObjectBrowserLib.RobRetrievalParams();

				//	Set the call type to SYNC (blocking call)
				robInParams.callType = RobObjectBrowserLib.RobCallType.CALLSYNC;
				robInParams.timeOut  = 5 * 1000;	//	time out value in milliseconds

				//	Set to retrieve the optimal number of elements
				robRetParms.noOfElts =  (int)RobRetrievalMode.RetrieveOptimal;
				robRetParms.mark = 0; 
				robRetParms.bLast = 0;

				//	Retrieval and Object Browser objects 
				RobObjectBrowserLib.IRobEnumObjectInfo isenum;
				RobObjectBrowserLib.RobObjectBrowserClass robObr = new RobObjectBrowserLib.RobObjectBrowserClass();
				robObr.Init(Url);
				robObr.GetEnumObject(ref robInParams, ref robRetParms, out isenum);

				if(isenum != null)
				{
					//	get from enumeration list
					RobObjectBrowserLib.RobObjectInfo bja;
					uint actGetCnt = 0;
					isenum.RemNext(1, out bja, out actGetCnt);
					// Only an enumeration that returns exactly one element gives a name; otherwise
					// null is returned.
					if(actGetCnt == 1)
						retVal = bja.objname;
				}

				if(retVal != null && retVal != string.Empty)
				{
					retVal = retVal.TrimEnd( new char[]{'\0'} ).Trim();

					System.Diagnostics.Trace.WriteLine(
						string.Format("[RobVCTafWrapper] Active language: '{0}'", retVal));
				}
			}
			catch( Exception e)
			{
				System.Diagnostics.Trace.WriteLine(
					string.Format("[RobVCTafWrapper] GetLanguage2 exception: '{0}'", e.ToString()));
			}
			
			return retVal;
		}

        #region java language

        /// <summary>
		/// Sets the default resource name of default language depending on options loaded.
		/// </summary>
		/// <param name="fi"> A Fileinfo Array </param>
		private void SetDefaultResourceName( FileInfo[] fi )
		{
			// Only the first file of each option's resource folder is recorded.
			if(  _defResArrList == null )
				_defResArrList = new ArrayList();
			
			if( fi != null )
			{
				foreach( FileInfo f in fi )
				{
					_defResArrList.Add(f);
					break;
				}
			}
		}

		/// <summary>
		/// Returns true if passed string is a language assembly.
		/// Note that the parameter assemblyName is supposed to be languaged assembly.
		/// </summary>
		/// <param name="assemblyName"> Assembly Name </param>
		/// <returns></returns>
		private bool IsDefaultResourceName( string assemblyName )
		{
			// Both names are brought to the "<name>.dll" form and compared without regard to case;
			// a stored name is assumed to end in ".resources.dll".
			int rsLength = ".resources.dll".Length;

			if( assemblyName.EndsWith(".resources.dll") )
			{
				//We remove ".resources.dll" and add ".dll" to file name.
				assemblyName = 
					assemblyName.Remove(assemblyName.Length-rsLength, rsLength)+".dll";
			}

			if( _defResArrList != null )
			{
				foreach( FileInfo fi in _defResArrList )
				{
					//We remove ".resources.dll" and add ".dll" to file name.
					string temp = 
						fi.Name.Remove(fi.Name.Length-rsLength, rsLength)+".dll";

					if( temp.ToLower() == assemblyName.ToLower() )
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Adds'<CurrentLanguage>/tps/' before filename and appends '.resources.dll' 
		/// to filename (without extension).
		/// 
		/// Note that assembly name should be passed in wihout extension, e.g. 
		/// <option path>/<Language>/tps/TpsProgramEditor.resources.dll should 
		/// be passed in as TpsProgramEditor (no version, .dll, .resources.dll)
		/// </summary>
		/// <param name="assemblyName"> The assembly name to load </param>
		/// <returns> The fullpath to the file </returns>
		private string GetFullLanguageResourceName( string assemblyName )
		{
			int fulLength = ".dll".Length;
			string candidate = string.Empty;

			//Add '.resources.dll' (with language specific modifications)
			if( assemblyName.EndsWith(".resources.dll") )
				candidate = assemblyName;
			else
				candidate = assemblyName.Remove(assemblyName.Length-fulLength,fulLength) + 
					".resources.dll";

			if( _defResArrList != null )
			{
				foreach( FileInfo fi in _defResArrList )
				{
					string temp1 = fi.FullName.Replace("\\","/");

					//Adding '/<CurrentLanguage>/tps/'
					string temp2 = 
						(CurrentLanguage+"/tps/"+candidate).Replace("\\","/");

					// Separators are unified to '/' so that the "<lang>/tps/<name>" suffix matches
					// no matter which slash was used.
					if( temp1.EndsWith( temp2) )
						return fi.FullName;
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// We want to clear any information about option dll's if language has changed 
		/// since we want to re-scan the C# option dll's and return the correct resource 
		/// dll's.
		/// </summary>
		private void ResetTAFWrapper()
		{
			//Since language has changed, must re-set.
			_dojustonce = true;

			if( _arrList != null )
			{
				_arrList.Clear();
				_arrList = null;
			}

			if( _defResArrList != null )
			{
				_defResArrList.Clear();
				_defResArrList = null;
			}
		}

		/// <summary>
		/// Sets current language according to active controller.
		/// Returns true if active controller is different from stored.
		/// </summary>
		/// <returns></returns>
		public bool UpdateLanguage()
		{
			String newCurrentLanguage = "";

			if( _systemGuid.Equals(string.Empty) )
				return false;

			// GetLang returns the stored _lang unless it is empty, so _lang is cleared to read
			// the language again from the controller.
			String oldLanguage = _lang;
			_lang = string.Empty;
			newCurrentLanguage = GetLang("/"+this._systemGuid);

			if( newCurrentLanguage != oldLanguage )
			{
				_lang = newCurrentLanguage;
				return true;
			}

			return false;
		}

		/// <summary>
		///  The logic is this: 
		///  
		///	 -Adds DirectoryInfo of inparam directoryInfo to list inparam list.
		///  
		///  -filters out.
		///	 
		///  -Returns files for which filter is true.
		/// </summary>
		/// <param name="di"> The Directory </param>
		/// <param name="filter"> A Filter mask </param>
		/// <param name="list"> A list of files to check in</param>
		/// <returns></returns>
		private FileInfo[] AddFiles( DirectoryInfo di, string filter, ArrayList list )
		{
			FileInfo[] fis = null;

			// Returns null when the folder does not exist, and nothing is added to the list.
			if( di.Exists )
			{
				//Filter all files matching the filter.
				fis = di.GetFiles( filter ) ;
				
				//Add files to inparam list.
				list.AddRange( fis );
			}

			//Return the files found.
			return fis;
		}
		#endregion

		/// <summary>
		/// Searches the given resource for <assemblyName> and returns the fullpath [sysPath\<option_path>\tps\<assemblyname>] 
		/// of the assembly.
		/// Note that "/tps/" is prepended to assemblyname.
		/// </summary>
		public bool checkForOptions( string assemblyName, string sysPath, out string fullPath )
		{
			fullPath = string.Empty;

			//If language is changed, then we must re-scan list.
			if( UpdateLanguage() )
				ResetTAFWrapper();

			if( _arrList == null )
			{
				//Prepare to add ministream.
				_arrList = new ArrayList();

				//Add ministream.
				DirectoryInfo di = new DirectoryInfo(sysPath);
				AddFiles(di, "*.dll", _arrList);


				//Add HOME folder (controller executable folder).
				di = new DirectoryInfo(sysPath+@"\"+@"HOME");
				AddFiles(di, "*.dll", _arrList);

				// optionInfos must already be set by parseOptionRegistryXml; a null array throws
				// here.
				foreach(OptionInfo oi in this.optionInfos)
				{
					try 
					{
						di = new DirectoryInfo(oi.RemotePath + "/tps" );
						AddFiles(di, "*.dll", _arrList);
					}
					catch( System.IO.DirectoryNotFoundException dnfe )
					{
						System.Diagnostics.Trace.WriteLine(
							string.Format("[RobVCTafWrapper] checkForOptions exception: '{0}'", dnfe.ToString()));
					}
				}
			}

			if( CurrentLanguage != string.Empty && 
				_dojustonce == true )
			{
				_dojustonce = false;

				foreach( OptionInfo oi in this.optionInfos )
				{
					// Resource folders follow <option>/language/<lang>/tps and are added to the
					// same list as the assemblies.
					string path = string.Format("{0}/language/{1}/tps", 
						oi.RemotePath, CurrentLanguage);

					DirectoryInfo di = new DirectoryInfo(path);
					FileInfo[] fi = AddFiles(di, "*.resources.dll", _arrList);
					
					//Store default resource name for each option.
					SetDefaultResourceName(fi);
				}
			}
			
			// The first name match wins, so the system folder takes precedence over HOME, and HOME
			// over the option folders.
			foreach( FileInfo fi in _arrList )
			{
				//Search list.
				if( fi.Name.ToLower() == assemblyName.ToLower() )
				{
					fullPath = fi.FullName;
					return true;
				}
			}

			//Not in list? If it is a default resource dll we want- return it.
			if( CurrentLanguage != "en" && CurrentLanguage != string.Empty
				&& IsDefaultResourceName(assemblyName) )
			{
				// It can still return true with an empty path when no stored resource is under the
				// current language.
				fullPath = GetFullLanguageResourceName(assemblyName);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// This is used when ever an option registry xml is parsed!!!
		/// </summary>
		/// <param name="oInfos"> An array of Optioninfo Objects </param>
		public void parseOptionRegistryXml( out OptionInfo[] oInfos, string path )
		{
			string optionfiles = Path.Combine(path,"option_registry.xml");

			XmlTextReader reader = new XmlTextReader(optionfiles);
			reader.XmlResolver = null;
			ArrayList oiList = new ArrayList();

			while( reader.Read() )
			{
				if( reader.NodeType == XmlNodeType.Element && 
					reader.Name == "entry" )
				{
					// Attributes missing from an entry give null name or path in the OptionInfo.
					oiList.Add( new OptionInfo( reader.GetAttribute("option"), reader.GetAttribute("path")));
				}
			}
			
			reader.Close();

			oInfos = new OptionInfo[oiList.Count];
			for( int i = 0; i < oiList.Count ; i++ )
				oInfos[i] = (OptionInfo) oiList[i];
		}

		/// <summary>
		/// Inner class used for option registry xml parsing!
		/// </summary>
		public class OptionInfo
		{
			string _name = string.Empty;
			string _remotePath = string.Empty; 
			string _localPath = string.Empty;
			
			public OptionInfo( string name, string remotePath )
			{
				_name = name;
				_remotePath = remotePath;
			}
			
			public string Name   
			{ 
				get { return _name; } 
			}

			public string RemotePath 
			{
				get { return _remotePath; }
			}

			public string LocalPath 
			{
				set { _localPath = value; }
				get { return _localPath; }
			}

		}
		#region iDisposable Members

        public void DisposeStuff()
        {
            _arrList.Clear();
        }

		#endregion
	}
}
